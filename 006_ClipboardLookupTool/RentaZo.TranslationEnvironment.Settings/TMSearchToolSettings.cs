using System;
using System.Collections.Generic;
using System.IO;
using ClipboardLookupTool;
using Newtonsoft.Json;
using RentaZo.TranslationMemory;

namespace RentaZo.TranslationEnvironment.Settings
{
    /// <summary>
    /// The TM search tool's settings, kept as a JSON file in the user's application-data folder
    /// and read from it on first use.
    /// </summary>
    public class TMSearchToolSettings
    {
        private static TMSearchToolSettings instance;
        private static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RentaZo", "ClipboardLookupTool", "TMSearchToolSettings.json");

        /// <summary>
        /// The settings file. Setting it drops the settings read so far, so the next use reads the new file.
        /// </summary>
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; instance = null; }
        }

        public static TMSearchToolSettings Instance
        {
            get { return instance ?? (instance = load()); }
        }

        public List<Guid> CheckedTMs { get; set; } = new List<Guid>();
        public List<TMPenalty> PenaltyList { get; set; } = new List<TMPenalty>();
        /// <summary>
        /// "0" stands for all languages.
        /// </summary>
        public string SourceLangCode { get; set; } = "0";
        public string TargetLangCode { get; set; } = "0";
        public TMITagStrictness TagStrictness { get; set; }
        public byte AlignmentPenalty { get; set; }
        public byte MinMatchRate { get; set; } = 50;

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        private static TMSearchToolSettings load()
        {
            if (!File.Exists(filePath))
                return new TMSearchToolSettings();
            // Replace, so the lists read take the place of the empty defaults instead of being added to them.
            JsonSerializerSettings options = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
            return JsonConvert.DeserializeObject<TMSearchToolSettings>(File.ReadAllText(filePath), options);
        }
    }
}
