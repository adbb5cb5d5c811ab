using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Builds the XML that the save procedures take: &lt;data&gt; holding one &lt;row&gt; per
    /// AppendData call, with each value as an XML attribute named by the column in the same
    /// place. A null value leaves its attribute out, which the procedure reads as NULL.
    /// </summary>
    public class DatabaseXMLParameter
    {
        private readonly ArrayList rows = new ArrayList();

        /// <summary>Adds a row holding the values as they are now (callers may reuse the array).</summary>
        public void AppendData(params object[] values)
        {
            string[] row = new string[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                row[index] = ToXmlValue(values[index]);
            }
            rows.Add(row);
        }

        /// <summary>The XML for a parameter that holds single-byte text: other characters go as character references.</summary>
        public string XMLContent(params string[] columnNames)
        {
            return XMLContent(false, columnNames);
        }

        /// <summary>The XML for a Unicode parameter when unicode is true: every character goes as itself.</summary>
        public string XMLContent(bool unicode, params string[] columnNames)
        {
            StringBuilder xml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Encoding = unicode ? Encoding.Unicode : Encoding.ASCII;
            using (XmlWriter writer = XmlWriter.Create(new EncodedStringWriter(xml, settings.Encoding), settings))
            {
                writer.WriteStartElement("data");
                foreach (string[] values in rows)
                {
                    writer.WriteStartElement("row");
                    for (int index = 0; index < values.Length && index < columnNames.Length; index++)
                    {
                        string text = values[index];
                        if (text != null)
                        {
                            writer.WriteAttributeString(columnNames[index], text);
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return xml.ToString();
        }

        /// <summary>A string writer that tells the XML writer which characters it may write as themselves.</summary>
        private sealed class EncodedStringWriter : System.IO.StringWriter
        {
            private readonly Encoding encoding;

            public EncodedStringWriter(StringBuilder text, Encoding encoding) : base(text, CultureInfo.InvariantCulture)
            {
                this.encoding = encoding;
            }

            public override Encoding Encoding
            {
                get { return encoding; }
            }
        }

        /// <summary>
        /// A value as the procedures read it: attributes and booleans as they go to the database,
        /// enumerations as their numbers, dates in ISO form, entities by their ID.
        /// </summary>
        public static string ToXmlValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (value is AbstractAttribute)
            {
                return ((AbstractAttribute)value).ToDatabaseXMLParameter(null);
            }
            if (value is bool)
            {
                return SqlBinding.BoolToTF((bool)value);
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is IIDCodeDescriptionEntity)
            {
                return ((IIDCodeDescriptionEntity)value).ID.ToString(CultureInfo.InvariantCulture);
            }
            if (value is IIDEntity)
            {
                return ((IIDEntity)value).ID.ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
