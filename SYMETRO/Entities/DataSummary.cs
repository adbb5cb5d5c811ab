/*
 * Reads a summary from a run of adjacent DataTables that starts at the given index. The first
 * table is a one-row header, and each row of the second table defines a section. After those come
 * one data table per section, in the same order as the control rows. Each data table is renamed
 * after its section's entity.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class DataSummary
	{
		private string name = "";
		private bool canDelete;
		private int numDataSets;
		private int numRows;
		private string message = "";
		private DataSummarySections sections = new DataSummarySections();
		public int activeTable;
		public int NumRows{get{return this.numRows;}set{this.numRows = value;}}


		public string Name { get { return name; } }
		public bool CanDelete { get { return canDelete; } }
		public string Message { get { return message; } }		
		public int NumDataSets { get { return numDataSets; } }		
		public DataSummarySections Sections { get { return sections; } }		

		/// <summary>
		/// Example: with tableId 2 and three control rows, the header is tables[2] and the control
		/// rows are tables[3]. The section data is tables[4] to tables[6], and activeTable ends at
		/// 6. Too few tables makes the indexer throw.
		/// </summary>
		public DataSummary(int tableId, DataTableCollection tables)
		{
			this.activeTable = tableId;
			readHeader(tables[activeTable]);
			
			// The pre-increment moves activeTable on before indexing, so the control table is the
			// one right after the header.
			processControlData(tables[++activeTable]);

			foreach (DataSummarySection section in Sections)
			{
				activeTable++;
				section.Data = tables[activeTable];
				tables[activeTable].TableName = section.Entity;
			}
		}

		private void readHeader(DataTable table)
		{			
			// Only the first row is read, by position: 0 name, 1 dataset count, 2 delete flag, 3
			// message.
			name = table.Rows[0][0].ToString();
			
			if ("".Equals(table.Rows[0][1].ToString()))
			{
				numDataSets = 0;
			}
			else
			{
				// int.Parse throws on a value that isn't an integer. An empty value gives 0
				// instead.
				numDataSets = int.Parse(table.Rows[0][1].ToString());
			}

			// Empty, "F" and "False" mean false, and "T" and "True" mean true. Any other text
			// leaves canDelete at its default of false.
			if (
				"".Equals(table.Rows[0][2].ToString()) ||
				"F".Equals(table.Rows[0][2].ToString()) ||
				"False".Equals(table.Rows[0][2].ToString())
				)
			{
				canDelete = false;
			}
			else if (
				table.Rows[0][2].ToString() == "T" ||
				table.Rows[0][2].ToString() == "True"
				)
			{
				canDelete = true;
			}

			message = table.Rows[0][3].ToString();
		}

		private void processControlData(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Sections.Add(new DataSummarySection(row));
			}
		}

		/// <summary>
		/// True when no section table has rows, and also when there are no sections at all.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				foreach (DataSummarySection section in Sections)
				{
					if (section.Data.Rows.Count > 0)
						return false;
				}

				return true;
			}
		}
	}

	public class DataSummarySection
	{
		private string entity = "";
		private string parentEntity = "";
		private string keyField = "";
		private string parentKeyField = "";
		private string informationDomain  = "";
		private int processPermission = 0;
		private string message = "";
		/// <summary>
		/// Filled in by the DataSummary constructor and null until then.
		/// </summary>
		public DataTable Data;

		/// <summary>
		/// Columns are read by position 0 to 6. An empty permission value becomes 0, and a
		/// non-numeric one makes int.Parse throw.
		/// </summary>
		public DataSummarySection(DataRow row)
		{
			entity = row[0].ToString();
			parentEntity = row[1].ToString();
			keyField = row[2].ToString();
			parentKeyField = row[3].ToString();
			informationDomain = row[4].ToString();
			
			if ("".Equals(row[5].ToString()))
			{
				processPermission = 0;
			}
			else
			{
				processPermission = int.Parse(row[5].ToString());
			}
			
			message = row[6].ToString();
		}

		public string Entity { get { return entity; } }
		public string ParentEntity { get { return parentEntity; } }
		public string KeyField { get { return keyField; } }
		public string ParentKeyField { get { return parentKeyField; } }
		public string InformationDomain { get { return informationDomain; } }
		public int ProcessPermission { get { return processPermission; } }

		public string Message { get { return message; } }
	}
}
