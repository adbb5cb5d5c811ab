using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Helpers the fees bill, statement and receipt processes share: making text safe to place in
    /// Word XML templates, and recording e-mail failures in the fees audit log.
    /// </summary>
    public sealed class FeesUtilities : ProcessBase
    {
        /// <summary>
        /// The text with the XML special characters written as entities, so it can replace a tag
        /// inside a Word XML template.
        /// </summary>
        public static string ConvertXmlCharacters(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        /// <summary>
        /// As ConvertXmlCharacters, and each line of a multi-line value (an address, a bill note)
        /// starts on a line of its own in the Word XML text run.
        /// </summary>
        public static string ConvertXmlCharactersForAddress(string text)
        {
            string escaped = ConvertXmlCharacters(text);
            if (escaped == null)
            {
                return escaped;
            }
            return escaped.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "</w:t><w:br/><w:t>");
        }

        /// <summary>
        /// Saves the errors to the fees audit log under the screen named; a failure is rolled back
        /// and goes unreported.
        /// </summary>
        [DatabaseCommandAttribute("symetro.fees_pix_FeesAuditLog_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveDetailsToAuditLog(FeesErrors errors, string screenName)
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(dbCommand, "@errorDescriptions_xml", errors.GetSaveXMLContent());
            addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
            addCommandParameter(dbCommand, "@screen_name", screenName);

            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                try
                {
                    Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.RollBack();
                }
            }
        }
    }
}
