using System;

namespace RentaZo.TranslationMemory.Common
{
    /// <summary>
    /// What the program knows of one TM without opening it: identity, place and languages.
    /// </summary>
    public class TMGlobalInfo
    {
        public Guid Guid { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// The TM's folder for a local TM; empty for a TM reached by Url.
        /// </summary>
        public string Directory { get; private set; }
        public string Url { get; private set; }
        public TMLanguagePair LanguagePair { get; private set; }
        /// <summary>
        /// The TM may also be looked up with its languages swapped.
        /// </summary>
        public bool AllowReverseLookup { get; private set; }

        public TMGlobalInfo(Guid guid, string name, string directory, string url, TMLanguagePair languagePair, bool allowReverseLookup)
        {
            Guid = guid;
            Name = name;
            Directory = directory;
            Url = url;
            LanguagePair = languagePair;
            AllowReverseLookup = allowReverseLookup;
        }
    }
}
