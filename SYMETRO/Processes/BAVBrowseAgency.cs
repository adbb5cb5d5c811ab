/*
 * Searches agencies for a browse screen and checks agency data through stored procedures. The
 * constructor fills the UDF and agency caches and then builds the agency-type lookups. Browse
 * turns the name, town and postcode inputs into patterns using '_' and '%' wildcards, sends the
 * IDs of the current agent's agencies as an XML parameter, and refills Agencies from the result
 * rows.
 */
using System;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Browse Agency process.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class BAVBrowseAgency : AbstractProcess
    {
        /// <summary>
        /// Label not to be translated - Any
        /// Translated at display time.
        /// </summary>
        private const string anyLabel = "Any";

        /// <summary>
        /// The constructor
        /// </summary>
        public BAVBrowseAgency()
        {
            UDFCache.Populate();
            AgencyCache.Populate();
            // Runs after AgencyCache.Populate because FillLookUps reads the agency types from that
            // cache.
            FillLookUps();
        }

        /// <summary>
        /// Returns any
        /// </summary>
        public string AnyLabel
        {
            get
            {
                // Wraps the translated label in angle brackets, so a label of Any gives "<Any>".
                return "<" + Cache.UserInterfaceLabel(anyLabel) + ">";
            }
        }
        /// <summary>
        /// Get Agencies.
        /// </summary>
        public BAVAgencySummarys Agencies
        {
            get { return agencies; }
        }
        private BAVAgencySummarys agencies = new BAVAgencySummarys();

        /// <summary>
        /// browse the agencies
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_BAV_browseAgency_browse")]
        public void Browse(string agencyname, string town, string postcode, Agent currentAgent, DateTime effectiveDate, string agentType)
        {
            // Clear collections
            Agencies.Clear();

            // Create dummy AGent if right hand panel empty
            if (currentAgent == null)
            {
                // A new Agent stands in when no agent is selected, so the loop over its agencies
                // below still has an object to read.
                currentAgent = new Agent();
            }

            // Turns '?' into the single-character wildcard '_' and appends '%', so "Sm?th" becomes
            // "Sm_th%" before ReplaceWildcards and a further '%' are applied below; a null
            // argument throws here.
            agencyname = agencyname.Replace('?','_') + "%";
            town = town.Replace('?','_') + "%";
            postcode = postcode.Replace('?','_') + "%";

            // An empty type is sent as the '%' wildcard; a null type does not equal "" and is
            // passed on as it is.
            if (agentType == "")
            {
                agentType = "%";
            }

            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agencyname", ReplaceWildcards(agencyname) + "%");
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@town", ReplaceWildcards(town) + "%");
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@postcode", ReplaceWildcards(postcode) + "%");
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agencytype", agentType);

            // Batch a load of agency IDs
            DatabaseXMLParameter agentIDs = new DatabaseXMLParameter();
            // Collects the IDs of the agencies already linked to the current agent into one XML
            // parameter, each under the name AgencyID.
            foreach (Agency agency in currentAgent.AgenciesAttribute.Value)
            {
                agentIDs.AppendData(agency.AgencyID);
            }

            // Retrieve Content.
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agencyIDS", agentIDs.XMLContent("AgencyID"));
            System.Data.DataTable agencyTable = Cache.CurrentDatabase.RetrieveDataTable(cmdDb);
            foreach (System.Data.DataRow resultRow in agencyTable.Rows)
            {
                Agencies.Add(new BAVAgencySummary(resultRow));
            }
            return;
        }

        /// <summary>
        /// Return the agency types
        /// </summary>
        public AgencyTypes agencyTypes;
        public AgencyType agencyTypeAny;

        /// <summary>
        /// fill in look ups
        /// </summary>
        public void FillLookUps()
        {
            agencyTypes = AgencyCache.GetAgencyTypes() as AgencyTypes;
            agencyTypeAny = new AgencyType();
            // The "any" entry gets ID Int32.MaxValue - 1, that is 2147483646, and is kept in its
            // own field rather than added to agencyTypes.
            agencyTypeAny.ID = Int32.MaxValue - 1;
            agencyTypeAny.Description = AnyLabel;
            agencyTypeAny.Code = Cache.WildcardAny;
            agencyTypeAny.ActiveAttribute.Value = true;
        }

        /// <summary>
        /// Sends agency data as XML to the validation procedure and returns its result table.
        /// </summary>
        [DatabaseCommand("symetro.SM_pix_Validate_Agency")]
        public System.Data.DataTable VerifyAgencyData(string agency_Xml)
        {
            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;

            // Parameters
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agency_xml", agency_Xml);

            // Call database update method
            return Cache.CurrentDatabase.RetrieveDataTable(cmdDb, false);
        }

    }
}
