using RentaZo.TranslationMemory.Common;

namespace ClipboardLookupTool
{
    /// <summary>
    /// One TM with the tool's choices for it: whether it is searched and its penalty.
    /// A fresh TMData is unticked with penalty 0.
    /// </summary>
    public class TMData
    {
        public TMGlobalInfo TMInfo { get; private set; }
        public bool IsUsed { get; set; }
        public int Penalty { get; set; }

        public TMData(TMGlobalInfo info)
        {
            TMInfo = info;
        }
    }
}
