namespace RentaZo.DocConverters.MSWord
{
    /// <summary>
    /// How the Word-based converters convert documents: through Word, or through the conversion library.
    /// </summary>
    public class MSWordConverterConfiguration
    {
        public bool UseConversionLibrary { get; set; }

        /// <summary>
        /// With Word in use, whether the working RTF is saved by Word too (else by the library).
        /// </summary>
        public bool SaveRtfWithWord { get; set; } = true;
    }
}
