/*
 * Checks the XML services: saving address tidy rules as change XML, rendering a process as an XML
 * report and, through an XSLT stylesheet, as HTML, writing an entity and the entities it refers to
 * as elements, and validating a document against rules read from XML or added in code. Rules
 * builds the two-rule set used by both the save test and RulesReport, so the report tests read the
 * same data.
 */
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using SYMETRO.Entities;
using SYMETRO.Utilities;
using SYMETRO.Utilities.XmlValidator;
using SYMETRO.XMLServices;
using Xunit;

namespace SYMETRO.Tests
{
    public class XmlServiceTests
    {
        /// <summary>
        /// Builds two rules from rows shaped like database results: RD is active with 12
        /// applications, ST is inactive but reported. Columns added without a type hold strings.
        /// </summary>
        static TidyAddressRules Rules()
        {
            DataTable rows = new DataTable();
            foreach (string column in new[] { "code", "description", "active", "report" })
            {
                rows.Columns.Add(column);
            }
            rows.Columns.Add("add_tidy_rule_id", typeof(int));
            rows.Columns.Add("applied", typeof(int));
            rows.Rows.Add("RD", "Road to Rd", "T", "F", 1, 12);
            rows.Rows.Add("ST", "Street to St", "F", "T", 2, 0);
            return new TidyAddressRules(rows.Rows);
        }

        /// <summary>
        /// Lets the reporter render the rule set. It offers no predefined reports, so the HTML test
        /// passes its own stylesheet.
        /// </summary>
        class RulesReport : IXmlReport
        {
            public void GenerateXml(XmlTextWriter writer) { Rules().GenerateXml(writer); }
            public string[] PredefinedReports() { return new string[0]; }
            public XslTransform PredefinedReport(int index) { return null; }
        }

        [Fact]
        public void SavesOnlyTheAddressTidyRulesThatChanged()
        {
            TidyAddressRules rules = Rules();
            // With nothing changed, the save XML is an empty data element.
            Assert.Equal("<data />", rules.GetAddressTidySetupSaveXMLContent());

            // Only the second rule is changed, so only its id, flags and status appear in the XML,
            // and UndoChanges then clears the change.
            rules[1].Active = true;
            rules[1].Status = TidyAddressRule.TidyAddressRuleStatus.Updated;
            Assert.Equal("<data><row add_tidy_rule_id=\"2\" active=\"T\" report=\"T\" status=\"0\" /></data>", rules.GetAddressTidySetupSaveXMLContent());
            rules.UndoChanges();
            Assert.False(rules.Changed());
        }

        [Fact]
        public void ReportsAProcessAsXmlAndThroughAStylesheetAsHtml()
        {
            var reporter = new XmlReporter();
            var xml = new XmlDocument();
            // The XML report comes back as UTF-16 bytes, and the leading byte-order mark is
            // trimmed before parsing.
            xml.LoadXml(Encoding.Unicode.GetString(reporter.GenerateXmlReport(new RulesReport())).TrimStart('\uFEFF'));
            Assert.Equal("RulesReport", xml.DocumentElement.GetAttribute("source"));
            // The root names the report class in its source attribute, and each property is
            // written under its own name, so RD's count of 12 is found under AppliedAttribute.
            Assert.Equal("12", xml.SelectSingleNode("/report/TidyAddressRules/TidyAddressRule[@CodeAttribute='RD']/@AppliedAttribute").Value);

            var stylesheet = new XslTransform();
            stylesheet.Load(new XmlTextReader(new System.IO.StringReader(
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='html'/>" +
                "<xsl:template match='/'><ul><xsl:for-each select='//TidyAddressRule'><li><xsl:value-of select='@DescriptionAttribute'/></li></xsl:for-each></ul></xsl:template></xsl:stylesheet>")));
            string html = Encoding.UTF8.GetString(reporter.GenerateHtmlReport(new RulesReport(), stylesheet));
            // The HTML is decoded as UTF-8, with whitespace between tags and any mark or line
            // breaks at the ends removed, which leaves the descriptions in row order.
            Assert.Equal("<ul><li>Road to Rd</li><li>Street to St</li></ul>", System.Text.RegularExpressions.Regex.Replace(html, @">\s+<", "><").Trim('\uFEFF', ' ', '\r', '\n'));
        }

