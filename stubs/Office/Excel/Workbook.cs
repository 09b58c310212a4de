// Stands in for the Excel application and its workbooks. A workbook is a small JSON file:
//   {"sheets":[{"name":"Data","visible":"hidden"|"veryhidden","protected":true,
//      "cells":{"A1":{"text":"Hi"},"A2":{"runs":[{"text":"Bold","bold":true},{"text":" word"}]},
//               "B1":{"number":42},"C1":{"formula":"=B1*2","number":84},"D1":{"text":"x","protected":true}},
//      "shapes":[{"name":"TextBox 1","width":100,"height":40,"text":"Note","hidden":false,"protected":false,
//                 "items":[ shapes of a group ]}]}]}
// Run fonts: bold, italic, underline, sub, sup, size (11), color (0), font ("Calibri").
// A protected sheet cannot be activated; a protected cell or shape refuses changes.
// SaveAs in any format writes this JSON, except xlHtml, which writes an HTML page per sheet into <name>_files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;

namespace RentaZo.DocConverters.ExcelInteropWrappers
{
    public class ApplicationClassWrapper
    {
        public ApplicationClassWrapper()
        {
            Workbooks = new WorkbooksWrapper(this);
        }

        public WorkbooksWrapper Workbooks { get; }

        public bool DisplayAlerts { get; set; }

        public bool EnableEvents { get; set; }

        public MsoFeatureInstallWrapper FeatureInstall { get; set; }

        /// <summary>The worksheets of the active workbook.</summary>
        public SheetsWrapper Worksheets { get { return Workbooks.active.Worksheets; } }

        /// <summary>A cell or range of the active sheet.</summary>
        public RangeWrapper get_Range(string Cell1, string Cell2)
        {
            return Workbooks.active.ActiveSheet.Range(Cell1, Cell2);
        }

        public void Quit()
        {
            Workbooks.books.Clear();
        }

        public void ReleaseComObject()
        {
        }
    }

    public class WorkbooksWrapper
    {
        private readonly ApplicationClassWrapper app;
        internal readonly List<WorkbookWrapper> books = new List<WorkbookWrapper>();

        internal WorkbooksWrapper(ApplicationClassWrapper app) { this.app = app; }

        internal WorkbookWrapper active { get { return books.LastOrDefault(); } }

        /// <summary>
        /// Notify is ignored here, while Excel, when the file can only be opened read-only, uses it
        /// to add the file to its file notification list.
        /// </summary>
        public WorkbookWrapper Open(string Filename, bool ReadOnly = false, bool Notify = false)
        {
            BookDto dto;
            try
            {
                dto = JsonConvert.DeserializeObject<BookDto>(File.ReadAllText(Filename));
            }
            catch (JsonException e)
            {
                throw new COMException("Not a workbook: " + Filename + " (" + e.Message + ")");
            }
            var book = new WorkbookWrapper(app, Filename, ReadOnly);
            foreach (SheetDto s in dto.sheets)
            {
                var sheet = new WorksheetWrapper(book, s.name);
                sheet.protectedSheet = s.@protected;
                sheet.Visible = s.visible == "hidden" ? XlSheetVisibilityWrapper.xlSheetHidden
                    : s.visible == "veryhidden" ? XlSheetVisibilityWrapper.xlSheetVeryHidden : XlSheetVisibilityWrapper.xlSheetVisible;
                foreach (var c in s.cells ?? new Dictionary<string, CellDto>())
                {
                    RangeWrapper cell = sheet.Range(c.Key, c.Key);
                    cell.body.Load(c.Value.text, c.Value.runs);
                    cell.number = c.Value.number;
                    cell.formula = c.Value.formula;
                    cell.body.Protected = c.Value.@protected;
                }
                foreach (ShapeDto sh in s.shapes ?? new List<ShapeDto>())
                    sheet.shapes.Add(sh.ToShape(sheet));
                book.sheets.Add(sheet);
            }
            // Excel reopens a workbook on the sheet that was active when it was saved, but this
            // stub starts on the first visible sheet, or on the first sheet when none is visible.
            book.active = book.sheets.FirstOrDefault(s => s.Visible == XlSheetVisibilityWrapper.xlSheetVisible) ?? book.sheets.FirstOrDefault();
            book.Saved = true;
            books.Add(book);
            return book;
        }
    }

    public class WorkbookWrapper
    {
        internal readonly ApplicationClassWrapper app;
        internal readonly List<WorksheetWrapper> sheets = new List<WorksheetWrapper>();
        internal WorksheetWrapper active;
        private string path;
        private bool readOnly;

        internal WorkbookWrapper(ApplicationClassWrapper app, string path, bool readOnly)
        {
            this.app = app;
            this.path = path;
            this.readOnly = readOnly;
        }

        public SheetsWrapper Worksheets { get { return new SheetsWrapper(this); } }

        public SheetsWrapper Sheets { get { return Worksheets; } }

        public WorksheetWrapper ActiveSheet { get { return active; } }

        public bool Saved { get; internal set; }

