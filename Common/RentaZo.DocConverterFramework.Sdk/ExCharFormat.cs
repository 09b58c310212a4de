namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// One formatted span of a segment's text.
    /// </summary>
    public class ExCharFormat
    {
        public ExCharFormat(ExCharFormatType formatType)
        {
            this.FormatType = formatType;
        }

        public ExCharFormatType FormatType { get; }

        public int Start { get; set; }

        public int Length { get; set; }
    }
}
