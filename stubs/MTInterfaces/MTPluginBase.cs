// Stand-in for the translation program's plug-in interface: the entry type of a machine-translation plug-in, which the host creates.
using System.Windows.Forms;

namespace RentaZo.MTInterfaces
{
    public abstract class MTPluginBase
    {
        /// <summary>
        /// Set by the host right after it creates the plug-in.
        /// </summary>
        public IEnvironment Environment { get; set; }

        public abstract bool IsLanguagePairSupported(LanguagePairSupportedParams args);

        public abstract EngineBase CreateEngine(string srcLangCode, string trgLangCode, PluginSettings pluginSettings);

        /// <summary>
        /// Shows the plug-in's options dialog and returns the settings the host is to keep.
        /// </summary>
        public abstract PluginSettings EditOptions(IWin32Window parentForm, PluginSettings pluginSettings);
    }

    public class LanguagePairSupportedParams
    {
        public LanguagePairSupportedParams(string sourceLangCode, string targetLangCode, PluginSettings pluginSettings)
        {
            SourceLangCode = sourceLangCode;
            TargetLangCode = targetLangCode;
            PluginSettings = pluginSettings;
        }

        public string SourceLangCode { get; }

        public string TargetLangCode { get; }

        public PluginSettings PluginSettings { get; }
    }
}
