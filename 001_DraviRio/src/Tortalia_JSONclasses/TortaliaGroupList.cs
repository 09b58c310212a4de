/*
 * Shape of the groups response: a data list of groups, each with id, name, permission flags under
 * actions, and timestamps.
 */
using System.Collections.Generic;

namespace Tortalia_JSONclasses
{

    public class TortaliaGroupList
    {
        public List<EngineGroup> data { get; set; }
        public Meta meta { get; set; }
    }

    public class EngineGroup
    {
        /// <summary>
        /// Compared with Engine.group_id when engines are filtered by group.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public Actions actions { get; set; }
        public Timestamps timestamps { get; set; }
    }

    public class Actions
    {
        public bool delete { get; set; }
        public bool update { get; set; }
    }

}
