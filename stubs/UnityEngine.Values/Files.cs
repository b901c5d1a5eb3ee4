// Stand-in for UnityEngine.PlayerPrefs, WWW and Resources (Unity is not here): preferences kept in a JSON file under
// Application.persistentDataPath, local files read by WWW, and blank assets named after the placeholder files under
// Assets/Resources beside the build output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        // "" when the key is absent.
        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // Forgets what is held, so the next use reads the file again (under the persistentDataPath of that moment).
        public static void ReloadFromDisk() { values = null; }
    }

    // Reads a local path or a file:// URL at once: it is done when constructed.
    public class WWW
    {
        public WWW(string url)
        {
            try
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                bytes = File.ReadAllBytes(path);
                text = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }
        public string text { get; } = "";
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }

        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }

    // An asset is a file whose name without extension is the asset's name; the file's content is not read.
    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }

        // The asset at path (path without extension), or null when there is no such file.
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string file = AssetFiles(directory).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
            return file == null ? null : Blank<T>(file);
        }

        // All assets in the folder at path (in name order), or the one asset at path; empty when none.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            if (Directory.Exists(full))
            {
                return AssetFiles(full).Select(Blank<T>).ToArray();
            }
            T one = Load<T>(path);
            return one == null ? new T[0] : new T[] { one };
        }

        static IEnumerable<string> AssetFiles(string directory)
        {
            return Directory.GetFiles(directory).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal);
        }

        static T Blank<T>(string file) where T : Object
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
