/*
 * Two report contracts that write XML and return predefined report transforms by index, differing
 * only in the transform type returned.
 */
using System.Xml;
using System.Xml.Xsl;

namespace SYMETRO.XMLServices
{
   public interface IXmlReport
   {
      void GenerateXml(XmlTextWriter writer);
      string[] PredefinedReports();
      XslTransform PredefinedReport(int iIndex);
   }

   public interface IXmlReport3
   {
      void GenerateXml(XmlTextWriter writer);
      string[] PredefinedReports();
      XslCompiledTransform PredefinedReport(int iIndex);
   }
}
