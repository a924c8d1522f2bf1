using System.Collections.Generic;
using System.IO;
using UnityBase.Res;
using UnityEngine;

namespace Game.Res
{
    /// <summary>
    /// The game's resources, read from the data folder (GameInit.m_DataPath). A bundle's id is its
    /// path there. Two lists there describe the bundles, one entry a line:
    /// prefab_depends.txt "bundle:dep1,dep2" and ab_contains_assets.txt "assetPath:bundle".
    /// </summary>
    public class GResMgr : ResMgr
    {
        class GLoadCtrl : ResLoadCtrl
        {
            public override string dataPath
            {
                get { return GameInit.m_DataPath; }
            }
        }

        protected Dictionary<string, string[]> m_depends = new Dictionary<string, string[]>();
        protected Dictionary<string, AbAssetNode> m_assetNodes = new Dictionary<string, AbAssetNode>();

        protected override ResLoadCtrl CreateLoadCtrl()
        {
            return new GLoadCtrl();
        }

        protected override ResData CreateResData(string id)
        {
            return new AbCtrl();
        }

        public override void Init()
        {
            m_depends.Clear();
            m_assetNodes.Clear();
            foreach (var pair in ReadPairs(GameConst.PrefabDependsFileName))
                m_depends[pair.Key.ToLower()] = pair.Value.ToLower().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Paths are matched in any case; the asset's name keeps its case, as the bundle's assets are named.
            foreach (var pair in ReadPairs(GameConst.AbContainsAssets))
                m_assetNodes[pair.Key.ToLower()] = new AbAssetNode { bundleUrl = pair.Value.ToLower(), assetName = Path.GetFileNameWithoutExtension(pair.Key) };
        }

        private IEnumerable<KeyValuePair<string, string>> ReadPairs(string fileName)
        {
            string path = loadCtrl.dataPath + fileName;
            if (!File.Exists(path))
                yield break;
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf(':');
                if (i > 0)
                    yield return new KeyValuePair<string, string>(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
            }
        }

        public override string[] GetDepends(ResData data)
        {
            string[] deps = null;
            if (data != null)
                m_depends.TryGetValue(data.id, out deps);
            return deps;
        }

        public AbAssetNode GetAbAssetNode(string path)
        {
            AbAssetNode node = null;
            if (!string.IsNullOrEmpty(path))
                m_assetNodes.TryGetValue(path.ToLower(), out node);
            return node;
        }

        /// <summary>
        /// A bundle gives its AssetBundle and all its assets, as AbData takes them.
        /// </summary>
        protected internal override object LoadResObj(ResData data)
        {
            AssetBundle ab = AssetBundle.LoadFromFile(loadCtrl.dataPath + data.id);
            if (ab == null)
                return null;
            return new object[] { ab, ab.LoadAllAssets() };
        }

        /// <summary>
        /// The bytes of a lua file in the data folder, or null when it is not there.
        /// </summary>
        public byte[] GetLuaBytes(string path)
        {
            string full = loadCtrl.dataPath + path;
            return File.Exists(full) ? File.ReadAllBytes(full) : null;
        }
    }
}
