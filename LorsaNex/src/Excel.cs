using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace LorsaNex.Common
{
    /// <summary>
    /// A small reader of the cells of an xlsx workbook, as the template import uses it.
    /// </summary>
    public static class Excel
    {
        private static readonly XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        public static class Workbook
        {
            /// <summary>
            /// The worksheets of the workbook in the package, in the order of their parts.
            /// </summary>
            public static IEnumerable<worksheet> Worksheets(ZipArchive archive)
            {
                ZipArchiveEntry strings = archive.GetEntry("xl/sharedStrings.xml");
                List<string> sharedStrings = strings == null ? new List<string>()
                    : load(strings).Elements(main + "si").Select(si => string.Concat(si.Descendants(main + "t").Select(t => t.Value))).ToList();
                foreach (ZipArchiveEntry sheet in archive.Entries.Where(e => e.FullName.StartsWith("xl/worksheets/") && e.FullName.EndsWith(".xml"))
                    .OrderBy(e => int.TryParse(Regex.Match(e.Name, @"\d+").Value, out int n) ? n : 0))
                {
                    yield return new worksheet(load(sheet), sharedStrings);
                }
            }

            private static XElement load(ZipArchiveEntry entry)
            {
                using (Stream stream = entry.Open()) return XElement.Load(stream);
            }
        }

        public class worksheet
        {
            private readonly XElement _sheet;
            private readonly List<string> _sharedStrings;

            internal worksheet(XElement sheet, List<string> sharedStrings)
            {
                _sheet = sheet;
                _sharedStrings = sharedStrings;
            }

            public IEnumerable<Row> Rows
            {
                get { return _sheet.Descendants(main + "row").Select(r => new Row(r, _sharedStrings)); }
            }
        }

        public class Row
        {
            private readonly XElement _row;
            private readonly List<string> _sharedStrings;

            internal Row(XElement row, List<string> sharedStrings)
            {
                _row = row;
                _sharedStrings = sharedStrings;
            }

            /// <summary>
            /// The row's cells by column; a column without a cell gives null.
            /// </summary>
            public IEnumerable<Cell> Cells
            {
                get
                {
                    int column = 0;
                    foreach (XElement c in _row.Elements(main + "c"))
                    {
                        Cell cell = new Cell(c, _sharedStrings, column + 1);
                        for (; column + 1 < cell.ColumnIndex; column++) yield return null;
                        column = cell.ColumnIndex;
                        yield return cell;
                    }
                }
            }
        }

        public class Cell
        {
            /// <summary>
            /// The column number, 1 for A; a cell without a reference follows the one before it.
            /// </summary>
            public int ColumnIndex { get; }
            /// <summary>
            /// The stored value: the number of a number cell, the text of a text cell.
            /// </summary>
            public string Value { get; }
            /// <summary>
            /// The text the cell shows, shared strings resolved.
            /// </summary>
            public string Text { get; }
            public bool IsAmount { get; }

            internal Cell(XElement c, List<string> sharedStrings, int nextColumn)
            {
                string reference = (string)c.Attribute("r");
                string letters = reference == null ? "" : Regex.Match(reference, "^[A-Za-z]+").Value.ToUpper();
                ColumnIndex = letters.Length == 0 ? nextColumn : letters.Aggregate(0, (n, l) => n * 26 + l - 'A' + 1);
                string type = (string)c.Attribute("t") ?? "n";
                string value = (string)c.Element(main + "v") ?? "";
                int index;
                if (type == "s" && int.TryParse(value, out index) && index < sharedStrings.Count) Text = sharedStrings[index];
                else if (type == "inlineStr") Text = string.Concat(c.Descendants(main + "t").Select(t => t.Value));
                else Text = value;
                IsAmount = type == "n" && value.Length > 0;
                Value = IsAmount ? value : Text;
            }
        }
    }
}
