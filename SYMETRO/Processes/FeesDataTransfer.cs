/*
 * Imports fees data from an XML import file through one stored procedure inside a single
 * DatabaseTransaction. Save checks that the file has Lookups, BaseGroupTypes, Pupils and Schools
 * sections. It sends the lookup, base-group and school sections in one call, then sends pupils in
 * batches of 100 with the reference-generation flags, reporting progress through
 * Cache.StatusMessage. The constructor fills FeesCache before any save can run.
 */
using System.Data;
using System.Xml;
using System.IO;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.customreport)]
    public sealed class FeesDataTransfer : ProcessBase
    {
        public static bool IsFinished;


        public FeesDataTransfer()
        {
            FeesCache.Populate();
        }

        /// <summary>
        /// Each command in Save comes from createDatabaseCommandFromAttribute, and the
        /// DatabaseCommand attribute below names the stored procedure; NoInlining keeps Save from
        /// being inlined into its caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_TransferData")]
        public bool Save(XmlReader reader, bool generatePayerRef, bool generatePupilRef)
        {
            bool retVal = false;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            // Any missing section returns false after a status message, before the transaction is
            // opened, so nothing is sent for a malformed file.
            XmlNode lookupNode = doc.SelectSingleNode("ImportFile/Lookups");
            if (lookupNode == null)
            {
                Cache.StatusMessage("XML File is not in proper format", UserMessageEventEnum.UnknownError);
                return false;
            }
            XmlNode baseNode = doc.SelectSingleNode("ImportFile/BaseGroupTypes");
            if (baseNode == null)
            {
                Cache.StatusMessage("XML File is not in proper format", UserMessageEventEnum.UnknownError);
                return false;
            }
            if (doc.SelectSingleNode("ImportFile/Pupils") == null)
            {
                Cache.StatusMessage("XML File is not in proper format", UserMessageEventEnum.UnknownError);
                return false;
            }
            // A deep clone of Pupils serves as the batch buffer: it is emptied and refilled, while
            // SelectNodes keeps reading pupils from the unchanged document.
            XmlNode pupilsNode = doc.SelectSingleNode("ImportFile/Pupils").Clone();
            XmlNode schoolsNode = doc.SelectSingleNode("ImportFile/Schools");
            if (schoolsNode == null)
            {
                Cache.StatusMessage("XML File is not in proper format", UserMessageEventEnum.UnknownError);
                return false;
            }
            int count = 0;
            int totalCount = 0;

            using (DatabaseTransaction trans = new DatabaseTransaction())
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                // The first call, flagged IsStudentData 0, carries only the lookup, base-group and
                // school sections, each re-wrapped in an ImportFile root; pupils follow in later
                // calls before the commit.
                DatabaseCommandCreator.addCommandParameter(cmd, "@IsStudentData", "0");
                DatabaseCommandCreator.addCommandParameter(cmd, "@lookUpXML", "<ImportFile>" + lookupNode.OuterXml + "</ImportFile>");
                DatabaseCommandCreator.addCommandParameter(cmd, "@baseGroupXML", "<ImportFile>" + baseNode.OuterXml + "</ImportFile>");
                DatabaseCommandCreator.addCommandParameter(cmd, "@SchoolsXML", "<ImportFile>" + schoolsNode.OuterXml + "</ImportFile>");

                Cache.StatusMessage("Importing Lookups and Base Data........", UserMessageEventEnum.Progress);
                Cache.CurrentDatabase.ExecuteNoResult(cmd);

                // Insert pupils in chunks of 100
                pupilsNode.InnerText = "";
                // Example: 250 pupils give two calls inside the loop, at totals 100 and 200, then
                // one call for the remaining 50 after it, with progress showing 250.
                foreach (XmlNode pupil in doc.SelectNodes("ImportFile/Pupils/Pupil"))
                {
                    count++;
                    pupilsNode.AppendChild(pupil.CloneNode(true));
                    if (count >= 100)
                    {
                        totalCount += count;
                        count = 0;
                        // A fresh command is built for each batch, so no parameters carry over
                        // from the previous call; the booleans are sent as 1 or 0.
                        cmd = createDatabaseCommandFromAttribute();
                        cmd.CommandType = CommandType.StoredProcedure;
                        DatabaseCommandCreator.addCommandParameter(cmd, "@mainXML", "<ImportFile><Pupils>" + pupilsNode.InnerXml + "</Pupils></ImportFile>");
                        DatabaseCommandCreator.addCommandParameter(cmd, "@generatePayerRef", generatePayerRef ? 1 : 0);
                        DatabaseCommandCreator.addCommandParameter(cmd, "@generatePupilRef", generatePupilRef ? 1 : 0);
                        DatabaseCommandCreator.addCommandParameter(cmd, "@IsStudentData", "1");
                        Cache.StatusMessage("Importing " + Cache.UserInterfaceLabel("Pupil") + "s and Contacts Data........" + totalCount.ToString(), UserMessageEventEnum.Progress);
                        Cache.CurrentDatabase.ExecuteNoResult(cmd);
                        // Clearing the buffer after each call keeps every batch to at most 100
                        // pupils.
                        pupilsNode.InnerText = "";
                    }
                }

                // Sends the last partial batch; it is skipped when the pupil count is a multiple
                // of 100, including zero.
                if (count > 0)
                {
                    totalCount += count;
                    cmd = createDatabaseCommandFromAttribute();
                    cmd.CommandType = CommandType.StoredProcedure;
                    DatabaseCommandCreator.addCommandParameter(cmd, "@mainXML", "<ImportFile><Pupils>" + pupilsNode.InnerXml + "</Pupils></ImportFile>");
                    DatabaseCommandCreator.addCommandParameter(cmd, "@generatePayerRef", generatePayerRef ? 1 : 0);
                    DatabaseCommandCreator.addCommandParameter(cmd, "@generatePupilRef", generatePupilRef ? 1 : 0);
                    DatabaseCommandCreator.addCommandParameter(cmd, "@IsStudentData", "1");
                    Cache.StatusMessage("Importing " + Cache.UserInterfaceLabel("Pupil") + "s and Contacts Data........" + totalCount.ToString(), UserMessageEventEnum.Progress);
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                }
                // Commit is reached only if every call above returns normally; an exception leaves
                // Save without committing and without returning true.
                trans.Commit();
                retVal = true;
            }
            return retVal;
        }
    }
}
