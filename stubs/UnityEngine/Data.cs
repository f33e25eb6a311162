// Stand-in for the game engine's data classes: JsonUtility (on Newtonsoft.Json, public fields
// only), WWW (reads a local path or a file:// address at once; a failed read gives an error and
// no bytes) and Resources (registered prefabs, else blank assets named after the files in
// Resources/ beside the build).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // The engine writes and reads public fields, and a loaded list replaces the one there.
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
            }
        }

        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, s_Settings); }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_Settings); }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }

    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (IOException e) { error = e.Message; bytes = new byte[0]; }
        }

        public byte[] bytes { get; }
        public string error { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }

        public void Dispose() { }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out Object cached)) return cached;
            string name = Path.GetFileName(path);
            Object asset = null;
            if (Host.s_Prefabs.TryGetValue(path, out Action<GameObject> build))
            {
                asset = new GameObject(name, build);
            }
            else
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
                switch (file == null ? null : Path.GetExtension(file))
                {
                    case ".mat": asset = new Material { name = name }; break;
                    case ".physicMaterial": asset = new PhysicMaterial { name = name }; break;
                    case ".ttf": asset = new Font { name = name }; break;
                }
            }
            if (asset != null) s_Cache[path] = asset;
            return asset;
        }
    }
}
