/*
 * Maps between an internal integer id, an external Guid and a SIF reference Guid using stored
 * procedures, and exports those mappings as XML. Each public method gets its command from the
 * procedure named in its DatabaseCommandAttribute through createDatabaseCommandFromAttribute, adds
 * parameters, and runs it with Cache.CurrentDatabase.RetrieveDataTable. Any exception is
 * swallowed: Guid lookups return Guid.Empty, SetSIFRefId returns -99, and the XML methods return
 * null. Both XML methods pass their table to processData, which calls format once per row to build
 * a People document.
 */
using System;
using System.Xml;
using System.Text;
using System.Data;
using SYMETRO.Entities;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    public class TPSIFSupport : TPBaseProcess
    {
        #region GetGroupExternalId
        /// <summary>
        /// NoInlining keeps this method from being inlined into its caller, so it stays a distinct
        /// frame at run time; every public method here carries it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetExternalGroupId")]
        public Guid GetGroupExternalId(int InternalId)
        {
            Guid ExternalId = Guid.Empty;
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@InternalID", InternalId);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                // Only the first row is read, and any later rows are ignored. With no rows,
                // ExternalId stays Guid.Empty.
                foreach (DataRow row in result.Rows)
                {
                    // A database null arrives as DBNull, whose ToString is an empty string. new
                    // Guid("") throws a FormatException, and the catch below turns that into
                    // Guid.Empty.
                    ExternalId = new Guid(row["ExternalID"].ToString());
                    break;
                }

            }
            catch
            {
                // Failures to build, run or parse all give the same Guid.Empty as "not found", so
                // callers cannot tell them apart.
                ExternalId = Guid.Empty;
            }
            return ExternalId;
        }
        #endregion

        #region GetSifRefId
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetSIFREFIDfromInternalID")]
        public Guid GetSIFRefId(int InternalId,ref Guid ExternalID)
        {
            // The ref output is reset first, so a missing row leaves it Empty. If ExternalID
            // parses but SIFRefID then fails, ExternalID keeps its parsed value while the method
            // returns Empty.
            ExternalID = Guid.Empty;
            Guid SIFRefID = Guid.Empty;
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@InternalID", InternalId);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                foreach (DataRow row in result.Rows)
                {
                    ExternalID = new Guid(row["ExternalID"].ToString());
                    SIFRefID = new Guid(row["SIFRefID"].ToString());
                    break;
                }

            }
            catch
            {
                SIFRefID = Guid.Empty;
            }
            return SIFRefID;
        }

        /// <summary>
        /// Uses the same procedure as the ref overload but reads only the SIFRefID column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetSIFREFIDfromInternalID")]
        public Guid GetSIFRefId(int InternalId) 
        {
            Guid SIFRefID = Guid.Empty;
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@InternalID", InternalId);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                foreach (DataRow row in result.Rows)
                {
                    SIFRefID = new Guid(row["SIFRefID"].ToString());
                    break;
                }

            }
            catch
            {
                SIFRefID = Guid.Empty;
            }
            return SIFRefID;
        }

        /// <summary>
        /// Keyed by the external Guid and uses a different procedure from the internal-id
        /// overloads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetSIFREFID")]
        public Guid GetSIFRefId(Guid ExternalId)
        {
            Guid SIFRefID = Guid.Empty;
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@ExternalID", ExternalId);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                foreach (DataRow row in result.Rows)
                {
                    SIFRefID = new Guid(row["SIFRefID"].ToString());
                    break;
                }

            }
            catch
            {
                SIFRefID = Guid.Empty;
            }
            return SIFRefID;
        }


        #endregion

        #region SetSIFRefId
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_SetSIFREFID")]
        public int SetSIFRefId(Guid ExternalId, Guid SIFRefId) 
        {
            // -99 is returned both when no row comes back and when anything throws, including an
            // int.Parse failure on the first column.
            int rows = -99;
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@ExternalID", ExternalId);
                addCommandParameter(cmd, "@SIFRefID", SIFRefId);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                foreach (DataRow row in result.Rows)
                {
                    // The procedure's first column of the first row is taken as the count,
                    // whatever its name.
                    rows = int.Parse(row[0].ToString());
                    break;
                }

            }
            catch
            {
                rows = -99;
            }
            return rows;
        }
        
        #endregion

        #region GetSifRefIds
        /// <summary>
        /// Exports every row the procedure returns; a failure anywhere, including inside
        /// processData, yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetSIFREFIDs")]
        public XmlDocument GetSifRefIdsAsXML()
        {
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                return processData(result);

            }
            catch
            {
                return null;
            }
        }

        private XmlDocument processData(DataTable data)
        {
            XmlDocument doc = new XmlDocument();
            StringBuilder builder = new StringBuilder();
            builder.Append("<People>");
            foreach (DataRow row in data.Rows)
            {
                String sifrefid = null;
                // The indexer gives DBNull rather than null for a database null. DBNull's ToString
                // is empty, so format then leaves out the SIFRefID element.
                if (row["SIFRefID"] != null)
                {
                    sifrefid = row["SIFRefID"].ToString();
                }
                
                // ExternalID and PersonID must be columns of the table, or the indexer throws and
                // the public caller returns null.
                builder.Append(format(sifrefid, row["ExternalID"].ToString(), row["PersonID"].ToString()));
            }
            builder.Append("</People>");
            // Setting InnerXml parses the assembled text. A parse error propagates to the public
            // caller, which returns null. An empty table gives just an empty People element.
            doc.InnerXml = builder.ToString();
            return doc;
        }

        /// <summary>
        /// Each child element is written only when its value is non-empty. Elements always appear
        /// in the order ExternalID, SIFRefID, PersonID, regardless of parameter order. For example,
        /// ("", "abc", "7") gives a Person element containing ExternalID abc and PersonID 7.
        /// </summary>
        private string format(string SIFRefID, string externalID, string personID)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Person>");
            if (!String.IsNullOrEmpty(externalID))
            {
                builder.Append(String.Format("<ExternalID>{0}</ExternalID>", externalID));
            }
            if (!String.IsNullOrEmpty(SIFRefID))
            {
                builder.Append(String.Format("<SIFRefID>{0}</SIFRefID>", SIFRefID));
            }
            if (!String.IsNullOrEmpty(personID))
            {
                builder.Append(String.Format("<PersonID>{0}</PersonID>", personID));
            }
            builder.Append("</Person>");
            return builder.ToString();
        }


        /// <summary>
        /// Runs the same procedure as GetSIFRefId(Guid) but returns all rows as XML. This means the
        /// result must also include ExternalID and PersonID columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.TP_pix_GetSIFREFID")]
        public XmlDocument GetSifRefIdAsXML(Guid externalID)
        {
            try
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                addCommandParameter(cmd, "@ExternalID", externalID);

                DataTable result = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);

                return processData(result);

            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
