/*
 * Shape of the engine-instances response: a data list of instances plus meta. Each instance points
 * to its engine through engine_id, and status and dispatcher_url are the fields used to route
 * translations.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{
    public class EngineInstance
    {
        public int id { get; set; }
        public int engine_id { get; set; }
        public string dispatcher_region { get; set; }
        public string dispatcher_url { get; set; }
        public string status { get; set; }
        public int version { get; set; }
        public Timestamps timestamps { get; set; }
    }

    public class TortaliaEngineInstanceList
    {
        public List<EngineInstance> data { get; set; }
        public Meta meta { get; set; }
    }
}
