using System;
using System.Collections.Generic;
using System.Globalization;
using NGTM;
using NGTM.Model.Commands;
using RentaZo.TranslationMemory.Common;

namespace RentaZo.TranslationMemory
{
    /// <summary>
    /// The TMs of the translation-memory engine, which the host has already initialized on its TM folder.
    /// </summary>
    public static class TMLister
    {
        public static List<TMGlobalInfo> GetTMInfoList()
        {
            INGTMWrapper engine = new NGTMWrapper();
            List<TMGlobalInfo> infos = new List<TMGlobalInfo>();
            foreach (var tm in engine.List(new Command<List>(new List())).Result.List)
            {
                TMProperties props = engine.GetProperties(new Command<GetProperties>(new GetProperties(tm.Name))).Result;
                var created = props.Properties.ImmutableProperties;
                TMLanguagePair pair = new TMLanguagePair(language(created.SourceLanguage), language(created.TargetLanguage));
                infos.Add(new TMGlobalInfo(Guid.Parse(created.Guid), tm.Name, props.Directory, "", pair, created.Reverse));
            }
            return infos;
        }

        /// <summary>
        /// The display name is the language's English name; a code the runtime does not know is shown as it is.
        /// </summary>
        private static TMLanguage language(string code)
        {
            try
            {
                return new TMLanguage(code, CultureInfo.GetCultureInfo(code).EnglishName);
            }
            catch (CultureNotFoundException)
            {
                return new TMLanguage(code, code);
            }
        }
    }
}
