using System;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using RentaZo.MTInterfaces;
using Tortalia_JSONclasses;

namespace DraviRio
{
    /// <summary>
    /// Translates the host's segments with the engine resolved for the language pair. A failure is
    /// reported per segment, so the host is never left with an exception.
    /// </summary>
    internal class TortaliaMTSession : ISession, ISessionForStoringTranslations
    {
        private readonly string srcLangCode;
        private readonly string trgLangCode;
        private readonly TortaliaMTOptions options;
        private readonly int engineIdInUse;
        private readonly Action<string> setDispatch;
        private string dispatcherUrl;

        public TortaliaMTSession(string srcLangCode, string trgLangCode, TortaliaMTOptions options, int engineIdInUse, string dispatcherUrl, Action<string> setDispatch)
        {
            this.srcLangCode = srcLangCode;
            this.trgLangCode = trgLangCode;
            this.options = options;
            this.engineIdInUse = engineIdInUse;
            this.dispatcherUrl = dispatcherUrl;
            this.setDispatch = setDispatch;
        }

        public TranslationResult[] TranslateSegments(string[] segments)
        {
            var logMessageTracker = "R" + Guid.NewGuid().ToString().Substring(0, 8);
            try
            {
                // One XLIFF 1.2 inline text per segment, in the order of the segments.
                var request = new TortaliaTranslationRequest { engine_id = engineIdInUse.ToString() };
                request.sentences.AddRange(segments.Select(EscapeXliff));
                var jsonToTranslate = new JavaScriptSerializer().Serialize(request);
                Log.AddLog(string.Format("Translating {0} segment(s) {1}>{2} with engine {3}", segments.Length, srcLangCode, trgLangCode, engineIdInUse), logMessageTracker);

                // A dispatcher URL found during the call is kept here and handed on to the engine.
                var sentences = new TortaliaMTServiceSession(options, dispatcherUrl).Translate(jsonToTranslate, logMessageTracker, url => { dispatcherUrl = url; setDispatch(url); }, engineIdInUse);
                return segments.Select((segment, i) => i < sentences.Count
                    ? new TranslationResult { Translation = WebUtility.HtmlDecode(sentences[i]) }
                    : new TranslationResult { Exception = new Exception("Tortalia returned no translation for this segment") }).ToArray();
            }
            catch (Exception ex)
            {
                Log.AddLog("Translation failed: " + ex.Message, logMessageTracker);
                return segments.Select(segment => new TranslationResult { Exception = ex }).ToArray();
            }
        }

        private static string EscapeXliff(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }
}
