/*
 * Shape of the engines response, plus the Meta, Counts and Timestamps types shared with the other
 * response classes. Property names mirror the JSON keys, so they stay in lowercase snake_case.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{
    public class TortaliaEngineList
    {
        public List<Engine> data { get; set; }
        public Meta meta { get; set; }
    }

    public class Engine
    {
        public int id { get; set; }
        public int group_id { get; set; }
        public List<int> instance_ids { get; set; }
        public string name { get; set; }
        public string source_language { get; set; }
        public string target_language { get; set; }
        /// <summary>
        /// uuid is what saved engine settings are matched on, while id is what instances refer to
        /// through engine_id.
        /// </summary>
        public string uuid { get; set; }
    }

    public class Meta
    {
        public Counts counts { get; set; }
    }

    public class Counts
    {
        public int total { get; set; }
        public int filtered { get; set; }
    }

    public class Timestamps
    {
        public string created_at { get; set; }
        public string updated_at { get; set; }
    }
}
