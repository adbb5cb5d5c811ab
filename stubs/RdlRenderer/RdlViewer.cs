// STAND-IN: the report viewer of the RDL library part 024 uses (see Report.cs). It shows
// nothing: it builds the report from its definition and renders it to a PDF stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using fyiReporting.RDL;

namespace fyiReporting.RdlViewer
{
    public class RdlViewer
    {
        private string sourceRdl;
        private Report report;
        private IList<string> lines;

        /// <summary>The RDL definition; setting it builds a new report with no data.</summary>
        public string SourceRdl
        {
            get { return sourceRdl; }
            set
            {
                XmlDocument definition = new XmlDocument();
                definition.LoadXml(value);
                sourceRdl = value;
                report = new Report(definition);
                lines = null;
            }
        }

        public Report Report
        {
            get { return report; }
        }

        /// <summary>Lays the report out again, with the data its data sets now hold.</summary>
        public void Rebuild()
        {
            lines = report.RenderLines();
        }

        /// <summary>The report as a PDF ("pdf", the only type rendered), left at its end.</summary>
        public Stream RendertoStream(string type)
        {
            if (!string.Equals(type, "pdf", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("The report renders only to pdf, not " + type + ".");
            }
            MemoryStream stream = new MemoryStream();
            PdfWriter.Write(stream, lines ?? report.RenderLines());
            return stream;
        }
    }
}
