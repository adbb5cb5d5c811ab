/*
 * Searches agents for a browse screen and checks agent data through stored procedures, after the
 * constructor fills the lookup cache. Browse turns the surname, forename and postcode inputs into
 * patterns with '_' and '%' wildcards, sends the IDs of the current agency's agents as an XML
 * parameter, and refills Agents from the result rows.
 */
using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Browse agent process.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class BAVBrowseAgent : AbstractProcess
    {
        /// <summary>
        /// The constructor
        /// </summary>
        public BAVBrowseAgent()
        {
            LookupCache.Populate();
        }

        /// <summary>
        /// Get Agentd.
        /// </summary>
        public BAVAgentSummarys Agents
        {
            get { return agents; }
        }
        /// <summary>
        /// Browse clears and refills this same collection on each call rather than replacing it, so
        /// a caller holding Agents sees the new results.
        /// </summary>
        private BAVAgentSummarys agents = new BAVAgentSummarys();

        /// <summary>
        /// browse the agents
        /// </summary>
        [DatabaseCommand("symetro.sta_pix_BAV_browseAgent_browse")]
        public void Browse(string surname, string forename, string job, string postcode, Agency currentAgency, bool loadPhoto, DateTime effectiveDate )
        {
            // Clear collections
            Agents.Clear();

            // Create dummy if right hand panel empty
            if (currentAgency == null)
            {
                // An empty Agency stands in when none is selected, so the loop over its agents
                // below still has an object to read.
                currentAgency = new Agency();
            }

            // '?' becomes '_' and '%' is appended, so "J?nes" becomes "J_nes%" before
            // ReplaceWildcards and another '%' are applied below; a null string throws here.
            surname = surname.Replace('?', '_') + "%";
            forename = forename.Replace('?', '_') + "%";
            postcode = postcode.Replace('?', '_') + "%";

            // An empty job filter is sent as '%'; a null job does not equal "" and is passed on as
            // it is.
            if ("" == job) { job = "%"; }

            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@surname", ReplaceWildcards(surname) + "%");
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@forename", ReplaceWildcards(forename) + "%");
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@job", job);
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@postcode", ReplaceWildcards(postcode) + "%");


            // Batch a load of agent IDs
            DatabaseXMLParameter agentIDs = new DatabaseXMLParameter();
            // Each agent ID of the current agency goes into one XML parameter under the name
            // AgentID.
            foreach (Agent agent in currentAgency.AgentsAttribute.Value)
            {
                agentIDs.AppendData(agent.ID);
            }

            // Retrieve Content.
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agentIDS", agentIDs.XMLContent("AgentID"));
            System.Data.DataTable agentTable = Cache.CurrentDatabase.RetrieveDataTable(cmdDb);
            foreach (System.Data.DataRow resultRow in agentTable.Rows)
            {
                Agents.Add(new BAVAgentSummary(resultRow));
            }
            return;
        }

        /// <summary>
        /// Validate BAV Agent data.
        /// </summary>
        /// <param name="agent_Xml">The agent data as XML</param>
        [DatabaseCommand("symetro.SM_pix_Validate_Agent")]
        public System.Data.DataTable VerifyAgentData(string agent_Xml)
        {
            // Create database command object
            System.Data.IDbCommand cmdDb = createDatabaseCommandFromAttribute();
            cmdDb.CommandType = System.Data.CommandType.StoredProcedure;

            // Parameters
            DatabaseCommandCreator.addCommandParameter(cmdDb, "@agent_Xml", agent_Xml);

            // Call database update method
            return Cache.CurrentDatabase.RetrieveDataTable(cmdDb, false);
        }


    }
}
