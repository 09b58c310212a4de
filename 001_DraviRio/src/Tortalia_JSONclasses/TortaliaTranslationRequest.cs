/*
 * Body of a translation request. The constructor starts with an empty sentence list and format
 * "xliff:1.2", so callers need only set engine_id and add sentences.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{
    public class TortaliaTranslationRequest
    {
        public string engine_id { get; set; }

        public string format { get; set; }

        public List<string> sentences { get; set; }

        public TortaliaTranslationRequest()
        {
            sentences = new List<string>();
            format = "xliff:1.2";
        }
    }
}
