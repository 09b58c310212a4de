using System;

namespace ClipboardLookupTool
{
    /// <summary>
    /// A TM's penalty as the penalty grid shows it and the settings file keeps it.
    /// </summary>
    public class TMPenalty
    {
        public Guid TMGuid { get; set; }
        public string TMName { get; set; }
        public int Penalty { get; set; }

        /// <summary>
        /// For reading the settings file.
        /// </summary>
        public TMPenalty()
        {
        }

        public TMPenalty(TMData data)
        {
            TMGuid = data.TMInfo.Guid;
            TMName = data.TMInfo.Name;
            Penalty = data.Penalty;
        }
    }
}
