// Stands in for a PowerPoint presentation (PowerPoint.Presentation over COM). A presentation is
// a small JSON file: {"master": {"name", "footer", "shapes"}, "slides": [{"shapes": [...]}]};
// see ShapeWrapper for the shapes. SaveAs writes that JSON again, or, as HTML, a page per slide.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace RentaZo.DocConverters.PowerPointInteropWrappers
{
    public class PresentationWrapper
    {
        private PresentationsWrapper openIn;

        internal static PresentationWrapper Load(string fileName, PresentationsWrapper openIn)
        {
            JObject json = JObject.Parse(File.ReadAllText(fileName));
            PresentationWrapper p = new PresentationWrapper { openIn = openIn };
            JObject master = (JObject)json["master"] ?? new JObject();
            p.SlideMaster = new MasterWrapper
            {
                Name = (string)master["name"] ?? "",
                HeadersFooters = new HeadersFootersWrapper(p, (string)master["footer"] ?? ""),
                Shapes = ShapesWrapper.Load(master["shapes"], p)
            };
            p.Slides = new SlidesWrapper((json["slides"] ?? new JArray()).Select(s => new SlideWrapper(ShapesWrapper.Load(s["shapes"], p))).ToList());
            p.Saved = MsoTriStateWrapper.msoTrue;
            return p;
        }

        public MasterWrapper SlideMaster { get; private set; }

        public SlidesWrapper Slides { get; private set; }

        /// <summary>msoFalse after a change, until the next SaveAs.</summary>
        public MsoTriStateWrapper Saved { get; internal set; }

        /// <summary>
        /// embedFonts is ignored here, while PowerPoint embeds the presentation's TrueType fonts in
        /// the saved file when it is msoTrue.
        /// </summary>
        public void SaveAs(string fileName, PpSaveAsFileTypeWrapper format, MsoTriStateWrapper embedFonts)
        {
            if (!Path.HasExtension(fileName))
            {
                // PowerPoint appends the extension of the format.
                fileName += format == PpSaveAsFileTypeWrapper.ppSaveAsOpenXMLPresentation ? ".pptx" : format == PpSaveAsFileTypeWrapper.ppSaveAsShow ? ".pps"
                    : format == PpSaveAsFileTypeWrapper.ppSaveAsTemplate ? ".pot" : format == PpSaveAsFileTypeWrapper.ppSaveAsHTML ? ".html" : ".ppt";
            }
            if (format == PpSaveAsFileTypeWrapper.ppSaveAsHTML)
            {
                saveAsHtml(fileName);
            }
            else
            {
                JObject json = new JObject(
                    new JProperty("master", new JObject(
                        new JProperty("name", SlideMaster.Name),
                        new JProperty("footer", SlideMaster.HeadersFooters.Footer.Text),
                        new JProperty("shapes", SlideMaster.Shapes.ToJson()))),
                    new JProperty("slides", new JArray(Slides.Select(s => new JObject(new JProperty("shapes", s.Shapes.ToJson()))))));
                File.WriteAllText(fileName, json.ToString());
            }
            Saved = MsoTriStateWrapper.msoTrue;
        }

        /// <summary>
        /// Writes fileName (a list of the slides) and, in the folder "name_files" beside it, one
        /// page per slide, slide0001.html, ..., with the texts of the slide's shapes.
        /// </summary>
        private void saveAsHtml(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), name + "_files");
            Directory.CreateDirectory(folder);
            StringBuilder index = new StringBuilder("<html><body>\n");
            int n = 0;
            foreach (SlideWrapper slide in Slides)
            {
                string page = string.Format("slide{0:0000}.html", ++n);
                index.AppendFormat("<a href=\"{0}_files/{1}\">{2}</a>\n", name, page, n);
                StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\n");
                foreach (ShapeWrapper shape in slide.Shapes.All())
                {
                    if (shape.Type == MsoShapeTypeWrapper.msoTextEffect)
                    {
                        html.Append("<p>").Append(TextFrameWrapper.HtmlEncode(shape.TextEffect.Text)).Append("</p>\n");
                    }
                    else if (shape.HasTextFrame == MsoTriStateWrapper.msoTrue)
                    {
                        html.Append("<p>").Append(shape.TextFrame.ToHtml()).Append("</p>\n");
                    }
                }
                File.WriteAllText(Path.Combine(folder, page), html.Append("</body></html>\n").ToString(), Encoding.UTF8);
            }
            File.WriteAllText(fileName, index.Append("</body></html>\n").ToString(), Encoding.UTF8);
        }

        public void Close()
        {
            openIn.Open_.Remove(this);
        }

        public void ReleaseComObject()
        {
        }
    }

    public class MasterWrapper
    {
        public string Name { get; set; }

        public HeadersFootersWrapper HeadersFooters { get; internal set; }

        public ShapesWrapper Shapes { get; internal set; }
    }

    public class HeadersFootersWrapper
    {
        internal HeadersFootersWrapper(PresentationWrapper owner, string footer)
        {
            Footer = new HeaderFooterWrapper(owner) { text = footer };
        }

        public HeaderFooterWrapper Footer { get; }
    }

    public class HeaderFooterWrapper
    {
        private readonly PresentationWrapper owner;
        internal string text;

        internal HeaderFooterWrapper(PresentationWrapper owner)
        {
            this.owner = owner;
        }

        public string Text
        {
            get { return text; }
            set { text = value; owner.Saved = MsoTriStateWrapper.msoFalse; }
        }
    }

    public class SlidesWrapper : IEnumerable<SlideWrapper>
    {
        private readonly List<SlideWrapper> slides;

        internal SlidesWrapper(List<SlideWrapper> slides)
        {
            this.slides = slides;
        }

        public int Count
        {
            get { return slides.Count; }
        }

        /// <summary>The slide at a 1-based index.</summary>
        public SlideWrapper Index(int index)
        {
            // An index outside 1 to Count throws the list's ArgumentOutOfRangeException here,
            // where PowerPoint raises a COM error instead.
            return slides[index - 1];
        }

        public IEnumerator<SlideWrapper> GetEnumerator()
        {
            return slides.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SlideWrapper
    {
        internal SlideWrapper(ShapesWrapper shapes)
        {
            Shapes = shapes;
        }

        public ShapesWrapper Shapes { get; }
    }
}
