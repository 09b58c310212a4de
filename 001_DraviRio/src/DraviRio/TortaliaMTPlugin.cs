using System.Windows.Forms;
using RentaZo.MTInterfaces;

namespace DraviRio
{
    /// <summary>
    /// The plug-in's entry class, created by the host. The host sets Environment before it calls
    /// anything else.
    /// </summary>
    public class TortaliaMTPlugin : MTPluginBase
    {
        public override bool IsLanguagePairSupported(LanguagePairSupportedParams args)
        {
            return TortaliaMTLanguageHelper.IsLanguagePairSupported(args);
        }

        /// <summary>
        /// Throws when no configured engine covers the pair.
        /// </summary>
        public override EngineBase CreateEngine(string srcLangCode, string trgLangCode, PluginSettings pluginSettings)
        {
            return new TortaliaMTEngine(srcLangCode, trgLangCode, new TortaliaMTOptions(pluginSettings));
        }

        /// <summary>
        /// The settings go back after Cancel too, because the log checkbox writes into Options at once.
        /// </summary>
        public override PluginSettings EditOptions(IWin32Window parentForm, PluginSettings pluginSettings)
        {
            using (var form = new TortaliaMTOptionsForm(Environment) { Options = new TortaliaMTOptions(pluginSettings) })
            {
                form.ShowDialog(parentForm);
                return form.Options.GetSerializedSettings();
            }
        }
    }
}
