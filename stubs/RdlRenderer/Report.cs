// STAND-IN: this replaces the RDL report rendering library (namespaces fyiReporting.RDL and
// fyiReporting.RdlViewer) that part 024's Renderer uses, which no package registry here serves.
// It is not that library: it lays out only the text of a report definition (text boxes, and the
// rows of tables and lists filled from the data sets) as plain lines on A4 pages, in a PDF with
// no styling, images, charts or page headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace fyiReporting.RDL
{
    /// <summary>
    /// A report built from an RDL definition: its data sets, and its body laid out as text lines.
    /// </summary>
    public class Report
    {
        private readonly XmlElement definition;
        private readonly DataSets dataSets;

        public Report(XmlDocument rdl)
        {
            definition = rdl.DocumentElement;
            dataSets = new DataSets(Child(definition, "DataSets"));
        }

        public DataSets DataSets
        {
            get { return dataSets; }
        }

        /// <summary>
        /// The body's items in order, one line each: a table gives its header rows once, its
        /// detail rows once for each row of its data set and its footer rows once (a row's cells
        /// joined by spaces); a list gives its items once for each row; a rectangle its items.
        /// </summary>
        public IList<string> RenderLines()
        {
            List<string> lines = new List<string>();
            renderItems(Child(Child(definition, "Body"), "ReportItems"), firstDataSet(), null, lines);
            return lines;
        }

        private void renderItems(XmlElement items, DataSet dataSet, IDictionary<string, string> row, List<string> lines)
        {
            foreach (XmlElement item in Elements(items))
            {
                DataSet itemDataSet = dataSets[Text(item, "DataSetName")] ?? dataSet;
                switch (item.LocalName)
                {
                    case "Textbox":
                        lines.Add(Evaluate(Text(item, "Value"), itemDataSet, row));
                        break;
                    case "Rectangle":
                        renderItems(Child(item, "ReportItems"), itemDataSet, row, lines);
                        break;
                    case "List":
                        foreach (IDictionary<string, string> listRow in rowsOf(itemDataSet))
                        {
                            renderItems(Child(item, "ReportItems"), itemDataSet, listRow, lines);
                        }
                        break;
                    case "Table":
                        renderRows(Child(Child(item, "Header"), "TableRows"), itemDataSet, null, lines);
                        foreach (IDictionary<string, string> tableRow in rowsOf(itemDataSet))
                        {
                            renderRows(Child(Child(item, "Details"), "TableRows"), itemDataSet, tableRow, lines);
                        }
                        renderRows(Child(Child(item, "Footer"), "TableRows"), itemDataSet, null, lines);
                        break;
                }
            }
        }

        private void renderRows(XmlElement tableRows, DataSet dataSet, IDictionary<string, string> row, List<string> lines)
        {
            foreach (XmlElement tableRow in Elements(tableRows))
            {
                List<string> cells = new List<string>();
                foreach (XmlElement cell in Elements(Child(tableRow, "TableCells")))
                {
                    List<string> cellLines = new List<string>();
                    renderItems(Child(cell, "ReportItems"), dataSet, row, cellLines);
                    cells.Add(string.Join(" ", cellLines.ToArray()));
                }
                lines.Add(string.Join(" ", cells.ToArray()));
            }
        }

        private DataSet firstDataSet()
        {
            foreach (DataSet dataSet in dataSets)
            {
                return dataSet;
            }
            return null;
        }

        private static IList<IDictionary<string, string>> rowsOf(DataSet dataSet)
        {
            return dataSet == null ? new List<IDictionary<string, string>>() : dataSet.Rows;
        }

        /// <summary>
        /// A value as RDL writes it: plain text, or after "=" terms joined by &amp; or +, each a
        /// quoted string or a field (Fields!Name.Value, also inside an aggregate such as First).
        /// Outside a row a field takes the data set's first row; any other term stays as written.
        /// </summary>
        internal static string Evaluate(string value, DataSet dataSet, IDictionary<string, string> row)
        {
            if (value == null || !value.StartsWith("="))
            {
                return value ?? string.Empty;
            }
            if (row == null && dataSet != null && dataSet.Rows.Count > 0)
            {
                row = dataSet.Rows[0];
            }
            StringBuilder text = new StringBuilder();
            foreach (string term in terms(value.Substring(1)))
            {
                string part = term.Trim();
                Match field = Regex.Match(part, @"Fields!(\w+)\.Value");
                if (part.StartsWith("\""))
                {
                    text.Append(part.Substring(1, part.Length - 2).Replace("\"\"", "\""));
                }
                else if (field.Success)
                {
                    text.Append(dataSet == null || row == null ? string.Empty : dataSet.FieldValue(row, field.Groups[1].Value));
                }
                else
                {
                    text.Append(part);
                }
            }
            return text.ToString();
        }

        /// <summary>Splits an expression at the &amp; and + that stand outside quotes and brackets.</summary>
        private static IEnumerable<string> terms(string expression)
        {
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int index = 0; index < expression.Length; index++)
            {
                char c = expression[index];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (c == '(' || c == ')'))
                {
                    depth += c == '(' ? 1 : -1;
                }
                else if (!quoted && depth == 0 && (c == '&' || c == '+'))
                {
                    yield return expression.Substring(start, index - start);
                    start = index + 1;
                }
            }
            yield return expression.Substring(start);
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            foreach (XmlElement child in Elements(parent))
            {
                if (child.LocalName == name)
                {
                    return child;
                }
            }
            return null;
        }

        internal static string Text(XmlElement parent, string name)
        {
            XmlElement child = Child(parent, name);
            return child == null ? null : child.InnerText;
        }

        internal static IEnumerable<XmlElement> Elements(XmlElement parent)
        {
            if (parent != null)
            {
                foreach (XmlNode node in parent.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        yield return (XmlElement)node;
                    }
                }
            }
        }
    }

    /// <summary>The report's data sets, by name; a name the report lacks gives null.</summary>
    public class DataSets : IEnumerable<DataSet>
    {
        private readonly List<DataSet> items = new List<DataSet>();

        internal DataSets(XmlElement definitions)
        {
            foreach (XmlElement definition in Report.Elements(definitions))
            {
                items.Add(new DataSet(definition));
            }
        }

        public DataSet this[string name]
        {
            get { return items.Find(delegate(DataSet item) { return item.Name == name; }); }
        }

        public IEnumerator<DataSet> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A data set of the report: its fields, and the rows SetData gave it.</summary>
    public class DataSet
    {
        private readonly string name;
        private readonly Dictionary<string, string> dataFields = new Dictionary<string, string>();
        private readonly List<IDictionary<string, string>> rows = new List<IDictionary<string, string>>();

        internal DataSet(XmlElement definition)
        {
            name = definition.GetAttribute("Name");
            foreach (XmlElement field in Report.Elements(Report.Child(definition, "Fields")))
            {
                dataFields[field.GetAttribute("Name")] = Report.Text(field, "DataField") ?? field.GetAttribute("Name");
            }
        }

        public string Name
        {
            get { return name; }
        }

        internal IList<IDictionary<string, string>> Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Replaces the rows with those of the document: a root (Rows) holding one Row element a
        /// row, whose child elements are named after the fields' data fields (or names).
        /// </summary>
        public void SetData(XmlDocument data)
        {
            rows.Clear();
            foreach (XmlElement row in Report.Elements(data.DocumentElement))
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (XmlElement value in Report.Elements(row))
                {
                    values[value.LocalName] = value.InnerText;
                }
                rows.Add(values);
            }
        }

        internal string FieldValue(IDictionary<string, string> row, string field)
        {
            string dataField;
            string value;
            if (dataFields.TryGetValue(field, out dataField) && row.TryGetValue(dataField, out value))
            {
                return value;
            }
            return row.TryGetValue(field, out value) ? value : string.Empty;
        }
    }

    /// <summary>Keeps rendered output in memory (the viewer renders to a memory stream).</summary>
    public class MemoryStreamGen
    {
        public MemoryStreamGen()
        {
        }
    }

    /// <summary>Writes text lines as a PDF: Helvetica 10 pt, 50 lines to an A4 page.</summary>
    internal static class PdfWriter
    {
        private const int LinesPerPage = 50;

        public static void Write(Stream stream, IList<string> lines)
        {
            int pageCount = Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage);
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int page = 0; page < pageCount; page++)
            {
                kids.Append(4 + 2 * page).Append(" 0 R ");
            }
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int page = 0; page < pageCount; page++)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf 14 TL 50 792 Td\n");
                for (int line = page * LinesPerPage; line < Math.Min(lines.Count, (page + 1) * LinesPerPage); line++)
                {
                    content.Append('(').Append(escape(lines[line])).Append(") Tj T*\n");
                }
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * page) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int index = 0; index < objects.Count; index++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(index + 1).Append(" 0 obj\n").Append(objects[index]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            byte[] bytes = Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Escapes a PDF string; characters outside Latin-1 become '?'.</summary>
        private static string escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c > 255 || c < 32 ? '?' : c);
            }
            return escaped.ToString();
        }
    }
}
