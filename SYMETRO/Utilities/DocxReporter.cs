/*
 * Builds a .docx report in memory and writes it to disk only when SaveDocument is called. Each Add
 * call appends a WordprocessingML fragment to one body buffer, so content appears in call order.
 * AddFooter instead replaces a single stored footer. SaveDocument zips the content types, the
 * package relationship, the footer part and its relationship when a footer was set, and the
 * document part, which is the body followed by the page setup. The private helpers build the
 * paragraph, run, cell and field markup that the public methods share.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace SYMETRO.Utilities
{
    /// <summary>
    /// Writes a simple .docx report: paragraphs of text, tables and a footer, saved as a
    /// WordprocessingML package in the file named when it is made.
    /// </summary>
    public sealed class DocxReporter : IDisposable
    {
        /// <summary>Footer text that stands for "Page n of m".</summary>
        public const string PageOfPages = "#PageOfPages";

        /// <summary>
        /// Declared with the w prefix on the document and footer roots. The relationship namespace
        /// is bound to r so that footerReference can carry r:id.
        /// </summary>
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private const string RelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        private readonly string filename;
        private readonly StringBuilder body = new StringBuilder();
        /// <summary>
        /// Null until AddFooter is called. While null, SaveDocument writes no footer part,
        /// override, relationship or reference.
        /// </summary>
        private string footer;

        public DocxReporter(string filename)
        {
            this.filename = filename;
        }

        /// <summary>A footer of three parts: left, centre and right.</summary>
        public void AddFooter(string left, string centre, string right)
        {
            StringBuilder xml = new StringBuilder();
            // The tab stops are in twips: 4680 is 3.25 inches and 9360 is 6.5 inches. The centre
            // and right parts each follow a tab run and sit at these stops.
            xml.Append("<w:p><w:pPr><w:tabs><w:tab w:val=\"center\" w:pos=\"4680\"/><w:tab w:val=\"right\" w:pos=\"9360\"/></w:tabs></w:pPr>");
            xml.Append(footerText(left));
            xml.Append("<w:r><w:tab/></w:r>");
            xml.Append(footerText(centre));
            xml.Append("<w:r><w:tab/></w:r>");
            xml.Append(footerText(right));
            xml.Append("</w:p>");
            // A later call replaces the footer; a document has at most one.
            footer = xml.ToString();
        }

        /// <summary>An empty paragraph.</summary>
        public void AddParagraph()
        {
            // A blank line, used as a spacer between blocks.
            body.Append("<w:p/>");
        }

        /// <param name="size">The font size in half-points.</param>
        public void AddParagraph(string text, int size, bool bold)
        {
            // w:sz is in half-points, so a size of 24 gives 12-point text.
            body.Append(paragraph(text, size, bold, false));
        }

        /// <summary>A paragraph kept on the same page as the one after it, e.g. a table's heading.</summary>
        public void AddParagraphKeepNext(string text, int size, bool bold)
        {
            body.Append(paragraph(text, size, bold, true));
        }

        /// <summary>A table of the rows, with a bold heading row of the column names when asked for.</summary>
        public void AddTable(DataTable table, bool columnHeadings)
        {
            // A width of 0 with type auto lets the columns size to their content. A border size of
            // 4 is in eighths of a point, giving half-point lines.
            body.Append("<w:tbl><w:tblPr><w:tblStyle w:val=\"TableGrid\"/><w:tblW w:w=\"0\" w:type=\"auto\"/><w:tblBorders>");
            foreach (string side in new string[] { "top", "left", "bottom", "right", "insideH", "insideV" })
            {
                body.Append("<w:" + side + " w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>");
            }
            body.Append("</w:tblBorders></w:tblPr>");
            if (columnHeadings)
            {
                // tblHeader makes the heading row repeat at the top of each page that the table
                // runs onto.
                body.Append("<w:tr><w:trPr><w:tblHeader/></w:trPr>");
                foreach (DataColumn column in table.Columns)
                {
                    body.Append(cell(column.ColumnName, true));
                }
                body.Append("</w:tr>");
            }
            foreach (DataRow row in table.Rows)
            {
                body.Append("<w:tr>");
                // ItemArray follows the order of Columns, so each value lands under its heading.
                // Convert.ToString turns DBNull into an empty string, giving an empty cell.
                foreach (object value in row.ItemArray)
                {
                    body.Append(cell(Convert.ToString(value), false));
                }
                body.Append("</w:tr>");
            }
            body.Append("</w:tbl>");
        }

        /// <summary>Writes the document to the file, replacing any file of that name.</summary>
        public void SaveDocument()
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            using (ZipArchive package = new ZipArchive(File.Create(filename), ZipArchiveMode.Create))
            {
                // The footer override is added under the same null test that writes the footer
                // part below, so the declared part and the written part stay in step.
                addPart(package, "[Content_Types].xml",
                    "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/>" +
                    (footer == null ? "" : "<Override PartName=\"/word/footer1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml\"/>") +
                    "</Types>");
                addPart(package, "_rels/.rels",
                    "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/>" +
                    "</Relationships>");
                // Section properties go after the body content, as the last child of w:body.
                string section = "<w:sectPr>";
                if (footer != null)
                {
                    // The footer's relationship Id rId1 must match the r:id in the footerReference
                    // added just below.
                    addPart(package, "word/_rels/document.xml.rels",
                        "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer\" Target=\"footer1.xml\"/>" +
                        "</Relationships>");
                    addPart(package, "word/footer1.xml", "<w:ftr xmlns:w=\"" + WordNamespace + "\">" + footer + "</w:ftr>");
                    section += "<w:footerReference w:type=\"default\" r:id=\"rId1\"/>";
                }
                // 11906 by 16838 twips is A4 portrait (210 by 297 mm). Margins of 1440 twips are
                // one inch on each side.
                section += "<w:pgSz w:w=\"11906\" w:h=\"16838\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\" w:header=\"708\" w:footer=\"708\" w:gutter=\"0\"/></w:sectPr>";
                addPart(package, "word/document.xml",
                    "<w:document xmlns:w=\"" + WordNamespace + "\" xmlns:r=\"" + RelationshipNamespace + "\"><w:body>" +
                    body.ToString() + section + "</w:body></w:document>");
            }
        }

        /// <summary>
        /// Nothing to release: the file is opened and closed within SaveDocument. Disposing without
        /// saving writes nothing.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// A create-mode ZipArchive allows one open entry at a time. Disposing the writer closes
        /// this entry before the next one is created. UTF8Encoding(false) writes no byte-order
        /// mark, matching the declared UTF-8.
        /// </summary>
        private static void addPart(ZipArchive package, string name, string xml)
        {
            ZipArchiveEntry entry = package.CreateEntry(name);
            using (StreamWriter writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
                writer.Write(xml);
            }
        }

        private static string paragraph(string text, int size, bool bold, bool keepNext)
        {
            // keepNext belongs in the paragraph properties, which must come before the run.
            return "<w:p>" + (keepNext ? "<w:pPr><w:keepNext/></w:pPr>" : "") + run(text, size, bold) + "</w:p>";
        }

        private static string run(string text, int size, bool bold)
        {
            // SecurityElement.Escape turns markup characters into entities, so "A & B" becomes "A
            // &amp; B". Null text becomes empty. xml:space="preserve" keeps leading and trailing
            // spaces.
            return "<w:r><w:rPr>" + (bold ? "<w:b/>" : "") + "<w:sz w:val=\"" + size + "\"/></w:rPr><w:t xml:space=\"preserve\">" + SecurityElement.Escape(text ?? string.Empty) + "</w:t></w:r>";
        }

        private static string cell(string text, bool bold)
        {
            // A table cell must hold a paragraph, so even empty text gives one. Cells carry no
            // size and take the default font size.
            return "<w:tc><w:p>" + (bold ? "<w:r><w:rPr><w:b/></w:rPr>" : "<w:r>") + "<w:t xml:space=\"preserve\">" + SecurityElement.Escape(text ?? string.Empty) + "</w:t></w:r></w:p></w:tc>";
        }

        private static string footerText(string text)
        {
            // Only text exactly equal to PageOfPages becomes "Page n of m" built from PAGE and
            // NUMPAGES fields. Any other text, even text containing the marker, is printed as it
            // is.
            if (text == PageOfPages)
            {
                return "<w:r><w:t xml:space=\"preserve\">Page </w:t></w:r>" + field("PAGE") +
                    "<w:r><w:t xml:space=\"preserve\"> of </w:t></w:r>" + field("NUMPAGES");
            }
            return "<w:r><w:t xml:space=\"preserve\">" + SecurityElement.Escape(text ?? string.Empty) + "</w:t></w:r>";
        }

        private static string field(string instruction)
        {
            // A complex field runs begin, instruction, separate, a stored result, then end. The
            // stored "1" is what shows wherever the field is not recalculated.
            return "<w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText xml:space=\"preserve\"> " + instruction +
                " </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>1</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r>";
        }
    }
}
