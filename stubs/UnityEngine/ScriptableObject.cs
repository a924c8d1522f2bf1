// Stand-in for the engine's ScriptableObject: a data asset. Its file (".asset") is JSON, this stand-in's own form:
// {"type": "TypeName", "someField": value, ...} sets the public fields of the named ScriptableObject type.
using System;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        internal static ScriptableObject Read(string name, string json)
        {
            string typeName;
            using (var doc = JsonDocument.Parse(json)) typeName = doc.RootElement.GetProperty("type").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => typeof(ScriptableObject).IsAssignableFrom(t) && (t.FullName == typeName || t.Name == typeName))
                ?? throw new FormatException($"asset {name}: no ScriptableObject type {typeName}");
            var asset = (ScriptableObject)JsonSerializer.Deserialize(json, type, s_Options);
            asset.name = name;
            return asset;
        }
    }
}
