/*
 * Loads and saves the ASL structure of an admissions intake group through stored procedures, and
 * leaves permission rules to subclasses. The constructor calls the abstract
 * CheckProcessPermissions, which runs before any derived constructor body, so an override cannot
 * rely on fields that body sets. Save turns ASLData into XML, runs the save procedure inside a
 * transaction, and clears the entity's change flags only once that has succeeded.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using CommandCreator = SYMETRO.Entities.DatabaseCommandCreator;
using SYMETRO.Utilities.XmlValidator;

using SYMETRO.Processes;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes.Admissions
{
	public abstract class AbstractAsl: ProcessBase
	{
		protected abstract void CheckProcessPermissions();

        public AbstractAsl()
        {
            CheckProcessPermissions();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.adm_pix_load_asl_structure")]
		protected DataSet LoadIntakeGroup(int intakeGroupID)
		{
			// IDs below 1 are refused before any command is built.
			if (intakeGroupID < 1)
				throw new ArgumentNullException("intakeGroup");

            DataSet dataSet;
            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(command, "@intake_group_id", intakeGroupID);
                dataSet = Cache.CurrentDatabase.RetrieveDataSet(command);
            }
            return dataSet;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.adm_pix_save_asl_structure")]
		public void Save(ASLData data)
		{
			if (data==null)
				throw new ArgumentNullException("data");

            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);

                    // The whole ASLData graph becomes one XML string, sent as the single @asl_xml
                    // parameter. The writer is flushed before the StringBuilder is read, so that
                    // no buffered output is lost.
                    data.GenerateXml(xmlWriter);

                    xmlWriter.Flush();
                    stringWriter.Flush();
                    DatabaseCommandCreator.addCommandParameter(command, "@asl_xml", stringWriter.GetStringBuilder().ToString());
                }

                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                }
            }

			// This line is reached only after Commit, so a save that throws leaves the change
			// flags set and the data still counts as changed.
			data.ClearChangeFlags();
		}

		public delegate void ASLExportCompleteCallBack(ASLExportResult result);
    }
}
