/*
 * Thrown by converter methods that a subclass leaves unimplemented, with a fixed message.
 */
using System;

namespace RentaZo.DocConverterFramework.Sdk
{
    public class DocFormatNotSupportedException : Exception
    {
        public DocFormatNotSupportedException()
            : base("The document format is not supported by this converter.")
        {
        }
    }
}
