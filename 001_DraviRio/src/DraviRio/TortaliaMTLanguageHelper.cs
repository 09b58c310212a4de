/*
 * Decides whether a source/target language pair can be served by a configured engine and returns
 * that engine's id. Request codes are turned from three-letter to two-letter codes, engine codes
 * are passed through a fixed mapping table, and the first engine whose two codes match
 * case-insensitively wins. If nothing matches, both request codes are first reduced with
 * LanguageHelper.GetMainLangCode and the search is repeated once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tortalia_JSONclasses;
using RentaZo.Addins.Common.Utils;
using RentaZo.Tortalia.src.Models;
using RentaZo.MTInterfaces;

namespace DraviRio
{
    static class TortaliaMTLanguageHelper
    {
        // Mapping from Tortalia 2 letter language code to rentaZo 2 letter language code
        static readonly Dictionary<string, string> TortaliaRentaZoLanguageMappings = new Dictionary<string, string>
        {
            { "en-cb", "en-029" },
            { "es-xl", "x-es-XL" },
            { "bs", "bs-Latn" },
            { "es-hm", "es-hn" },
            { "ff", "ff-Latn-SN" },
            { "ha", "ha-Latn" },
            { "ku", "ku-Latn" },
            { "oc", "oc-FR" },
            { "om", "om-ET" },
            { "pa-in", "pa" },
            { "qu", "quz-BO" },
            { "tg", "tg-Cyrl" },
            { "tg-tj", "tg-Cyrl" },
            { "ti", "ti-ET" },
            { "tn", "tn-BW" },
            { "uz", "uz-Latn-UZ" },
            { "uz-uz", "uz-Latn-UZ" },
            { "wo", "wo-SN" },
        };

        /// <summary>
        /// Unmapped codes pass through as they are, so only the listed exceptions need entries in
        /// the table.
        /// </summary>
        static string GetMq2LetteFromTortalia2LetterLangCode(string tortaliaLanguageCode)
        {
            if (!TortaliaRentaZoLanguageMappings.ContainsKey(tortaliaLanguageCode))
                return tortaliaLanguageCode;

            return TortaliaRentaZoLanguageMappings[tortaliaLanguageCode];
        }

        internal static bool IsLanguagePairSupported(LanguagePairSupportedParams args)
        {
            // Options are rebuilt from the plugin settings on every call, so the answer follows
            // the engines currently saved there.
            var options = new TortaliaMTOptions(args.PluginSettings);
            var matchingEngine = GetMatchingEngineForLanguagePair(args.SourceLangCode, args.TargetLangCode, options.GeneralSettings.Engines);
            bool supported = matchingEngine != null;
            // The engine count is logged as -1 when the settings or the engine list cannot be
            // read.
            Kilgray.Utils.Log.WriteInfo(string.Format("Tortalia IsLanguagePairSupported: src={0} trg={1} configuredEngines={2} result={3}", args.SourceLangCode, args.TargetLangCode, options.GeneralSettings?.Engines?.Count ?? -1, supported));
            return supported;
        }

        private static EngineModel GetMatchingEngineForLanguagePair(string srcLangCode, string trgLangCode, List<EngineModel> engines)
        {
            EngineModel matchingEngine = null;
            var mq2LetterSourceLang = LanguageHelper.GetIsoCode2LetterFromIsoCode3Letter(srcLangCode);
            var mq2LetterTargetLang = LanguageHelper.GetIsoCode2LetterFromIsoCode3Letter(trgLangCode);

            // Engine codes are mapped to rentaZo form first, so both sides of the comparison use the
            // same code set.
            matchingEngine = engines.FirstOrDefault(x => GetMq2LetteFromTortalia2LetterLangCode(x.SourceLanguage).Equals(mq2LetterSourceLang, StringComparison.OrdinalIgnoreCase)
            && GetMq2LetteFromTortalia2LetterLangCode(x.TargetLanguage).Equals(mq2LetterTargetLang, StringComparison.OrdinalIgnoreCase));

            if (matchingEngine != null)
            {
                return matchingEngine;
            }
            else
            {
                // Fallback pass: the same comparison, but on the codes reduced by GetMainLangCode,
                // so a request variant can still match an engine stored under that reduced code.
                var mqSource2LetterMajor = LanguageHelper.GetIsoCode2LetterFromIsoCode3Letter(LanguageHelper.GetMainLangCode(srcLangCode));
                var mqTarget2LetterMajor = LanguageHelper.GetIsoCode2LetterFromIsoCode3Letter(LanguageHelper.GetMainLangCode(trgLangCode));

                return engines.FirstOrDefault(x => GetMq2LetteFromTortalia2LetterLangCode(x.SourceLanguage).Equals(mqSource2LetterMajor, StringComparison.OrdinalIgnoreCase)
                   && GetMq2LetteFromTortalia2LetterLangCode(x.TargetLanguage).Equals(mqTarget2LetterMajor, StringComparison.OrdinalIgnoreCase));
            }

        }

        /// <summary>
        /// Uses the same two-pass search as IsLanguagePairSupported but throws instead of returning
        /// nothing, so callers need a supported pair before asking for the id.
        /// </summary>
        internal static int GetMatchingEngineIdForSrcAndTrgLanguages(string srcLangCode, string trgLangCode, List<EngineModel> engines)
        {
            var engine = GetMatchingEngineForLanguagePair(srcLangCode, trgLangCode, engines);
            if (engine == null)
            {
                throw new Exception("No matching engine found!");
            }
            else
                return engine.Id;
        }
    }
}
