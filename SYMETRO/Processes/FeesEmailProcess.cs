using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SYMETROEmail;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Emails a finished fee report. Attachment paths are held as one string separated by
    /// semicolons, and the base class sends from parallel name and value lists.
    /// </summary>
    public class FeesEmailProcess : AbstractSysNetEmailProcess
    {
        private string PathOfOriginalFileToAttach = string.Empty;
        private string PathOfConvertedFileToAttach = string.Empty; 
        private const string AttachmentSeperator = ";";
        private const string NodeSeperator = "NodeSeperator";
        private bool ConvertOMLToRTF;
        private ArrayList tagNames;
        private ArrayList tagValues;
        public FeesEmailProcess()
        {
        }
        public FeesEmailProcess(string pathOfFile, bool convertOMLToRTF)
        {
            this.PathOfOriginalFileToAttach = pathOfFile;
            this.ConvertOMLToRTF = convertOMLToRTF;
        }

        /// <summary>
        /// Only rewrites file names; no file content is converted here. With the flag off, the
        /// converted path stays empty and the XML is sent unchanged. It always returns true.
        /// </summary>
        public bool ConvertOMLFileToRTF()
        {
            if (this.ConvertOMLToRTF)
            {
                //Get the List of attachment file including path
                string[] AttachmentFilesToSend = PathOfOriginalFileToAttach.Split(AttachmentSeperator.ToCharArray());
                int i = 0;

                foreach (string fileItem in AttachmentFilesToSend)
                {
                    // Only the extension of the file name itself is changed; folder names are kept.
                    // Empty entries stay empty.
                    AttachmentFilesToSend.SetValue(Path.ChangeExtension(fileItem, ".rtf"), i);
                    i++;
                }
                // Rejoined with the same separator, so the whole original string can be swapped
                // for this one in the report XML.
                this.PathOfConvertedFileToAttach = string.Join(AttachmentSeperator, AttachmentFilesToSend);
            }
            return true;
        }

        /// <summary>
        /// Method to read the XML string received from Report and Extract the values needed to create a mail and send it.
        /// </summary>
        /// <param name="XMLString"></param>
        /// <returns></returns>
        public bool ReadFromXMLStringAndSendMail(string XMLString)
        {
            //the following if condition is for QA 52109, where the xml string and pathOfOriginalFileToAttach differs in case
            if (PathOfConvertedFileToAttach.Trim().Length>0)
            {
                // Ordinal, case-sensitive replace. If the paths in the XML differ from the
                // original in case, nothing changes and the original attachments are sent.
                XMLString = XMLString.Replace(PathOfOriginalFileToAttach, PathOfConvertedFileToAttach);
            }

            try
            {
                // Any failure while loading or sending is reported only as false; the exception
                // detail is lost.
                ReadXMLStringAndSendMail(XMLString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method to read the XML string received from Report and Extract the values needed to create a mail and send it.
        /// </summary>
        /// <param name="XMLString"></param>
        /// <returns></returns>
        public ValidationErrors ReadFromXMLStringAndSendMail(string XMLString, ref ValidationErrors errors)
        {
            //the following if condition is for QA 52109, where the xml string and pathOfOriginalFileToAttach differs in case
            if (PathOfConvertedFileToAttach.Trim().Length > 0)
            {
                XMLString = XMLString.Replace(PathOfOriginalFileToAttach, this.PathOfConvertedFileToAttach);
            }

            try
            {
                ReadXMLStringAndSendMail(XMLString);
                // Null means success. On failure the same errors collection is both filled through
                // the ref parameter and returned.
                return null;
            }
            catch (Exception ex)
            {
                // Created on demand, so a caller passing null gets a new collection back through
                // the ref parameter.
                if (errors == null)
                    errors = new ValidationErrors() ;
                string ExceptionMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    ExceptionMessage = ExceptionMessage  + "\n\n" + ex.InnerException.Message;
                }

                errors.Add(new SYMETRO.Entities.ValidationError(ExceptionMessage, null, null));
                
            }
            return errors;
        }

        /// <summary>
        /// Method to get are read the from, to and other needed details from XML string extracted from
        /// the xml string request object which was the source object for report
        /// to send the mail.
        /// </summary>
        /// <param name="XMLString"></param>
        public virtual void ReadXMLStringAndSendMail(string XMLString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the report XML are never fetched.
            xmlDoc.XmlResolver = null;

            //Trasferring the xml string to xmlDocument 
            try
            {
                xmlDoc.LoadXml(XMLString);
            }
            catch (Exception ex)
            {
                // Rethrowing this way resets the stack trace to this line.
                throw ex;
            }
            // Rebuilt on every call, so values from an earlier message never carry over.
            tagNames = new ArrayList();
            tagValues = new ArrayList();

            //Getting the XmlNode List of contents in xmlDocument

            foreach (XmlNode XMLNodes in xmlDoc.DocumentElement.ChildNodes)
            {
                //Getting the values of xml attribute and the name of the xml attribute by using attributes property of Node
                foreach (XmlAttribute attribute in XMLNodes.Attributes)
                {
                    tagNames.Add(attribute.Name);
                    tagValues.Add(attribute.Value);
                }

                //Adding the NodeSeperator string to both TagNames and TagValues so that AssignValuesToVariablesAndSendMail()
                //method can identify each node properly , if not both values of two different nodes will come under
                //same index of different columns.
                tagNames.Add(NodeSeperator);
                // Each child element's attributes are followed by one marker in both lists. This
                // keeps the two lists the same length, so index i always pairs a name with its
                // value. Child nodes with no attributes still get a marker.
                tagValues.Add(NodeSeperator);
            }

            AssignValuesToVariablesAndSendMail(tagNames, tagValues, NodeSeperator);
        }

    }
}
