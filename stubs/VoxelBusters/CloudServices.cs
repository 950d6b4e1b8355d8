// Stand-in for the native plug-in's cloud key-value store: the values live in a JSON file under
// Application.persistentDataPath; Synchronise raises KeyValueStoreDidSynchroniseEvent(true) on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class CloudServices
    {
        private const string FileName = "cloud_store.json";

        public static event Action<bool> KeyValueStoreDidSynchroniseEvent;

        public void Initialise()
        {
        }

        public string GetString(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : null;
        }

        public void SetString(string key, string value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value;
            File.WriteAllText(GetPath(), JsonConvert.SerializeObject(values));
        }

        public void Synchronise()
        {
            EngineHost.RunLater(() => KeyValueStoreDidSynchroniseEvent?.Invoke(true));
        }

        internal static void Reset()
        {
            KeyValueStoreDidSynchroniseEvent = null;
        }

        private static Dictionary<string, string> Read()
        {
            string path = GetPath();
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        private static string GetPath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }
    }
}
