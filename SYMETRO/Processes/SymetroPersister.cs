/*
 * Stores and reads back one plugin's XML settings through stored procedures, keyed by the details
 * of the PluginInfo it was built with.
 */
using System.Xml;
using System.Data;

using SYMETRO.Entities;
using SYMETRO.Plugins;

namespace SYMETRO.Processes {

	internal class SymetroPersister : ProcessBase , IPersister {
		const string savePluginDetails = "symetro.symetro_pix_Plugin_Details_Save";
		PluginInfo pinfo;

		public SymetroPersister(PluginInfo pinfo) {
			this.pinfo = pinfo;
		}

		public bool Save(XmlDocument xml)
		{
			return SavePluginSettings(xml);
		}

		[ DatabaseCommand("symetro.symetro_pix_Plugin_Details_Load") ]
		public XmlDocument Load()
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command, "@interface", pinfo.PluginiType);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
			XmlDocument xdoc = new XmlDocument();
			if(ds.Tables[0].Rows.Count>0)
			{
				if (ds.Tables[0].Rows[0]["settings"]!=System.DBNull.Value &&
					ds.Tables[0].Rows[0]["settings"].ToString()!="")
				{
					xdoc.InnerXml = ds.Tables[0].Rows[0]["settings"].ToString();
				}
			}
			return xdoc;
		}

		[ DatabaseCommand("symetro.symetro_pix_Plugin_Details_Save") ]
		bool SavePluginSettings(XmlDocument settingsXML) {
			// create database command
			IDbCommand command = createDatabaseCommandFromAttribute(savePluginDetails);
			// indicate it's a stored proc
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command , "@class_full_name", pinfo.PluginType );
			DatabaseCommandCreator.addCommandParameter(command , "@assembly_full_name", pinfo.ContainingAssembly );
			DatabaseCommandCreator.addCommandParameter(command , "@settings", settingsXML.InnerXml );
			DatabaseCommandCreator.addCommandParameter(command , "@interface", pinfo.PluginiType );
			bool result=false;
			try {
				using(DatabaseTransaction transaction = new DatabaseTransaction()) {
					Cache.CurrentDatabase.RetrieveDataSet(command);
					transaction.Commit();
					result=true;
				}
			} catch(System.Exception ex) {
				Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error );
			}
			return result;

		}

	}

}
