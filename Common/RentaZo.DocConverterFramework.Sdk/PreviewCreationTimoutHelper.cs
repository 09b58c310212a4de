using System;

namespace RentaZo.DocConverterFramework.Sdk
{
    public static class PreviewCreationTimoutHelper
    {
        /// <summary>
        /// How long a converter waits for the host application to write a preview.
        /// </summary>
        public static TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromMinutes(2);
    }
}
