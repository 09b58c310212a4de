/*
 * Holds the plugin's settings as a general part (base URL, logging, engines) and a secure part
 * (API key), through the PluginSettingsObject base. The Engines getter converts an older
 * single-engine setting into the list form when the list is empty.
 */
using RentaZo.Tortalia.src.Models;
using RentaZo.MTInterfaces;
using Tortalia_JSONclasses;
using System.Collections.Generic;
using Kilgray.Utils;

namespace DraviRio
{
    public class TortaliaMTOptions : PluginSettingsObject<TortaliaMTGeneralSettings, TortaliaMTSecureSetting>
    {

        public TortaliaMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
            // Only this constructor, which loads serialized settings, turns global logging on or
            // off.
            Log.isLog = this.GeneralSettings.logEnabled;
        }

        public TortaliaMTOptions(TortaliaMTGeneralSettings generalSettings, TortaliaMTSecureSetting secureSettings) : base(generalSettings, secureSettings)
        {

        }
    }

    //JSON equivalent of TortaliaMTGeneralSettings
    public class TortaliaMTGeneralSettings
    {
        public string BaseURL { get; set; } = "";

        //old version
        public EngineGroup group { get; set; }

        //old version
        public Engine engine { get; set; }

        public bool logEnabled { get; set; } = true;
        public string logPath { get; set; } = TempPathHelper.GetTempPathC();

        private List<EngineModel> engines = new List<EngineModel>();
        public List<EngineModel> Engines
        {
            get { 
                
                // If the list is empty and the legacy engine is set, that engine is converted once
                // and added. Later reads then return the stored list. With no legacy engine the
                // empty list is returned.
                if(this.engines.Count > 0)
                {
                    return this.engines;
                }
                else
                {
                    //old version compatibility with single engine selection
                    var engine = this.engine;
                    
                    if (engine != null)
                    {
                        this.engines.Add(EngineModel.FromJsonEngine(engine));
                    }

                    return this.engines;
                }
                

            }
            set
            {
                this.engines = value;
            }
        }

    }

    //JSON equivalent of TortaliaMTSecureSettings
    public class TortaliaMTSecureSetting
    {
        public string APIKey { get; set; } = "";
    }





}
