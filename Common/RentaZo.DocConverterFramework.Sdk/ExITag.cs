namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// An inline tag of a segment that a converter may fill in (FillTag).
    /// </summary>
    public class ExITag
    {
    }
}
