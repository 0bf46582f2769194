/*
 * Reads and writes the plug-in's JSON config next to the plug-in assembly, from disk on every call
 * with no caching. One static lock keeps a load and a save in this process from overlapping. Load
 * throws when the file is missing.
 */
using System.IO;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Helpers.Config
{
    public class PluginConfigLoader
    {
        private static readonly object Sync = new object();

        public static readonly string ConfigPath = Path.Combine(
            Path.GetDirectoryName(typeof(PluginConfigLoader).Assembly.Location), "Plugin.SailPlay.App.config.json");

        public PluginConfig Load()
        {
            lock (Sync)
            {
                return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(ConfigPath));
            }
        }

        public void Save(PluginConfig config)
        {
            lock (Sync)
            {
                File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented));
            }
        }
    }
}
