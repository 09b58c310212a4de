// Stands in for PowerPoint's text (TextFrame, TextRange, Font, ColorFormat over COM). The JSON
// file holds a text frame as runs: [{"text", "bold", "italic", "underline", "subscript",
// "superscript", "size", "font", "color"}, ...]; an omitted property has its default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace RentaZo.DocConverters.PowerPointInteropWrappers
{
    internal struct RunFormat
    {
        public bool Bold, Italic, Underline, Subscript, Superscript;
        public float Size;
        public string Name;
        public int Color;

        public static readonly RunFormat Default = new RunFormat { Size = 18, Name = "Calibri" };
    }

    public class TextFrameWrapper
    {
        internal readonly PresentationWrapper Owner;
        internal readonly StringBuilder Text = new StringBuilder();
        internal readonly List<RunFormat> Formats = new List<RunFormat>();

        internal TextFrameWrapper(PresentationWrapper owner, JToken runs)
        {
            Owner = owner;
            foreach (JToken run in runs ?? new JArray())
            {
                RunFormat f = RunFormat.Default;
                f.Bold = (bool?)run["bold"] ?? false;
                f.Italic = (bool?)run["italic"] ?? false;
                f.Underline = (bool?)run["underline"] ?? false;
                f.Subscript = (bool?)run["subscript"] ?? false;
                f.Superscript = (bool?)run["superscript"] ?? false;
                f.Size = (float?)run["size"] ?? f.Size;
                f.Name = (string)run["font"] ?? f.Name;
                f.Color = (int?)run["color"] ?? 0;
                string text = (string)run["text"] ?? "";
                Text.Append(text);
                Formats.AddRange(Enumerable.Repeat(f, text.Length));
            }
            TextRange = new TextRangeWrapper(this, 0, -1);
        }

        /// <summary>The whole text; the same object every time.</summary>
        public TextRangeWrapper TextRange { get; }

        /// <summary>The runs: the text cut where the format changes.</summary>
        private IEnumerable<(string Text, RunFormat Format)> runs()
        {
            for (int start = 0, i = 1; start < Text.Length; i++)
            {
                if (i == Text.Length || !Formats[i].Equals(Formats[start]))
                {
                    yield return (Text.ToString(start, i - start), Formats[start]);
                    start = i;
                }
            }
        }

        internal JArray ToJson()
        {
            JArray json = new JArray();
            foreach (var run in runs())
            {
                JObject r = new JObject(new JProperty("text", run.Text));
                RunFormat f = run.Format, d = RunFormat.Default;
                if (f.Bold) r["bold"] = true;
                if (f.Italic) r["italic"] = true;
                if (f.Underline) r["underline"] = true;
                if (f.Subscript) r["subscript"] = true;
                if (f.Superscript) r["superscript"] = true;
                if (f.Size != d.Size) r["size"] = f.Size;
                if (f.Name != d.Name) r["font"] = f.Name;
                if (f.Color != d.Color) r["color"] = f.Color;
                json.Add(r);
            }
            return json;
        }

        internal string ToHtml()
        {
            StringBuilder html = new StringBuilder();
            foreach (var run in runs())
            {
                string text = HtmlEncode(run.Text).Replace("\n", "<br>");
                html.Append(run.Format.Bold ? "<b>" + text + "</b>" : text);
            }
            return html.ToString();
        }

        internal static string HtmlEncode(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Replaces length chars at start by text. What the old and new text share at their start
        /// and end keeps its format; the new chars between take the format of the first replaced
        /// char, or of the char before when none is replaced.
        /// </summary>
        internal void Replace(int start, int length, string text)
        {
            string old = Text.ToString(start, length);
            int prefix = 0;
            while (prefix < old.Length && prefix < text.Length && old[prefix] == text[prefix])
            {
                prefix++;
            }
            int suffix = 0;
            while (suffix < old.Length - prefix && suffix < text.Length - prefix && old[old.Length - 1 - suffix] == text[text.Length - 1 - suffix])
            {
                suffix++;
            }
            int at = start + prefix;
            RunFormat f = at < start + length ? Formats[at] : at > 0 ? Formats[at - 1] : Formats.Count > 0 ? Formats[0] : RunFormat.Default;
            Text.Remove(at, length - prefix - suffix).Insert(at, text.Substring(prefix, text.Length - prefix - suffix));
            Formats.RemoveRange(at, length - prefix - suffix);
            Formats.InsertRange(at, Enumerable.Repeat(f, text.Length - prefix - suffix));
            Owner.Saved = MsoTriStateWrapper.msoFalse;
        }
    }

    public class TextRangeWrapper
    {
        private readonly TextFrameWrapper frame;
        private readonly int start;
        private int length;

        /// <summary>length -1: the whole text of the frame, whatever it becomes.</summary>
        internal TextRangeWrapper(TextFrameWrapper frame, int start, int length)
        {
            this.frame = frame;
            this.start = start;
            this.length = length;
        }

        internal int Begin
        {
            get { return Math.Min(start, frame.Text.Length); }
        }

        internal int End
        {
            get { return length < 0 ? frame.Text.Length : Math.Min(start + length, frame.Text.Length); }
        }

        public string Text
        {
            get { return frame.Text.ToString(Begin, End - Begin); }
            set
            {
                frame.Replace(Begin, End - Begin, value);
                if (length >= 0)
                {
                    length = value.Length;
                }
            }
        }

        /// <summary>1-based position of the first char in the frame's text.</summary>
        public int Start
        {
            get { return Begin + 1; }
        }

        public int Length
        {
            get { return End - Begin; }
        }

        public FontWrapper Font
        {
            get { return new FontWrapper(frame, Begin, End); }
        }

        /// <summary>length chars from the 1-based start, cut at the range's end.</summary>
        public TextRangeWrapper Characters(int start, int length)
        {
            int from = Math.Min(Begin + Math.Max(start, 1) - 1, End);
            return new TextRangeWrapper(frame, from, Math.Max(0, Math.Min(length, End - from)));
        }

        /// <summary>The first occurrence of findWhat after the first after chars, or null.</summary>
        public TextRangeWrapper Find(string findWhat, int after, MsoTriStateWrapper matchCase, MsoTriStateWrapper wholeWords)
        {
            // All four arguments are required here, while PowerPoint's TextRange.Find makes all
            // but the search text optional.
            string text = Text;
            StringComparison comparison = matchCase == MsoTriStateWrapper.msoTrue ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = text.IndexOf(findWhat, Math.Max(0, Math.Min(after, text.Length)), comparison); i >= 0 && findWhat.Length > 0; i = text.IndexOf(findWhat, i + 1, comparison))
            {
                int end = i + findWhat.Length;
                if (wholeWords != MsoTriStateWrapper.msoTrue || ((i == 0 || !char.IsLetterOrDigit(text[i - 1])) && (end == text.Length || !char.IsLetterOrDigit(text[end]))))
                {
                    return new TextRangeWrapper(frame, Begin + i, findWhat.Length);
                }
            }
            return null;
        }
    }

    /// <summary>The format of a range: a value the chars differ in is answered as Mixed (0, "").</summary>
    public class FontWrapper
    {
        private readonly TextFrameWrapper frame;
        private readonly int begin, end;

        internal FontWrapper(TextFrameWrapper frame, int begin, int end)
        {
            this.frame = frame;
            this.begin = begin;
            this.end = end;
        }

        private IEnumerable<RunFormat> formats()
        {
            if (begin == end)
            {
                // An empty range has the format of the char before it (or after, at the start).
                return frame.Formats.Skip(Math.Max(0, begin - 1)).Take(1).DefaultIfEmpty(RunFormat.Default);
            }
            return frame.Formats.Skip(begin).Take(end - begin);
        }

        private T get<T>(Func<RunFormat, T> value, T mixed)
        {
            List<T> values = formats().Select(value).Distinct().ToList();
            return values.Count == 1 ? values[0] : mixed;
        }

        private MsoTriStateWrapper getTriState(Func<RunFormat, bool> value)
        {
            return get(f => value(f) ? MsoTriStateWrapper.msoTrue : MsoTriStateWrapper.msoFalse, MsoTriStateWrapper.msoTriStateMixed);
        }

        private void set(Func<RunFormat, RunFormat> change)
        {
            for (int i = begin; i < end; i++)
            {
                frame.Formats[i] = change(frame.Formats[i]);
            }
            frame.Owner.Saved = MsoTriStateWrapper.msoFalse;
        }

        public MsoTriStateWrapper Bold
        {
            get { return getTriState(f => f.Bold); }
            set { set(f => { f.Bold = value == MsoTriStateWrapper.msoTrue; return f; }); }
        }

        public MsoTriStateWrapper Italic
        {
            get { return getTriState(f => f.Italic); }
            set { set(f => { f.Italic = value == MsoTriStateWrapper.msoTrue; return f; }); }
        }

        public MsoTriStateWrapper Underline
        {
            get { return getTriState(f => f.Underline); }
            set { set(f => { f.Underline = value == MsoTriStateWrapper.msoTrue; return f; }); }
        }

        public MsoTriStateWrapper Subscript
        {
            // Read-only here; PowerPoint's Font.Subscript can also be set.
            get { return getTriState(f => f.Subscript); }
        }

        public MsoTriStateWrapper Superscript
        {
            // Read-only here; PowerPoint's Font.Superscript can also be set.
            get { return getTriState(f => f.Superscript); }
        }

        public float Size
        {
            // Read-only here; PowerPoint's Font.Size can also be set.
            get { return get(f => f.Size, 0f); }
        }

        public string Name
        {
            get { return get(f => f.Name, ""); }
            set { set(f => { f.Name = value; return f; }); }
        }

        /// <summary>The colour of the first char.</summary>
        public ColorFormatWrapper Color
        {
            // A new object holding only the first char's colour with a read-only RGB, whereas
            // PowerPoint's ColorFormat.RGB can be set to recolour the range.
            get { return new ColorFormatWrapper(formats().First().Color); }
        }
    }

    public class ColorFormatWrapper
    {
        internal ColorFormatWrapper(int rgb)
        {
            RGB = rgb;
        }

        public int RGB { get; }
    }
}
