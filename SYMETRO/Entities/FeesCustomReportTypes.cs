using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This class is a collection of CustomerReportType entity
	/// </summary>
	[DataDictionary	("")]
	public class FeesCustomReportTypes : AbstractCollection
	{
		/// <summary>
		/// This method initialises an instance of CustomReportTypes
		/// </summary>
		public FeesCustomReportTypes()
		{
		}

		/// <summary>
		/// This method populates the instance with datarows and datacolumns.
		/// </summary>
		/// <param name="rows">Rows.</param>
		/// <param name="cols">Columns.</param>
		public FeesCustomReportTypes(System.Data.DataRowCollection rows, System.Data.DataColumnCollection cols)
		{
			this.Populate(rows, cols);
		}

		/// <summary>
		/// This method Populate
		/// </summary>
		public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			// Adds a single row. The overload that takes a collection is used for whole tables.
			this.Add(new FeesCustomReportType(dataRow, dataColumns));
		}
		
		/// <summary>
		/// This method Populate
		/// </summary>
		public void Populate(System.Data.DataRowCollection dataRows, System.Data.DataColumnCollection dataColumns)
		{
			// Rows are added in table order, and that order becomes the order of the report type
			// choices.
			foreach ( System.Data.DataRow dr in dataRows )
			{
				this.Add( new FeesCustomReportType(dr, dataColumns ) );
			}

		}//end of method

		/// <summary>
		/// This method adds an instance to this collection.
		/// </summary>
		/// <param name="instance">One Customer Report Type entity.</param>
		public void Add(FeesCustomReportType instance)
		{
			base.Add(instance);
		}
	}//end of class
}
