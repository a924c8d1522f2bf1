// Stand-in for the engine's assets (Resources, AssetBundle, TextAsset): assets are plain files. A ".prefab" file is a
// plain layout in this stand-in's own format (see AssetFiles); any other file is a TextAsset. A bundle is a zip of such files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
    }

    /// <summary>Reads Application.dataPath/Resources. A path names a file without its extension; each asset is read once.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (File.Exists(Application.dataPath)) return LoadFromApk(path, type);
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal))
            {
                if (file.EndsWith(".meta")) continue;
                if (!s_Loaded.TryGetValue(file, out var obj) || obj == null)
                    s_Loaded[file] = obj = AssetFiles.Read(name, Path.GetExtension(file), File.ReadAllBytes(file));
                if (type.IsInstanceOfType(obj)) return obj;
            }
            return null;
        }

        /// <summary>When dataPath is an APK (a zip), Resources are its entries under assets/bin/Data/Resources/.</summary>
        static Object LoadFromApk(string path, Type type)
        {
            string prefix = "assets/bin/Data/Resources/" + path + ".";
            using (var zip = ZipFile.OpenRead(Application.dataPath))
                foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith(prefix, StringComparison.Ordinal)).OrderBy(e => e.FullName, StringComparer.Ordinal))
                {
                    string key = Application.dataPath + "!/" + entry.FullName;
                    if (!s_Loaded.TryGetValue(key, out var obj) || obj == null)
                        using (var s = entry.Open())
                        using (var ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            s_Loaded[key] = obj = AssetFiles.Read(Path.GetFileName(path), Path.GetExtension(entry.FullName), ms.ToArray());
                        }
                    if (type.IsInstanceOfType(obj)) return obj;
                }
            return null;
        }
    }

    /// <summary>A bundle file: a zip whose entries are asset files, read as Resources reads them.</summary>
    public class AssetBundle : Object
    {
        Object[] m_Assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var assets = new List<Object>();
            using (var zip = ZipFile.OpenRead(path))
                foreach (var entry in zip.Entries)
                {
                    if (entry.Name.Length == 0) continue;
                    using (var s = entry.Open())
                    using (var ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        assets.Add(AssetFiles.Read(Path.GetFileNameWithoutExtension(entry.Name), Path.GetExtension(entry.Name), ms.ToArray()));
                    }
                }
            return new AssetBundle { name = Path.GetFileName(path), m_Assets = assets.ToArray() };
        }

        public Object[] LoadAllAssets() => (Object[])m_Assets.Clone();

        /// <summary>With true the assets read from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_Assets) DestroyImmediate(a);
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Turns an asset file into an object. The prefab layout: one object a line, children indented by two spaces more than
    /// their parent, each line "name" or "name: Component, Component" (a type's full or short name); '#' starts a comment.
    ///   PrgPanel: RectTransform
    ///     lblPrg: RectTransform, Text
    /// A prefab lives under an inactive holder object, so it is out of the scene and never runs; Instantiate copies it out.
    /// </summary>
    static class AssetFiles
    {
        static GameObject s_Holder;

        internal static Object Read(string name, string ext, byte[] bytes)
        {
            if (ext.Equals(".prefab", StringComparison.OrdinalIgnoreCase))
                return ReadPrefab(name, Encoding.UTF8.GetString(bytes));
            if (ext.Equals(".png", StringComparison.OrdinalIgnoreCase)) return Texture2D.ReadPng(name, bytes);
            if (ext.Equals(".spriteatlas", StringComparison.OrdinalIgnoreCase)) return U2D.SpriteAtlas.Read(name, Encoding.UTF8.GetString(bytes));
            if (ext.Equals(".asset", StringComparison.OrdinalIgnoreCase)) return ScriptableObject.Read(name, Encoding.UTF8.GetString(bytes));
            return new TextAsset(bytes) { name = name };
        }

        static GameObject ReadPrefab(string name, string text)
        {
            if (s_Holder == null) { s_Holder = new GameObject("[Assets]"); s_Holder.SetActive(false); }
            var stack = new List<Transform> { s_Holder.transform };
            GameObject root = null;
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Split('#')[0].TrimEnd();
                if (line.Trim().Length == 0) continue;
                int depth = (line.Length - line.TrimStart().Length) / 2 + 1;
                if (depth > stack.Count || (root != null && depth == 1)) throw new FormatException($"prefab {name}: bad indent: {raw}");
                var parts = line.Trim().Split(new[] { ':' }, 2);
                var go = new GameObject(parts[0].Trim());
                go.transform.SetParent(stack[depth - 1], false);
                if (parts.Length > 1)
                    foreach (var typeName in parts[1].Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
                        go.AddComponent(FindType(typeName) ?? throw new FormatException($"prefab {name}: no component type {typeName}"));
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go.transform);
                root = root ?? go;
            }
            if (root == null) throw new FormatException($"prefab {name} is empty");
            root.name = name;
            return root;
        }

        static Type FindType(string typeName)
        {
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            return types.FirstOrDefault(t => t.FullName == typeName) ?? types.FirstOrDefault(t => t.Name == typeName);
        }
    }
}
