using System.Collections.Generic;

namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// The segments of a document, in document order.
    /// </summary>
    public class ExSegmentCollection : List<ExSegment>
    {
    }
}
