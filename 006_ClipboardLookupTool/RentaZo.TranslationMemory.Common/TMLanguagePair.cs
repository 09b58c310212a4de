namespace RentaZo.TranslationMemory.Common
{
    /// <summary>
    /// A TM's source and target language.
    /// </summary>
    public class TMLanguagePair
    {
        public TMLanguage Source { get; private set; }
        public TMLanguage Target { get; private set; }

        public TMLanguagePair(TMLanguage source, TMLanguage target)
        {
            Source = source;
            Target = target;
        }
    }

    /// <summary>
    /// A language as the engine names it (LangCode) and as the user sees it (DisplayName).
    /// </summary>
    public class TMLanguage
    {
        public string LangCode { get; private set; }
        public string DisplayName { get; private set; }

        public TMLanguage(string langCode, string displayName)
        {
            LangCode = langCode;
            DisplayName = displayName;
        }
    }
}
