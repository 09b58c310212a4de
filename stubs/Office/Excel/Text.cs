// Stands in for Excel's rich text: the characters of a cell or of a shape's text frame, each with its font,
// and the Characters / Font objects that read and change them (positions 1-based, clamped at the end).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace RentaZo.DocConverters.ExcelInteropWrappers
{
    /// <summary>The font of one character, as stored in the workbook file.</summary>
    internal class Fmt
    {
        [DefaultValue(false)] public bool bold, italic, underline, sub, sup;
        [DefaultValue(11.0)] public double size = 11;
        [DefaultValue(0.0)] public double color;
        [DefaultValue("Calibri")] public string font = "Calibri";

        public Fmt Copy() { return (Fmt)MemberwiseClone(); }

        public bool Same(Fmt o)
        {
            return bold == o.bold && italic == o.italic && underline == o.underline && sub == o.sub && sup == o.sup
                && size == o.size && color == o.color && font == o.font;
        }
    }

    /// <summary>A run of characters sharing one font, as stored in the workbook file.</summary>
    internal class RunDto : Fmt
    {
        public string text = "";
    }

    /// <summary>The text of a cell or a text frame, one font per character.</summary>
    internal class TextBody
    {
        public string Text = "";
        public List<Fmt> Fmts = new List<Fmt>();
        public Fmt BaseFmt = new Fmt();
        public bool IsShape;
        public bool Protected;
        public WorksheetWrapper Sheet;

        public void Check()
        {
            if (Protected)
                throw new COMException("The cell or shape is protected.");
            if (Sheet != null)
                Sheet.Touch();
        }

        public void Set(string text)
        {
            BaseFmt = Fmts.Count > 0 ? Fmts[0] : BaseFmt;
            Text = text ?? "";
            Fmts = Enumerable.Repeat(BaseFmt, Text.Length).ToList();
        }

        public void Replace(int start0, int len, string s)
        {
            Check();
            s = s ?? "";
            Fmt f = len > 0 ? Fmts[start0] : start0 > 0 ? Fmts[start0 - 1] : Fmts.Count > 0 ? Fmts[0] : BaseFmt;
            Text = Text.Remove(start0, len).Insert(start0, s);
            Fmts.RemoveRange(start0, len);
            Fmts.InsertRange(start0, Enumerable.Repeat(f, s.Length));
            // A cell's text is entered anew, so a leading apostrophe is taken as the text marker.
            if (!IsShape && Text.StartsWith("'"))
            {
                Text = Text.Substring(1);
                Fmts.RemoveAt(0);
            }
        }

        public void Load(string text, List<RunDto> runs)
        {
            if (runs == null)
            {
                Set(text);
                return;
            }
            Text = string.Concat(runs.Select(r => r.text));
            Fmts = runs.SelectMany(r => Enumerable.Repeat<Fmt>(r, r.text.Length)).ToList();
            if (runs.Count > 0)
                BaseFmt = runs[0];
        }

        /// <summary>The runs to store, or null when every character has the default font.</summary>
        public List<RunDto> Runs()
        {
            if (Fmts.All(f => f.Same(new Fmt())))
                return null;
            var runs = new List<RunDto>();
            for (int i = 0; i < Text.Length; i++)
            {
                if (i == 0 || !Fmts[i].Same(Fmts[i - 1]))
                {
                    var r = new RunDto();
                    foreach (var field in typeof(Fmt).GetFields())
                        field.SetValue(r, field.GetValue(Fmts[i]));
                    runs.Add(r);
                }
                runs[runs.Count - 1].text += Text[i];
            }
            return runs;
        }
    }

    /// <summary>Some characters of a cell or text frame (Excel's Characters object).</summary>
    public class CharactersWrapper
    {
        private readonly TextBody body;
        private readonly int start0;
        private readonly int length;

        internal CharactersWrapper(TextBody body, int start, int length)
        {
            this.body = body;
            start0 = Math.Max(0, Math.Min(start - 1, body.Text.Length));
            // A length of 0 means "the rest of the text", as when Excel's Length argument is left out.
            this.length = length <= 0 ? body.Text.Length - start0 : Math.Min(length, body.Text.Length - start0);
        }

        public string Text
        {
            get { return body.Text.Substring(start0, length); }
            set { body.Replace(start0, length, value); }
        }

        /// <summary>Replaces these characters with the given text.</summary>
        public void Insert(string text)
        {
            body.Replace(start0, length, text);
        }

        public FontWrapper Font
        {
            get { return new FontWrapper(body, start0, length); }
        }
    }

    /// <summary>
    /// The font of some characters. A property answers DBNull when the characters differ in it. Underline answers
    /// Excel's style number for cells (2 single, -4142 none), and for shape text false when not underlined.
    /// </summary>
    public class FontWrapper
    {
        private readonly TextBody body;
        private readonly int start0;
        private readonly int length;

        internal FontWrapper(TextBody body, int start0, int length)
        {
            this.body = body;
            this.start0 = start0;
            this.length = length;
        }

        private object get(Func<Fmt, object> property)
        {
            if (length == 0)
                return property(start0 < body.Fmts.Count ? body.Fmts[start0] : body.Fmts.Count > 0 ? body.Fmts[body.Fmts.Count - 1] : body.BaseFmt);
            var values = body.Fmts.Skip(start0).Take(length).Select(property).Distinct().ToList();
            return values.Count == 1 ? values[0] : DBNull.Value;
        }

        private void set(object value, Action<Fmt> change)
        {
            if (value is DBNull)
                return;
            body.Check();
            for (int i = start0; i < start0 + length; i++)
            {
                body.Fmts[i] = body.Fmts[i].Copy();
                change(body.Fmts[i]);
            }
            if (body.Text.Length == 0)
            {
                body.BaseFmt = body.BaseFmt.Copy();
                change(body.BaseFmt);
            }
        }

        private static bool on(object value)
        {
            if (value is MsoTriStateWrapper)
                return (MsoTriStateWrapper)value == MsoTriStateWrapper.msoTrue;
            if (value is bool)
                return (bool)value;
            return Convert.ToInt32(value) > 0;
        }

        public object Bold { get { return get(f => f.bold); } set { set(value, f => f.bold = on(value)); } }
        public object Italic { get { return get(f => f.italic); } set { set(value, f => f.italic = on(value)); } }
        public object Subscript { get { return get(f => f.sub); } }
        public object Superscript { get { return get(f => f.sup); } }
        public object Size { get { return get(f => f.size); } set { set(value, f => f.size = Convert.ToDouble(value)); } }
        public object Color { get { return get(f => f.color); } set { set(value, f => f.color = Convert.ToDouble(value)); } }
        public object Name { get { return get(f => f.font); } set { set(value, f => f.font = value.ToString()); } }

        public object Underline
        {
            get
            {
                if (body.IsShape)
                    return get(f => f.underline ? (object)2 : false);
                return get(f => f.underline ? 2 : -4142);
            }
            set { set(value, f => f.underline = on(value)); }
        }
    }
}