        /// <summary>
        /// Password and the other arguments after FileFormat are ignored here, so the file is
        /// written without the protection or options Excel would apply for them.
        /// </summary>
        public void SaveAs(string Filename, XlFileFormatWrapper FileFormat, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessModeWrapper Accessmode = XlSaveAsAccessModeWrapper.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null)
        {
            if (FileFormat == XlFileFormatWrapper.xlHtml)
                writeHtml(Filename);
            else
                writeJson(Filename);
            path = Filename;
            readOnly = false;
            Saved = true;
        }

        public void Save()
        {
            if (readOnly)
                throw new COMException("The workbook is read-only.");
            writeJson(path);
            Saved = true;
        }

        public void Close(bool SaveChanges)
        {
            if (SaveChanges && !Saved)
                Save();
            app.Workbooks.books.Remove(this);
        }

        public void ReleaseComObject()
        {
        }

        private void writeJson(string file)
        {
            var dto = new BookDto();
            foreach (WorksheetWrapper sheet in sheets)
            {
                var s = new SheetDto { name = sheet.Name, @protected = sheet.protectedSheet, cells = new Dictionary<string, CellDto>() };
                s.visible = sheet.Visible == XlSheetVisibilityWrapper.xlSheetHidden ? "hidden"
                    : sheet.Visible == XlSheetVisibilityWrapper.xlSheetVeryHidden ? "veryhidden" : null;
                foreach (var c in sheet.cells.Where(c => c.Value.Value != null || c.Value.HasFormula || c.Value.body.Protected))
                {
                    List<RunDto> runs = c.Value.body.Runs();
                    s.cells[c.Key] = new CellDto
                    {
                        text = runs == null && c.Value.body.Text != "" ? c.Value.body.Text : null, runs = runs,
                        number = c.Value.number, formula = c.Value.formula, @protected = c.Value.body.Protected
                    };
                }
                s.shapes = sheet.shapes.Select(ShapeDto.From).ToList();
                dto.sheets.Add(s);
            }
            File.WriteAllText(file, JsonConvert.SerializeObject(dto, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore
            }));
        }

        /// <summary>Writes the main page and, in the folder &lt;name&gt;_files, one page per sheet.</summary>
        private void writeHtml(string file)
        {
            string folder = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_files");
            Directory.CreateDirectory(folder);
            var main = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\n");
            for (int i = 0; i < sheets.Count; i++)
            {
                string page = string.Format("sheet{0:000}.htm", i + 1);
                main.AppendFormat("<a href=\"{0}/{1}\">{2}</a>\n", Path.GetFileName(folder), page, WebUtility.HtmlEncode(sheets[i].Name));
                var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(sheets[i].Name) + "</title></head><body>\n<table>\n");
                foreach (var row in sheets[i].cells.Values.Where(c => c.Value != null).GroupBy(c => c.Row).OrderBy(g => g.Key))
                {
                    sb.Append("<tr>");
                    foreach (RangeWrapper cell in row.OrderBy(c => c.Column))
                        sb.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(cell.Text));
                    sb.Append("</tr>\n");
                }
                sb.Append("</table>\n");
                Action<IEnumerable<ShapeWrapper>> shapes = null;
                shapes = list =>
                {
                    foreach (ShapeWrapper shape in list)
                    {
                        sb.AppendFormat("<div>{0}</div>\n", WebUtility.HtmlEncode(shape.frame.body.Text));
                        shapes(shape.items ?? new List<ShapeWrapper>());
                    }
                };
                shapes(sheets[i].shapes);
                File.WriteAllText(Path.Combine(folder, page), sb.Append("</body></html>\n").ToString());
            }
            // filelist.xml is written empty here, while the one Excel writes lists the files of
            // the exported page.
            File.WriteAllText(Path.Combine(folder, "filelist.xml"), "<xml></xml>\n");
            File.WriteAllText(file, main.Append("</body></html>\n").ToString());
        }
    }

    internal class BookDto
    {
        public List<SheetDto> sheets = new List<SheetDto>();
    }

    internal class SheetDto
    {
        public string name, visible;
        public bool @protected;
        public Dictionary<string, CellDto> cells;
        public List<ShapeDto> shapes;
    }

    internal class CellDto
    {
        public string text, formula;
        public List<RunDto> runs;
        public double? number;
        public bool @protected;
    }

    internal class ShapeDto
    {
        public string name, text;
        public double width = 100, height = 30;
        public bool hidden, @protected;
        public List<RunDto> runs;
        public List<ShapeDto> items;

        public ShapeWrapper ToShape(WorksheetWrapper sheet)
        {
            var shape = new ShapeWrapper { name = name, width = width, height = height, hidden = hidden };
            shape.frame.body.Load(text, runs);
            shape.frame.body.Protected = @protected;
            shape.frame.body.Sheet = sheet;
            shape.items = items?.Select(i => i.ToShape(sheet)).ToList();
            return shape;
        }

        public static ShapeDto From(ShapeWrapper shape)
        {
            List<RunDto> runs = shape.frame.body.Runs();
            return new ShapeDto
            {
                name = shape.name, width = shape.width, height = shape.height, hidden = shape.hidden, @protected = shape.frame.body.Protected,
                text = runs == null && shape.frame.body.Text != "" ? shape.frame.body.Text : null, runs = runs,
                items = shape.items?.Select(From).ToList()
            };
        }
    }
}
