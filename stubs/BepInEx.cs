// Stand-in for BepInEx, the plug-in loader (a plain stand-in): the plug-in attribute and base class,
// the settings file in BepInEx's layout, and a log source that writes to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public static class Paths
    {
        /// <summary>BepInEx/config under the working folder, as in the game; the host may point it elsewhere.</summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        /// <summary>
        /// Warnings go straight to the console in this stub, while BepInEx hands each log event to
        /// its registered log listeners.
        /// </summary>
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Reads the values a user wrote ("Key = Value" under "[Section]") and writes every bound setting
    /// back, with its description and default, each time one is bound.
    /// </summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string section, string key), string> written = new();
        readonly List<ConfigEntryBase> entries = new();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (!File.Exists(path)) return;
            var section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && line.Contains('='))
                {
                    var parts = line.Split('=', 2);
                    written[(section, parts[0].Trim())] = parts[1].Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(section, key, defaultValue, description);
            if (written.TryGetValue((section, key), out var text))
            {
                try { entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            entries.Add(entry);
            // This stub rewrites the file in bind order with no type lines, and it drops any value
            // the file held for a key that is not bound yet. BepInEx sorts sections and keys and
            // keeps such orphaned values when it saves.
            Save();
            return entry;
        }

        void Save()
        {
            var text = new StringBuilder();
            foreach (var group in entries.GroupBy(e => e.Section))
            {
                text.Append($"[{group.Key}]\n\n");
                foreach (var e in group)
                    text.Append($"## {e.Description}\n# Default value: {Write(e.DefaultValue)}\n{e.Key} = {Write(e.BoxedValue)}\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }

        static string Write(object value) => value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, object defaultValue, string description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        public string Section { get; }
        public string Key { get; }
        public object DefaultValue { get; }
        public string Description { get; }
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public ConfigEntry(string section, string key, T defaultValue, string description) : base(section, key, defaultValue, description) => Value = defaultValue;

        public T Value { get; set; }
        public override object BoxedValue => Value;
    }
}
