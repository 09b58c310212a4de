/*
 * Holds one character together with a PowerPoint shape wrapper and a boolean flag.
 */
using System;
using RentaZo.DocConverters.PowerPointInteropWrappers;

namespace RentaZo.DocConverters.MSPowerPoint.Interop
{
	public struct LetterItem
	{
		public char Char;
		public ShapeWrapper TextBox;
		public bool Control;
	}
}
