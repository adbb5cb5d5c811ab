using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// An abstract base class for RTF letters.
    /// </summary>
    public abstract class BaseRtfLetter : AbstractProcess
    {
        public string DinnerMoneyLetterType { get; private set; }
        /// <summary>
        /// The second section formats negatives with an en dash. -1234.5 gives "–1,234.50", and
        /// with FORMAT_CURRENCY it gives "–£1,234.50".
        /// </summary>
        protected const string FORMAT_MONEY = "#,##0.00;–#,##0.00";
        protected const string FORMAT_CURRENCY = "£#,##0.00;–£#,##0.00";
        protected const string FORMAT_NUMBER = "#,##0;–#,##0";
        /// <summary>
        /// The quoted percent sign is a literal, so the value is not multiplied by 100. 12.5 gives
        /// "12.5%" and 7 gives "7%".
        /// </summary>
        protected const string FORMAT_PERCENTAGE = @"#,##0.##'%';–#,##0.##'%'";
        protected readonly List<AbstractRichTextTemplate> templates = new List<AbstractRichTextTemplate>();
        protected readonly XmlDocument letterDocument = new XmlDocument();


        #region Constructors

        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <param name="rtfTemplates">A collection of available RTF templates.</param>
        /// <exception cref="ArgumentNullException"><paramref name="rtfTemplates"/> is <strong>null</strong>.</exception>
        [CoverageExclude]
        protected BaseRtfLetter(AbstractRichTextTemplates rtfTemplates,String dinnerMoneyLetterType)
        {
            if (rtfTemplates == null)
            {
                throw new ArgumentNullException("rtfTemplates");
            }

            // Only active templates are kept. Indexes passed to GenerateRtfLetter refer to this
            // filtered list.
            foreach (AbstractRichTextTemplate template in rtfTemplates.Value)
            {
                if (template.Active)
                {
                    this.templates.Add(template);
                }
            }
            this.DinnerMoneyLetterType = dinnerMoneyLetterType;
        }

        #endregion


        #region Public Methods

        public AbstractRichTextTemplate[] PredefinedLetters()
        {
            return templates.ToArray();
        }


        /// <summary>
        /// Generates a XML document containing the data for the report.
        /// </summary>
        public byte[] GenerateXmlLetter()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Bytes are written in the Latin-1 encoding held by the cache.
                using (XmlTextWriter writer = new XmlTextWriter(stream, SYMETRO.Entities.DinnerMoney.Cache.Latin1Encoding))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("letter");

                    // The root records the concrete letter class that produced the data.
                    writer.WriteAttributeString("source", GetType().Name);

                    if (letterDocument.DocumentElement != null)
                    {
                        // The children of the letter document's root go under the new "letter"
                        // root. With no document, the letter element is left empty.
                        writer.WriteRaw(letterDocument.DocumentElement.InnerXml);
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Generates an RTF letter from the report document.
        /// </summary>
        /// <param name="reportIndex">The index of the report to use.</param>
        public RtfLetter GenerateRtfLetter(int reportIndex)
        {
            // The index counts only active templates, in the order returned by PredefinedLetters.
            if (reportIndex < 0 || reportIndex >= templates.Count)
            {
                throw new ArgumentOutOfRangeException("reportIndex");
            }

            XmlElement letterNode = letterDocument.DocumentElement;
            if (letterNode == null)
            {
                // Returns null, not an empty letter, when no letter data has been loaded.
                return null;
            }

            // Create the RTF letter.
            AbstractRichTextTemplate template = templates[reportIndex];
            RtfLetter rtfLetter = new RtfLetter(template.Template);

            // Generate the master tags.
            RtfLetter.Tags masterTags = new RtfLetter.Tags();

            // Each Configuration child is optional. A missing one simply adds none of its tags.
            XmlNode schoolNode = letterNode.SelectSingleNode("Configuration/School");
            if (schoolNode != null)
            {
                generateSchoolNodeTags(masterTags, schoolNode);
            }

            XmlNode reportNode = letterNode.SelectSingleNode("Configuration/Report");
            if (reportNode != null)
            {
                generateReportNodeTags(masterTags, reportNode);
            }

            XmlNode dateRangeNode = letterNode.SelectSingleNode("Configuration/DateRange");
            if (dateRangeNode != null)
            {
                generateDateRangeNodeTags(masterTags, dateRangeNode);
            }

            XmlNode textsNode = letterNode.SelectSingleNode("Configuration/Texts");
            if (textsNode != null)
            {
                generateTextsNodeTags(masterTags, textsNode);
            }

            // Master tags are replaced across the whole template before sections are parsed and
            // filled with per-item values.
            rtfLetter.ReplaceTags(masterTags);

            // Parse the sections.
            rtfLetter.ParseSections(template.SectionNames);

            // Generate the content.
            List<RtfLetter.OutputPart> outputParts = new List<RtfLetter.OutputPart>();
            generateOutputParts(letterNode, outputParts);

            rtfLetter.FillValues(outputParts);
            return rtfLetter;
        }

        /// <summary>
        /// Generates the output parts of the letter from the report document.
        /// </summary>
        /// <param name="rootNode">The root node.</param>
        /// <param name="outputParts">A collection to add output parts to.</param>
        protected abstract void generateOutputParts(XmlElement rootNode, List<RtfLetter.OutputPart> outputParts);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Generates the school node data.
        /// </summary>
        /// <param name="letterTags">A collection of letter tags.</param>
        /// <param name="schoolNode">The school node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="letterTags"/> or <paramref name="schoolNode"/> is <strong>null</strong>.</exception>
        protected virtual void generateSchoolNodeTags(RtfLetter.Tags letterTags, XmlNode schoolNode)
        {
            if (letterTags == null)
            {
                throw new ArgumentNullException("letterTags");
            }
            if (schoolNode == null)
            {
                throw new ArgumentNullException("schoolNode");
            }

            letterTags.Add("LEANumber", schoolNode.Attributes["leaNumber"]);
            letterTags.Add("SchoolNumber", schoolNode.Attributes["schoolNumber"]);
            letterTags.Add("SchoolName", schoolNode.Attributes["schoolName"]);
        }

        /// <summary>
        /// Generates the report node data.
        /// </summary>
        /// <param name="letterTags">A collection of letter tags.</param>
        /// <param name="reportNode">The report node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="letterTags"/> or <paramref name="reportNode"/> is <strong>null</strong>.</exception>
        protected virtual void generateReportNodeTags(RtfLetter.Tags letterTags, XmlNode reportNode)
        {
            if (letterTags == null)
            {
                throw new ArgumentNullException("letterTags");
            }
            if (reportNode == null)
            {
                throw new ArgumentNullException("reportNode");
            }

            // These tags are always added. They stay empty when the attribute is missing or does
            // not parse as a date.
            string printedOnDateLong = string.Empty;
            string printedOnDateShort = string.Empty;
            string printedAtTime = string.Empty;

            XmlAttribute printDateTimeAttribute = reportNode.Attributes["printDateTime"];
            DateTime printedDateTime;
            if (printDateTimeAttribute != null &&
                DateTime.TryParse(printDateTimeAttribute.Value, out printedDateTime))
            {
                // Long date, short date and time use the current culture's formats.
                printedOnDateLong = printedDateTime.ToLongDateString();
                printedOnDateShort = printedDateTime.ToShortDateString();
                printedAtTime = printedDateTime.ToShortTimeString();
            }

            letterTags.Add("PrintedOnDateLong", printedOnDateLong);
            letterTags.Add("PrintedOnDateShort", printedOnDateShort);
            letterTags.Add("PrintedAtTime", printedAtTime);
            letterTags.Add("PrintedByLoginName", reportNode.Attributes["loginName"]);
            letterTags.Add("PrintedByFullName", reportNode.Attributes["fullName"]);
            letterTags.Add("ApplicationVersion", reportNode.Attributes["applicationVersion"]);
        }

        /// <summary>
        /// Generates the date range node data.
        /// </summary>
        /// <param name="letterTags">A collection of letter tags.</param>
        /// <param name="dateRangeNode">The date range node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="letterTags"/> or <paramref name="dateRangeNode"/> is <strong>null</strong>.</exception>
        protected virtual void generateDateRangeNodeTags(RtfLetter.Tags letterTags, XmlNode dateRangeNode)
        {
            if (letterTags == null)
            {
                throw new ArgumentNullException("letterTags");
            }
            if (dateRangeNode == null)
            {
                throw new ArgumentNullException("dateRangeNode");
            }

            letterTags.Add("PeriodStartDate", attributeToShortDate(dateRangeNode.Attributes["startDate"]));
            letterTags.Add("PeriodEndDate", attributeToShortDate(dateRangeNode.Attributes["endDate"]));
        }

        /// <summary>
        /// Generates the texts node data.
        /// </summary>
        /// <param name="letterTags">A collection of letter tags.</param>
        /// <param name="textsNode">The texts node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="letterTags"/> or <paramref name="textsNode"/> is <strong>null</strong>.</exception>
        protected virtual void generateTextsNodeTags(RtfLetter.Tags letterTags, XmlNode textsNode)
        {
            if (letterTags == null)
            {
                throw new ArgumentNullException("letterTags");
            }
            if (textsNode == null)
            {
                throw new ArgumentNullException("textsNode");
            }

            letterTags.Add("TextStudent", textsNode.Attributes["student"]);
            letterTags.Add("TextStudents", textsNode.Attributes["students"]);
            letterTags.Add("TextYearGroup", textsNode.Attributes["yearGroup"]);
            letterTags.Add("TextRegGroup", textsNode.Attributes["regGroup"]);
        }

        /// <summary>
        /// Generates the student node data.
        /// </summary>
        /// <param name="studentTags">A collection of student tags.</param>
        /// <param name="studentNode">The student node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="studentTags"/> or <paramref name="studentNode"/> is <strong>null</strong>.</exception>
        protected static void generateStudentTags(RtfLetter.Tags studentTags, XmlNode studentNode)
        {
            if (studentTags == null)
            {
                throw new ArgumentNullException("studentTags");
            }
            if (studentNode == null)
            {
                throw new ArgumentNullException("studentNode");
            }

            studentTags.Add("PersonID", studentNode.Attributes["personID"]);
            studentTags.Add("Name", studentNode.Attributes["studentName"]);
            studentTags.Add("Forename", studentNode.Attributes["studentForename"]);
            studentTags.Add("Surname", studentNode.Attributes["studentSurname"]);
            studentTags.Add("YearGroup", studentNode.Attributes["yearGroup"]);
            studentTags.Add("RegGroup", studentNode.Attributes["regGroup"]);
            studentTags.Add("Addressee", studentNode.Attributes["addressee"]);

            // The address comes from the child Address node. Without one, the tag is an empty
            // string.
            studentTags.Add("AddressBlock", createAddressBlock(studentNode.SelectSingleNode("Address")));
            studentTags.Add("Salutation", studentNode.Attributes["salutation"]);
        }

        /// <summary>
        /// Creates a formatted address block from an Address node.
        /// </summary>
        /// <param name="xmlNode">An Address node.</param>
        /// <returns>A formatted address block, suitable for inclusion in a letter.</returns>
        protected static string createAddressBlock(XmlNode xmlNode)
        {
            if (xmlNode == null)
            {
                return string.Empty;
            }

            XmlAttributeCollection attributes = xmlNode.Attributes;

            XmlAttribute apartmentAttribute = attributes["apartment"];
            XmlAttribute houseNameAttribute = attributes["houseName"];
            XmlAttribute houseNumberAttribute = attributes["houseNumber"];
            XmlAttribute streetDescriptionAttribute = attributes["streetDescription"];
            XmlAttribute districtAttribute = attributes["district"];
            XmlAttribute townAttribute = attributes["town"];
            XmlAttribute countyAttribute = attributes["county"];
            XmlAttribute postcodeAttribute = attributes["postcode"];
            XmlAttribute countryAttribute = attributes["country"];

            // Add the individual lines.
            List<string> lines = new List<string>(8);
            // Lines run in this order: apartment, house name, number and street, district, town,
            // county, postcode, country. Missing attributes are skipped, and the lines are joined
            // with "\n".
            if (apartmentAttribute != null)
            {
                lines.Add(apartmentAttribute.Value);
            }
            if (houseNameAttribute != null)
            {
                lines.Add(houseNameAttribute.Value);
            }
            // Number and street share one line, so "12" and "High Street" give "12 High Street".
            if (houseNumberAttribute != null && streetDescriptionAttribute != null)
            {
                lines.Add(houseNumberAttribute.Value + " " + streetDescriptionAttribute.Value);
            }
            else if (houseNumberAttribute != null)
            {
                lines.Add(houseNumberAttribute.Value);
            }
            else if (streetDescriptionAttribute != null)
            {
                lines.Add(streetDescriptionAttribute.Value);
            }
            if (districtAttribute != null)
            {
                lines.Add(districtAttribute.Value);
            }
            if (townAttribute != null)
            {
                lines.Add(townAttribute.Value);
            }
            if (countyAttribute != null)
            {
                lines.Add(countyAttribute.Value);
            }
            if (postcodeAttribute != null)
            {
                lines.Add(postcodeAttribute.Value);
            }
            if (countryAttribute != null)
            {
                lines.Add(countryAttribute.Value);
            }

            // Join together the lines.
            return string.Join("\n", lines.ToArray());
        }

        /// <summary>
        /// Converts an XML attribute to a <see cref="Decimal"/>.
        /// </summary>
        /// <param name="attribute">The attribute; or <strong>null</strong>.</param>
        /// <param name="format">The format; or <strong>null</strong> to use the default.</param>
        /// <returns>A string representation of the <see cref="Decimal"/>; or <see cref="string.Empty"/> if parsing fails.</returns>
        protected static string attributeToDecimal(XmlAttribute attribute, string format)
        {
            decimal value;
            if (attribute != null && decimal.TryParse(attribute.Value, out value))
            {
                // Parsing and formatting use the current culture.
                return format != null ? value.ToString(format) : value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts an XML attribute to a <see cref="Decimal"/>.
        /// </summary>
        /// <param name="attribute">The attribute; or <strong>null</strong>.</param>
        /// <param name="format">The format; or <strong>null</strong> to use the default.</param>
        /// <param name="value">The decimal value.</param>
        /// <returns>A string representation of the <see cref="Decimal"/>; or <see cref="string.Empty"/> if parsing fails.</returns>
        protected static string attributeToDecimal(XmlAttribute attribute, string format, out decimal value)
        {
            if (attribute != null && decimal.TryParse(attribute.Value, out value))
            {
                return format != null ? value.ToString(format) : value.ToString();
            }

            // On failure the out value is zero, so callers can add it to a total without checking.
            value = 0m;
            return string.Empty;
        }

        /// <summary>
        /// Converts an XML attribute to a short date.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>A string representation of the date; or <see cref="string.Empty"/> if parsing fails.</returns>
        protected static string attributeToShortDate(XmlAttribute attribute)
        {
            DateTime value;
            // A missing or unparseable attribute gives an empty string, not an exception.
            if (attribute != null && DateTime.TryParse(attribute.Value, out value))
            {
                return value.ToShortDateString();
            }
            return string.Empty;
        }

        #endregion
    }
}
