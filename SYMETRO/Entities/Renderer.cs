/*
 * Renders a PDF from an RDL report template and XML data. The template is serialized to a string
 * and loaded into the viewer. Each "data/Rows" node is matched by its Name attribute to a report
 * data set and passed to it as its own XmlDocument. The viewer then rebuilds and renders to a
 * stream that is rewound for reading.
 */
using System;
using System.IO;
using System.Xml;
using fyiReporting.RDL;
using fyiReporting.RdlViewer;
using DataSet = fyiReporting.RDL.DataSet;

namespace Symetro.Entities
{
    public class Renderer
    {
        /// <summary>
        /// One viewer is kept per Renderer, so successive calls reuse it, and each call replaces
        /// its SourceRdl.
        /// </summary>
        private RdlViewer rdlViewer = new RdlViewer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Renderer"/> class.
        /// </summary>
        public Renderer()
        {
        }

        /// <summary>
        /// Renders the templates.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="template">The template.</param>
        /// <returns>The rendered PDF stream.</returns>
        public Stream RenderTemplates(XmlDocument data, XmlDocument template)
        {
            String strTemplate;

            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlTextWriter templateWriter = new XmlTextWriter(stringWriter))
                {
                    template.WriteTo(templateWriter);
                    strTemplate = stringWriter.ToString();
                    rdlViewer.SourceRdl = strTemplate;
                }
            }

            // Only Rows elements directly under a root element named data are selected.
            XmlNodeList dataNodes = data.SelectNodes("data/Rows");

            #region Render Logic

            Report report = rdlViewer.Report;

            foreach (XmlNode dataSetNode in dataNodes)
            {
                using(StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        dataSetNode.WriteTo(xw);

                        XmlDocument xmlDataSetNode = new XmlDocument();
                        // The node is reparsed as a standalone document, so SetData receives a
                        // document whose root is this Rows element.
                        xmlDataSetNode.LoadXml(sw.ToString());

                        DataSet dataSet = null;

                        // Rows nodes without a Name attribute get no data set and are skipped.
                        if (dataSetNode.Attributes["Name"] != null && dataSetNode.Attributes["Name"].Value != null)
                        {
                            dataSet = report.DataSets[dataSetNode.Attributes["Name"].Value];
                        }

                        if (dataSet != null)
                        {
                            dataSet.SetData(xmlDataSetNode);
                        }
                    }             
                }
            }

            // Rebuild runs only after every matched data set has been filled.
            rdlViewer.Rebuild();

            MemoryStreamGen cg = new MemoryStreamGen();
            Stream reportStream = rdlViewer.RendertoStream("pdf");
            // Rewinds the stream so the caller reads the PDF from its first byte.
            reportStream.Position = 0;

            GC.Collect();
            return reportStream;

            #endregion
        }
    }
}
