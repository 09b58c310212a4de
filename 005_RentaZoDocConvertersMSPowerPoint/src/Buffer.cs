/*
 * Queues characters for a character-based converter as LetterItem entries, each tagged with the
 * text box last set by SetTextBoxValue. AddChar appends at the end, and GetChar reads forward
 * through a cursor. Items before the cursor stay in the list, where GetIndexOfChar looks back over
 * them and ClearBufferUntil trims them from the front. Control items are removed once they have
 * been read.
 */
using System;
using System.Collections;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.PowerPointInteropWrappers;
namespace RentaZo.DocConverters.MSPowerPoint.Interop
{
	public class Buffer
	{
		private CharacterBasedConverterBase docConvBase;

		private ArrayList list;
		private ShapeWrapper myTextBox;

		/// <summary>
		/// Index of the next unread item; the items before it have been read and are kept until
		/// they are trimmed.
		/// </summary>
		private int nextCharToGet;

		public int Count
		{
			get { return list.Count - nextCharToGet; }
		}

		public Buffer(CharacterBasedConverterBase mydocConvBase)
		{
			this.docConvBase = mydocConvBase;

			this.myTextBox = null;
			this.list = new ArrayList();
			this.nextCharToGet = 0;
		}

		public LetterItem this[int idx]
		{
			get { return (LetterItem)this.list[idx]; }
		}
		public void SetTextBoxValue(ShapeWrapper tb)
		{
			this.myTextBox = tb;
		}

		public void ClearTextBoxValue(ShapeWrapper tb)
		{
			// Walks backwards so that RemoveAt does not shift the items still to be checked. The read
			// cursor moves back with each removed item that lies before it.
			for (int i = this.list.Count - 1; i >= 0; i--)
			{
				if (((LetterItem)this.list[i]).TextBox == tb)
				{
					this.list.RemoveAt(i);
					if (i < this.nextCharToGet)
						this.nextCharToGet--;
				}
			}
		}

		public void AddChar(char c, bool control)
		{
			// A tab is stored as the control code 57376.
			if (c == '\t')
			{
				c = (char)57376;
				control = true;
			}

			// A 57376 is dropped when the last stored item already holds 57376, so a run of tabs
			// collapses to a single item.
			if (c == (char)57376 && this.Count > 0 && ((LetterItem)this.list[this.list.Count - 1]).Char == c)
			{
				return;
			}

			// Control items, and the code 57395, are preceded by an extra control item holding
			// 57395.
			if (control || c == (char)57395)
			{
				LetterItem newImplicitTabItem;
				newImplicitTabItem.TextBox = this.myTextBox;
				newImplicitTabItem.Control = true;
				newImplicitTabItem.Char = (char)57395;
				this.list.Add(newImplicitTabItem);
			}

			LetterItem item;
			item.TextBox = this.myTextBox;
			item.Control = control;
			item.Char = c;

			this.list.Add(item);
		}

		public void ClearBufferUntil(int idx)
		{
			for (int i = 0; i < idx; i++)
			{
				this.list.RemoveAt(0);
				this.nextCharToGet--;
			}
		}

		public int GetIndexOfChar(int reverseidx)
		{
			// Counts back over read non-control items. With reverseidx 1 and the read items 'a'
			// then a control item, index 0 is returned. When too few such items exist, the method
			// returns -1.
			for (int i = this.nextCharToGet - 1; i >= 0; i--)
			{
				char c = this[i].Char;
				if (!this[i].Control && c != '\t')
					reverseidx--;
				if (reverseidx == 0)
					return i;
			}

			return -1;
		}

		public char GetChar()
		{
			if (this.nextCharToGet >= this.list.Count)
				throw new System.Exception("Fatal internal error: Buffer underrun.");

			LetterItem it = (LetterItem)this.list[this.nextCharToGet++];
			// A control item is taken out after it is read and the cursor steps back, so only text
			// stays behind the cursor.
			if (it.Control)
			{
				this.list.Remove(it);
				this.nextCharToGet--;
			}

			return it.Char;
		}
	}
}
