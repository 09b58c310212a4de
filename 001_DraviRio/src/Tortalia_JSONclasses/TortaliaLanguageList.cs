/*
 * Shape of a languages response: items that each hold a language id string, plus meta.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{
    public class DataItem
    {
        public string Id { get; set; }
    }

    public class TortaliaLanguageList
    {
        public List<DataItem> Data { get; set; }
        public Meta Meta { get; set; }
    }
}
