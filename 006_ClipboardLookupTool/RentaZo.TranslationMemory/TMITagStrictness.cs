namespace RentaZo.TranslationMemory
{
    /// <summary>
    /// How strictly inline tags must agree for an exact match. The order is the order of the
    /// settings control's combo items, whose index is cast to and from this enum.
    /// </summary>
    public enum TMITagStrictness
    {
        AllSameITagsAndAttributes = 0,
        AllSameITagsWithSourceTargetMapping = 1,
        LookupAndTMEntryMapping = 2
    }
}
