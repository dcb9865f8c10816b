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

        Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        public string GetValueOrDefault(string key, string defaultValue) =>
            Load().TryGetValue(key, out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (this)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return true;
        }
    }

    public static class CrossSettings
    {
        public static FileSettings Current { get; } = new FileSettings();
    }
}
