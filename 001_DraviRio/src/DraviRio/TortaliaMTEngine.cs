/*
 * Creates translation sessions for one source and target language pair. The constructor picks the
 * engine id for that pair from the configured engines and starts logging. Lookup and store
 * sessions get the same settings, plus SetDispatch as a callback. A session can use that callback
 * to store a dispatcher URL in the engine. Sessions created later then start from that URL instead
 * of the empty initial value.
 */
using System;
using System.Reflection;
using System.Drawing;
using RentaZo.MTInterfaces;
using System.Windows.Forms;
using Kilgray.Utils;
using RentaZo.Tortalia.src.Models;

using Tortalia_JSONclasses;

namespace DraviRio
{
    public class TortaliaMTEngine : EngineBase
    {
        private readonly string srcLangCode;
        private readonly string trgLangCode;

        private readonly int engineIdInUse;
        private string dispatcherUrl;

        private readonly TortaliaMTOptions options;

        public TortaliaMTEngine(string srcLangCode, string trgLangCode, TortaliaMTOptions options)
        {
            this.srcLangCode = srcLangCode;
            this.trgLangCode = trgLangCode;
            

            // Resolved once here, so every session from this engine uses the same engine id.
            this.engineIdInUse = TortaliaMTLanguageHelper.GetMatchingEngineIdForSrcAndTrgLanguages(srcLangCode, trgLangCode, options.GeneralSettings.Engines);
            this.dispatcherUrl = string.Empty;
            this.options = options;

            Log.InitializeLog(options);

            Kilgray.Utils.Log.WriteInfo($"TortaliaMTEngine created: src={srcLangCode} trg={trgLangCode} engineId={engineIdInUse}");
        }

        public override ISession CreateLookupSession()
        {
            // Each new lookup session replaces the shared log session id with "T" plus the first 8
            // hex characters of a new GUID. That slice stops before the GUID's first hyphen.
            Log.sessionID = "T" + Guid.NewGuid().ToString().Substring(0, 8);

            return new TortaliaMTSession(srcLangCode, trgLangCode, options, engineIdInUse, dispatcherUrl, SetDispatch);

        }
        public override void SetProperty(string name, string value)
        {
        }

        public override Image SmallIcon
        {
            get
            {
                // Loads a new Image from the embedded resource on every read. The name must match
                // the embedded bitmap's manifest name.
                return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DraviRio.Icon.bmp"));
            }
        }

        public override bool SupportsFuzzyCorrection => false;

        public override ISessionForStoringTranslations CreateStoreTranslationSession()
        {
            return new TortaliaMTSession(srcLangCode, trgLangCode, options, engineIdInUse, dispatcherUrl, SetDispatch);
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Sessions call this to record the dispatcher URL for sessions created afterwards.
        /// </summary>
        private void SetDispatch(string url)
        {
            dispatcherUrl = url;
        }
    }
}
