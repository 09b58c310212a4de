using System;
using System.Collections;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.ExcelInteropWrappers;

namespace RentaZo.DocConverters.MSExcel
{
	public class CharBuffer
	{
		private CharacterBasedConverterBase docConvBase;
		ArrayList list;
		RangeWrapper cell;
		ShapeWrapper myShape;
		int nextCharToGet;
		public int Count { get { return list.Count-nextCharToGet; } }

		char lastReturnedChar=' ';

		public CharBuffer(CharacterBasedConverterBase mydocConvBase)
		{
			docConvBase=mydocConvBase;
			cell=null;
			myShape=null;
			list=new ArrayList();
			nextCharToGet=0;
		}

		public LetterItem this[int idx]
		{
			get
			{
				return (LetterItem)list[idx];
			}
		}
		public void SetCellValue(RangeWrapper Cell)
		{
			cell=Cell;
			myShape=null;
		}

		public void SetShapeValue(ShapeWrapper shp)
		{
			cell=null;
			myShape=shp;
		}

		public void ClearCellValue(RangeWrapper Cell)
		{
			// Removes every buffered character that belongs to the given cell.
			for(int c=list.Count-1;c>=0;c--)
			{
				// Owners are compared by reference. The loop runs backwards so RemoveAt doesn't
				// shift items not yet visited.
				if((object)((LetterItem)list[c]).Cell==(object)Cell)
				{
					list.RemoveAt(c);
				}
			}
		}

		public void AddChar(char c,bool control)
		{
			if(c=='\t' || c=='\v')
			{
				c='\uE020';
				control=true;
				if(lastReturnedChar==c)
				{
					// Convert multiple occurrences only once.
					return;
				}
			}
			else if(c=='\r' || c=='\n')
			{
				c='\uE021';
				control=true;
				if(lastReturnedChar==c)
				{
					// Convert multiple occurrences only once.
					return;
				}
			}
			if(control || c=='\uE033')
			{
				// A control marker is inserted in front of the character.
				LetterItem l=new LetterItem();
				l.Control=true;
				l.Cell=cell;
				l.Shp=myShape;
				l.Char='\uE033';
				list.Add(l);
			}
			lastReturnedChar=c;
			// Add it to buffer.
			LetterItem i=new LetterItem();
			i.Control=control;
			i.Cell=cell;
			i.Shp=myShape;
			i.Char=c;
			list.Add(i);
		}

		public void ClearBufferUntil(int idx)
		{
			// Clear log until this index given from the beginning of the buffer
			// irrespectively from the nextCharToGet pointer.
			for(int c=0;c<idx;c++)
			{
				list.RemoveAt(0);
				// The read position moves with the removed items, so it keeps pointing at the same
				// unread item.
				nextCharToGet--;
			}
		}

		public int GetIndexOfChar(int reverseidx)
		{
			// Gets the real index of reverseidx'th (counting from one)
			// character back in the buffer from position
			// nextCharToGet.
			for(int c=nextCharToGet-1;c>=0;c--)
			{
				// Control items don't count toward reverseidx.
				if(!this[c].Control) reverseidx--;
				if(reverseidx==0) return c;
			}
			return -1;
		}

		public char GetChar()
		{
			if((nextCharToGet)>=list.Count)
			{
				throw new Exception("Fatal internal error: Buffer underrun.");
			}
			LetterItem c=(LetterItem)list[nextCharToGet++];
			if(c.Control)
			{
				// Control characters are removed from the buffer.
				list.Remove(c);
				// Consumed control items are taken out of the list, so the read position steps
				// back to stay on the next unread item and Count drops by one only.
				nextCharToGet--;
			}
			return c.Char;
		}
	}
}
