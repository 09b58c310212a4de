// Stands in for PowerPoint's shapes (Shapes, Shape, TextEffectFormat, Table, Cell over COM).
// A shape in the JSON file: {"type": "textBox", "runs": [...]} (the default type),
// {"type": "textEffect", "text", "bold", "italic"}, {"type": "table", "cells": [[cell, ...], ...]}
// where a cell is {"runs": [...]} or {"merge": "left"|"up"} (part of the cell beside it), or
// {"type": "group", "items": [shape, ...]}. Each property returns the same object every time.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace RentaZo.DocConverters.PowerPointInteropWrappers
{
    public class ShapesWrapper
    {
        internal readonly List<ShapeWrapper> shapes;

        internal ShapesWrapper(List<ShapeWrapper> shapes)
        {
            this.shapes = shapes;
        }

        internal static ShapesWrapper Load(JToken json, PresentationWrapper owner)
        {
            return new ShapesWrapper((json ?? new JArray()).Select(s => ShapeWrapper.Load((JObject)s, owner)).ToList());
        }

        internal JArray ToJson()
        {
            return new JArray(shapes.Select(s => s.ToJson()));
        }

        /// <summary>The shapes with, after each table or group, its cells' or items' shapes.</summary>
        internal IEnumerable<ShapeWrapper> All()
        {
            foreach (ShapeWrapper shape in shapes)
            {
                yield return shape;
                if (shape.Table != null)
                {
                    foreach (CellWrapper cell in shape.Table.Cells.SelectMany(row => row).Distinct())
                    {
                        yield return cell.Shape;
                    }
                }
                if (shape.GroupItems != null)
                {
                    foreach (ShapeWrapper item in shape.GroupItems.All())
                    {
                        yield return item;
                    }
                }
            }
        }

        public int Count
        {
            get { return shapes.Count; }
        }

        /// <summary>The shape at a 1-based index.</summary>
        public ShapeWrapper Item(int index)
        {
            // Only an int is taken here, while PowerPoint's Shapes.Item also accepts a shape name,
            // and an index out of range throws ArgumentOutOfRangeException here rather than a COM
            // error.
            return shapes[index - 1];
        }
    }

    public class ShapeWrapper
    {
        internal static ShapeWrapper Load(JObject json, PresentationWrapper owner)
        {
            ShapeWrapper shape = new ShapeWrapper();
            switch ((string)json["type"] ?? "textBox")
            {
                case "textEffect":
                    shape.Type = MsoShapeTypeWrapper.msoTextEffect;
                    shape.TextEffect = new TextEffectFormatWrapper(owner, (string)json["text"] ?? "", (bool?)json["bold"] ?? false, (bool?)json["italic"] ?? false);
                    break;
                case "table":
                    shape.Type = MsoShapeTypeWrapper.msoTable;
                    shape.Table = TableWrapper.Load((JArray)json["cells"], owner);
                    break;
                case "group":
                    shape.Type = MsoShapeTypeWrapper.msoGroup;
                    shape.items = ShapesWrapper.Load(json["items"], owner);
                    // As in PowerPoint, GroupItems lists the shapes of nested groups in their place, not the nested groups.
                    shape.GroupItems = new ShapesWrapper(shape.items.shapes.SelectMany(s => s.GroupItems != null ? s.GroupItems.shapes : new List<ShapeWrapper> { s }).ToList());
                    break;
                default:
                    return TextBox(new TextFrameWrapper(owner, json["runs"]));
            }
            return shape;
        }

        internal static ShapeWrapper TextBox(TextFrameWrapper textFrame)
        {
            return new ShapeWrapper { Type = MsoShapeTypeWrapper.msoTextBox, TextFrame = textFrame };
        }

        internal JObject ToJson()
        {
            switch (Type)
            {
                case MsoShapeTypeWrapper.msoTextEffect:
                    return new JObject(new JProperty("type", "textEffect"), new JProperty("text", TextEffect.Text),
                        new JProperty("bold", TextEffect.FontBold == MsoTriStateWrapper.msoTrue), new JProperty("italic", TextEffect.FontItalic == MsoTriStateWrapper.msoTrue));
                case MsoShapeTypeWrapper.msoTable:
                    return new JObject(new JProperty("type", "table"), new JProperty("cells", Table.ToJson()));
                case MsoShapeTypeWrapper.msoGroup:
                    return new JObject(new JProperty("type", "group"), new JProperty("items", items.ToJson()));
                default:
                    return new JObject(new JProperty("runs", TextFrame.ToJson()));
            }
        }

        public MsoShapeTypeWrapper Type { get; private set; }

        public MsoTriStateWrapper HasTextFrame
        {
            get { return TextFrame != null ? MsoTriStateWrapper.msoTrue : MsoTriStateWrapper.msoFalse; }
        }

        /// <summary>
        /// Null when the shape has no text frame, where PowerPoint raises an error instead.
        /// </summary>
        public TextFrameWrapper TextFrame { get; private set; }

        public TextEffectFormatWrapper TextEffect { get; private set; }

        /// <summary>
        /// Null for a shape that is not a table, where PowerPoint raises an error instead.
        /// </summary>
        public TableWrapper Table { get; private set; }

        /// <summary>
        /// Null for a shape that is not a group, where PowerPoint raises an error instead.
        /// </summary>
        public ShapesWrapper GroupItems { get; private set; }

        /// <summary>A group's direct items, as the file holds them.</summary>
        private ShapesWrapper items;
    }

    public class TextEffectFormatWrapper
    {
        private readonly PresentationWrapper owner;
        private string text;
        private MsoTriStateWrapper bold, italic;

        internal TextEffectFormatWrapper(PresentationWrapper owner, string text, bool bold, bool italic)
        {
            this.owner = owner;
            this.text = text;
            this.bold = bold ? MsoTriStateWrapper.msoTrue : MsoTriStateWrapper.msoFalse;
            this.italic = italic ? MsoTriStateWrapper.msoTrue : MsoTriStateWrapper.msoFalse;
        }

        public string Text
        {
            get { return text; }
            set { text = value; owner.Saved = MsoTriStateWrapper.msoFalse; }
        }

        public MsoTriStateWrapper FontBold
        {
            get { return bold; }
            set { bold = value; owner.Saved = MsoTriStateWrapper.msoFalse; }
        }

        public MsoTriStateWrapper FontItalic
        {
            get { return italic; }
            set { italic = value; owner.Saved = MsoTriStateWrapper.msoFalse; }
        }
    }

    public class TableWrapper
    {
        /// <summary>Rows of cells; a merged cell is the same object at each position it covers.</summary>
        internal readonly List<CellWrapper[]> Cells;

        private TableWrapper(List<CellWrapper[]> cells)
        {
            Cells = cells;
            Rows = cells;
            Columns = Enumerable.Range(0, cells.Count == 0 ? 0 : cells[0].Length).Select(c => cells.Select(row => row[c]).ToArray()).ToList();
        }

        internal static TableWrapper Load(JArray json, PresentationWrapper owner)
        {
            List<CellWrapper[]> cells = new List<CellWrapper[]>();
            foreach (JArray jrow in json)
            {
                int r = cells.Count;
                CellWrapper[] row = new CellWrapper[jrow.Count];
                for (int c = 0; c < row.Length; c++)
                {
                    string merge = (string)jrow[c]["merge"];
                    row[c] = merge == "left" ? row[c - 1] : merge == "up" ? cells[r - 1][c] : new CellWrapper(new TextFrameWrapper(owner, jrow[c]["runs"]));
                }
                cells.Add(row);
            }
            return new TableWrapper(cells);
        }

        internal JArray ToJson()
        {
            return new JArray(Cells.Select((row, r) => new JArray(row.Select((cell, c) =>
                c > 0 && cell == row[c - 1] ? new JObject(new JProperty("merge", "left"))
                : r > 0 && cell == Cells[r - 1][c] ? new JObject(new JProperty("merge", "up"))
                : new JObject(new JProperty("runs", cell.Shape.TextFrame.ToJson()))))));
        }

        /// <summary>
        /// A plain 0-based list of cell arrays, unlike PowerPoint's Rows collection, which is
        /// 1-based and holds Row objects.
        /// </summary>
        public IReadOnlyList<CellWrapper[]> Rows { get; }

        /// <summary>
        /// A plain 0-based list of cell arrays, unlike PowerPoint's Columns collection, which is
        /// 1-based and holds Column objects.
        /// </summary>
        public IReadOnlyList<CellWrapper[]> Columns { get; }

        /// <summary>The cell at a 1-based row and column.</summary>
        public CellWrapper Cell(int row, int column)
        {
            return Cells[row - 1][column - 1];
        }
    }

    public class CellWrapper
    {
        internal CellWrapper(TextFrameWrapper textFrame)
        {
            Shape = ShapeWrapper.TextBox(textFrame);
        }

        public ShapeWrapper Shape { get; }
    }
}
