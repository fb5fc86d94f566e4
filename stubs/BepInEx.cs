// Stand-in for the BepInEx plug-in loader: the plug-in attribute, the plug-in base class with its
// config file and log source, bound config entries with ranges, and a console log. Not the loader.
using BepInEx.Configuration;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute {
        public string GUID { get; } public string Name { get; } public string Version { get; }
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
        /// <summary>
        /// Config and Logger come from the class's BepInPlugin attribute, as the loader makes them.
        /// </summary>
        protected BaseUnityPlugin() {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>() ?? throw new InvalidOperationException(GetType() + " has no BepInPlugin attribute.");
            Config = new ConfigFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}
namespace BepInEx.Configuration {
    public sealed class ConfigFile {
        private readonly string path;
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        /// <summary>
        /// Reads the values already in the file, keyed by section and key.
        /// </summary>
        public ConfigFile(string path) {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path)) {
                string line = raw.Trim(); int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && eq > 0) stored[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description, null));
        /// <summary>
        /// Binding a key again returns its entry; a new entry takes the file's value if it parses.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription) {
            if (entries.FirstOrDefault(e => e.Section == section && e.Key == key) is ConfigEntry<T> bound) return bound;
            ConfigEntry<T> entry = new ConfigEntry<T>(this, section, key, configDescription);
            T value = defaultValue;
            if (stored.TryGetValue(section + "\n" + key, out string text)) { try { value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); } catch (Exception ex) when (ex is FormatException || ex is OverflowException) { } }
            entries.Add(entry); entry.Value = value;
            return entry;
        }
        /// <summary>
        /// Writes every bound entry, grouped by section in the order they were bound.
        /// </summary>
        internal void Save() {
            // Only bound entries are written, each with its description line, and unbound keys
            // read from the file are dropped at the first save; BepInEx keeps those orphaned keys
            // and also writes setting type and default value comments, which this stub leaves out.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter w = new StreamWriter(path)) {
                foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(e => e.Section)) {
                    w.WriteLine("[" + section.Key + "]"); w.WriteLine();
                    foreach (ConfigEntryBase e in section) {
                        if (!string.IsNullOrEmpty(e.Description?.Description)) w.WriteLine("## " + e.Description.Description);
                        w.WriteLine(e.Key + " = " + Convert.ToString(e.BoxedValue, CultureInfo.InvariantCulture)); w.WriteLine();
                    }
                }
            }
        }
    }
    public abstract class ConfigEntryBase {
        internal string Section { get; } internal string Key { get; } internal ConfigDescription Description { get; }
        internal abstract object BoxedValue { get; }
        private protected ConfigEntryBase(string section, string key, ConfigDescription description) { Section = section; Key = key; Description = description; }
    }
    public sealed class ConfigEntry<T> : ConfigEntryBase {
        private readonly ConfigFile file; private T value;
        internal ConfigEntry(ConfigFile file, string section, string key, ConfigDescription description) : base(section, key, description) => this.file = file;
        internal override object BoxedValue => value;
        /// <summary>
        /// A set value is clamped into the entry's range, then the file is saved.
        /// </summary>
        public T Value { get => value; set { this.value = Description?.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value); file.Save(); } }
    }
    public sealed class ConfigDescription {
        public string Description { get; } public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues) { Description = description; AcceptableValues = acceptableValues; }
    }
    public abstract class AcceptableValueBase { internal abstract object Clamp(object value); }
    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
        private readonly T min, max;
        public AcceptableValueRange(T minValue, T maxValue) { min = minValue; max = maxValue; }
        internal override object Clamp(object value) { T v = (T)value; return v.CompareTo(min) < 0 ? min : v.CompareTo(max) > 0 ? max : v; }
    }
}
namespace BepInEx.Logging {
    public sealed class ManualLogSource {
        private readonly string sourceName;
        public ManualLogSource(string sourceName) => this.sourceName = sourceName;
        private void Log(string level, object data) => Console.WriteLine("[" + level.PadRight(7) + ":" + sourceName + "] " + data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
    }
}
