using System.Collections.Generic;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.MSPowerPoint.Interop;

namespace Convert
{
    internal static class PowerPoint
    {
        /// <summary>The PowerPoint converter; --master imports the slide master and its footer too.</summary>
        public static CharacterBasedConverterBase Create(ICollection<string> flags)
        {
            MSPowerPointInteropConverter converter = new MSPowerPointInteropConverter();
            converter.configuration.IncludeSlideMaster = flags.Contains("--master");
            return converter;
        }
    }
}
