/*
 * Turns an XML string into one email per child element of the root, sending through the
 * System.Web.Mail base class. Each attribute of a child becomes a tag pair, and a separator pair
 * follows every child. For example, <r><m emailTo="x"/></r> yields [emailTo, NodeSeperator].
 */
using System;
using System.Xml;
using System.Collections;
using System.Web.Mail;

namespace SYMETROEmail
{
    public class GenericSYMETROEmailProcess : AbstractSYMETROEmailProcess
    {
        private const string NodeSeperator = "NodeSeperator";
        private ArrayList tagNames;
        private ArrayList tagValues;


        public virtual void ReadXMLStringAndSendMail(string XMLString)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.LoadXml(XMLString);
            }
            catch (Exception e)
            {
                throw e;
            }
            tagNames = new ArrayList();
            tagValues = new ArrayList();

            foreach (XmlNode oneNode in xmlDocument.DocumentElement.ChildNodes)
            {
                // Non-element children such as text or comments have null Attributes and add
                // nothing.
                if (oneNode.Attributes == null)
                    continue;
                foreach (XmlAttribute at in oneNode.Attributes)
                {
                    tagNames.Add(at.Name);
                    tagValues.Add(at.Value);
                }
                tagNames.Add(GenericSYMETROEmailProcess.NodeSeperator);
                tagValues.Add(GenericSYMETROEmailProcess.NodeSeperator);
            }

            this.AssignValuesToVariablesAndSendMail(tagNames, tagValues, GenericSYMETROEmailProcess.NodeSeperator);
        }
    }
}
