/*
 * Checks that Renderer.RenderTemplates fills each DataSet of a report template from the data's
 * Rows element with the same Name and returns a PDF stream rewound to its start. The title textbox
 * reads the first School row, and the table prints its header row and then one line per Pupils
 * row.
 */
using System.IO;
using System.Text;
using System.Xml;
using Symetro.Entities;
using Xunit;

namespace SYMETRO.Tests
{
    public class RendererTests
    {
        /// <summary>
        /// The attributes use single quotes, so inside this verbatim string only the Value
        /// expressions need doubled quotes, and &amp;amp; is the XML escape for the &amp; that
        /// joins the title text.
        /// </summary>
        const string Template = @"<Report>
  <DataSets>
    <DataSet Name='Pupils'><Fields><Field Name='Forename'><DataField>forename</DataField></Field><Field Name='Surname'><DataField>surname</DataField></Field></Fields></DataSet>
    <DataSet Name='School'><Fields><Field Name='Name'><DataField>name</DataField></Field></Fields></DataSet>
  </DataSets>
  <Body><ReportItems>
    <Textbox Name='Title'><DataSetName>School</DataSetName><Value>=""Pupils of "" &amp; First(Fields!Name.Value, ""School"")</Value></Textbox>
    <Table Name='List'><DataSetName>Pupils</DataSetName>
      <Header><TableRows><TableRow><TableCells>
        <TableCell><ReportItems><Textbox Name='H1'><Value>Forename</Value></Textbox></ReportItems></TableCell>
        <TableCell><ReportItems><Textbox Name='H2'><Value>Surname</Value></Textbox></ReportItems></TableCell>
      </TableCells></TableRow></TableRows></Header>
      <Details><TableRows><TableRow><TableCells>
        <TableCell><ReportItems><Textbox Name='F'><Value>=Fields!Forename.Value</Value></Textbox></ReportItems></TableCell>
        <TableCell><ReportItems><Textbox Name='S'><Value>=Fields!Surname.Value</Value></Textbox></ReportItems></TableCell>
      </TableCells></TableRow></TableRows></Details>
    </Table>
  </ReportItems></Body>
</Report>";

        [Fact]
        public void RendersATemplateWithItsNamedDataSetsToAPdf()
        {
            var template = new XmlDocument();
            template.LoadXml(Template);
            var data = new XmlDocument();
            // The Staff Rows and the Rows element with no Name match no DataSet, so their
            // forenames Cy and Di must not reach the PDF.
            data.LoadXml("<data><Rows Name='School'><Row><name>Hill School</name></Row></Rows>"
                + "<Rows Name='Pupils'><Row><forename>Ann</forename><surname>Ash</surname></Row><Row><forename>Bob</forename><surname>Birch</surname></Row></Rows>"
                + "<Rows Name='Staff'><Row><forename>Cy</forename></Row></Rows><Rows><Row><forename>Di</forename></Row></Rows></data>");

            Stream pdf = new Renderer().RenderTemplates(data, template);

            Assert.Equal(0, pdf.Position);
            // The bytes are decoded with a single-byte code page, so the PDF operators can be
            // matched as plain strings.
            string text = Encoding.GetEncoding(28591).GetString(((MemoryStream)pdf).ToArray());
            Assert.StartsWith("%PDF-", text);
            // Each printed line is one Tj show followed by T* to move to the next line. The cells
            // of a row are joined by a space, the rows keep their data order, and ET closes the
            // text object after the last pupil.
            Assert.Contains("(Pupils of Hill School) Tj T*\n(Forename Surname) Tj T*\n(Ann Ash) Tj T*\n(Bob Birch) Tj T*\nET", text);
            Assert.DoesNotContain("Cy", text);
            Assert.DoesNotContain("Di", text);
        }
    }
}
