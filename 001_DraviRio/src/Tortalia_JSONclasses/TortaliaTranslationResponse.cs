/*
 * Translation response body; the list set in the constructor lets an empty response body yield no
 * sentences.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{
    public class TortaliaTranslationResponse
    {
        public List<string> sentences { get; set; }

        public TortaliaTranslationResponse()
        {
            sentences = new List<string>();
        }
    }
}
