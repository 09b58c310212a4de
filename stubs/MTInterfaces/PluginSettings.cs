// Stand-in for the translation program's plug-in interface: the settings the host keeps for a plug-in.
using System.Web.Script.Serialization;

namespace RentaZo.MTInterfaces
{
    /// <summary>
    /// The plug-in's settings as the host stores them: a general and a secure part, each a JSON text.
    /// </summary>
    public class PluginSettings
    {
        public string GeneralSettings { get; set; }

        public string SecureSettings { get; set; }
    }

    /// <summary>
    /// Typed settings of a plug-in, read from and written to the host's JSON texts. A missing part gets its defaults.
    /// </summary>
    public class PluginSettingsObject<TGeneral, TSecure> where TGeneral : class, new() where TSecure : class, new()
    {
        public TGeneral GeneralSettings { get; }

        public TSecure SecureSettings { get; }

        public PluginSettingsObject(PluginSettings serializedSettings)
        {
            var serializer = new JavaScriptSerializer();
            GeneralSettings = string.IsNullOrEmpty(serializedSettings?.GeneralSettings) ? new TGeneral() : serializer.Deserialize<TGeneral>(serializedSettings.GeneralSettings);
            SecureSettings = string.IsNullOrEmpty(serializedSettings?.SecureSettings) ? new TSecure() : serializer.Deserialize<TSecure>(serializedSettings.SecureSettings);
        }

        public PluginSettingsObject(TGeneral generalSettings, TSecure secureSettings)
        {
            GeneralSettings = generalSettings;
            SecureSettings = secureSettings;
        }

        public PluginSettings GetSerializedSettings()
        {
            var serializer = new JavaScriptSerializer();
            return new PluginSettings { GeneralSettings = serializer.Serialize(GeneralSettings), SecureSettings = serializer.Serialize(SecureSettings) };
        }
    }
}
