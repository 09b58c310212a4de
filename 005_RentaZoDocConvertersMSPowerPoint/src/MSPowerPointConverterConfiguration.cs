namespace RentaZo.DocConverters.MSPowerPoint
{
    /// <summary>
    /// How a presentation is imported.
    /// </summary>
    public class MSPowerPointConverterConfiguration
    {
        public enum MSPowerPointImportType
        {
            /// <summary>Segments labelled in a working copy over PowerPoint.</summary>
            Segment
        }

        public MSPowerPointImportType ImportType { get; set; } = MSPowerPointImportType.Segment;

        /// <summary>Imports the slide master's shapes and footer too.</summary>
        public bool IncludeSlideMaster { get; set; }
    }
}
