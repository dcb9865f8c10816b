// Stand-in for Plugin.Settings: string values kept in a JSON file; FilePath is settable so tests
// can use a temporary one.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public class FileSettings : ISettings
    {
        public string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), "dalvadex-settings.json");

        static Dictionary<string, string> Load(string path) => File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        public string GetValueOrDefault(string key, string defaultValue) =>
            Load(FilePath).TryGetValue(key, out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (this)
            {
                var path = FilePath;
                var values = Load(path);
                values[key] = value;
                File.WriteAllText(path, JsonConvert.SerializeObject(values));
            }
            return true;
        }
    }

    public static class CrossSettings
    {
        public static FileSettings Current { get; } = new FileSettings();
    }
}
