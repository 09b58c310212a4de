/*
 * Value type pairing one character with a range wrapper, a shape wrapper and a boolean flag.
 */
using RentaZo.DocConverters.ExcelInteropWrappers;
using System;

namespace RentaZo.DocConverters.MSExcel
{
    public struct LetterItem
    {
        public char Char;
        public RangeWrapper Cell;
        public ShapeWrapper Shp;
        public bool Control;
    }//EndStruct
}//EndNamespace