        [Fact]
        public void WritesAnEntityAndTheEntitiesItRefersToAsElements()
        {
            var area = new LookupArea();
            area.Code = "STUD";
            var summary = new TrueLookupTypeSummary();
            summary.CodeAttribute.Value = "ETHNIC";
            summary.LookupArea = area;
            var text = new System.IO.StringWriter();
            var writer = new XmlTextWriter(text);

            // The LookupArea is written as a nested element holding its own code, and the lookup
            // mode, never set, produces no element.
            XmlSupport.ElementEntityWriter(writer, "Type", summary, true);

            writer.Flush();
            var xml = new XmlDocument();
            xml.LoadXml(text.ToString());
            Assert.Equal("ETHNIC", xml.SelectSingleNode("/Type/CodeAttribute").InnerText);
            Assert.Equal("STUD", xml.SelectSingleNode("/Type/LookupAreaAttribute/CodeAttribute").InnerText);
            Assert.Null(xml.SelectSingleNode("/Type/LookupModeAttribute"));
        }

        /// <summary>
        /// The first pupil has a surname and the second has none, which the Surname rule reports.
        /// </summary>
        const string Pupils = "<Pupils><Pupil><UPN>Y801200300001</UPN><Surname>Ames</Surname></Pupil>" +
                              "<Pupil><UPN>A801200300001</UPN></Pupil></Pupils>";

        [Fact]
        public void ValidatesADocumentAgainstRulesLoadedFromXmlAndAddedInCode()
        {
            var rules = new XmlDocument();
            // Each child element names a rule class. NameSpace gives the namespace to find it in,
            // and ParentXpath the nodes it checks.
            rules.LoadXml("<Validator>" +
                "<ValidateUPN NameSpace='SYMETRO.Utilities.XmlValidator' ParentXpath='/Pupils/Pupil' RelativeXPath='UPN' Severity='Error' Message='Bad UPN'/>" +
                "</Validator>");
            var document = new XmlDocument();
            document.LoadXml(Pupils);
            var validator = new Validator(rules);
            validator.AddRule("/Pupils/Pupil", "Surname", Validator.enumSeverity.Error, "Surname missing");

            ErrorCollection errors = validator.Validate(document);

            Assert.Equal(2, errors.Count);
            // Both errors belong to the second pupil, so the first pupil passes both the UPN and
            // Surname checks.
            Assert.All(errors.Cast<Error>(), error => Assert.Equal("A801200300001", error.ParentNode.SelectSingleNode("UPN").InnerText));
            Assert.Contains(errors.Cast<Error>(), error => error.Message == "Surname missing");
            Assert.Contains(errors.Cast<Error>(), error => error.Message.StartsWith("The check character on the UPN"));
            Assert.Equal(21, ValidateUPN.CalculateUPNCheckChar("Y801200300001"));
        }

        [Fact]
        public void RefusesRuleFilesThatNameNoRuleOrNoParent()
        {
            var notARule = new XmlDocument();
            // XmlSupport exists in the named namespace but is not a rule, so the constructor
            // throws StreamedNonRule. MandatoryTagRule without a ParentXpath throws
            // MissingParentXPath.
            notARule.LoadXml("<Validator><XmlSupport NameSpace='SYMETRO.XMLServices' ParentXpath='/Pupils'/></Validator>");
            var noParent = new XmlDocument();
            noParent.LoadXml("<Validator><MandatoryTagRule NameSpace='SYMETRO.Utilities.XmlValidator'/></Validator>");

            Assert.Throws<StreamedNonRule>(() => new Validator(notARule));
            Assert.Throws<MissingParentXPath>(() => new Validator(noParent));
        }
    }
}
