/*
 * Holds the options and a cached dispatcher URL for translation calls. Translate uses the cached
 * URL, looking one up first if none is known; after a WebException it refreshes the URL once and
 * retries, and if the retry also fails both errors are thrown together. Each refresh stores the
 * new URL and passes it to the caller's callback.
 */
using Tortalia_JSONclasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DraviRio
{
    class TortaliaMTServiceSession
    {
        private readonly TortaliaMTOptions options;
        /// <summary>
        /// Not readonly because RefreshDispatchUrl replaces it when it is missing or after a failed
        /// request.
        /// </summary>
        private string dispatcherUrl;

        public TortaliaMTServiceSession(TortaliaMTOptions options, string dispatcherUrl)
        {
            this.options = options;
            this.dispatcherUrl = dispatcherUrl;
        }

        public List<string> Translate(string jsonToTranslate, string logMessageTracker, Action<string> dispatcherAction, int engineIdInUse)
        {
            if (string.IsNullOrEmpty(dispatcherUrl))
                RefreshDispatchUrl(dispatcherAction, engineIdInUse);

            try
            {
                List<string> list = TortaliaMTServiceHelper.TranslateNewAPI(jsonToTranslate, options, logMessageTracker, dispatcherUrl);
                Log.AddLog("Translation in Tortalia is complete", logMessageTracker);
                return list;
            }
            catch (WebException firstException)
            {
                try
                {
                    RefreshDispatchUrl(dispatcherAction, engineIdInUse);
                    List<string> list = TortaliaMTServiceHelper.TranslateNewAPI(jsonToTranslate, options, logMessageTracker, dispatcherUrl);
                    Log.AddLog("Translation in Tortalia is complete after RefreshDispatchUrl", logMessageTracker);
                    return list;
                }
                catch (Exception ex)
                {
                    // Carries the original web error and the retry's error, in that order.
                    throw new AggregateException(firstException, ex);
                }
            }
        }

        private void RefreshDispatchUrl(Action<string> dispatcherAction, int engineIdInUse)
        {
            // Instances are listed for the configured group, or for all groups when none is set;
            // the first instance of the engine in use with status "on" supplies the URL.
            List<EngineInstance> engineInstances = TortaliaMTServiceHelper.GetEngineInstances(options.SecureSettings.APIKey, options.GeneralSettings.BaseURL, options.GeneralSettings.group?.id ?? -1);
            if (engineInstances.Count < 1)
                throw new Exception("Insufficient engine instance information");
            var engineInstace = engineInstances.FirstOrDefault(x => x.engine_id == engineIdInUse && x.status == "on");

            if (engineInstace == null)
                throw new Exception(string.Format("EngineId {0} not found active", engineIdInUse));

            dispatcherUrl = engineInstace.dispatcher_url;
            // The callback receives the new URL so the caller can keep it for later sessions.
            dispatcherAction(dispatcherUrl);
        }
    }
}
