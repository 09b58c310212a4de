/*
 * Character format kinds, numbered 0 to 2; Underlined aliases Underline.
 */
namespace RentaZo.DocConverterFramework.Sdk
{
    public enum ExCharFormatType
    {
        Bold,
        Italic,
        Underline,
        Underlined = Underline
    }
}
