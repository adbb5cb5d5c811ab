/*
 * Holds the fees cross-reference entities and lists that are filled from DataTables, plus FeesCsv,
 * a tab-separated text reader. FeesCrossReference and FeesCrossReferenceRow each bind the year,
 * count and total columns of one row. The ListAttribute subclasses clear their Value list and
 * refill it with one entity per row, in table order. FeesCrossReferences also writes the codes of
 * the year groups in its Ent collection as single-column XML rows. FeesCsv turns text into a
 * DataTable whose columns are all strings.
 */
using System;
using System.Data;
using System.IO;


namespace SYMETRO.Entities
{
	#region FeesCrossReference

	/// <summary>
	/// I have clearly almost wittled away this class to a point where there is 
	/// not much point it having added anything to the Entity tiers other than I need to
	/// bind it to a few controls/pass about XML/read SQL into it.
	/// </summary>
	public class FeesCrossReference
	{
	#region Attributes and Properties 

		/// <summary>
		/// Valid clears this list on each call.
		/// </summary>
		public ValidationErrors Errors = new ValidationErrors();

		private StringAttribute regGroup = new StringAttribute(0, 32, InformationDomainEnum.ReadWrite);
		/// <summary>
    /// The number of students who have been charged with this FeeCode.
		/// </summary>
		private IntegerAttribute totalStudents = new IntegerAttribute(0, 9999, InformationDomainEnum.ReadWrite);
	    
		/// <summary>
    /// For fun I left this as an integer to remind me what I was doing and allow the column
    /// which is bound to this to show a number rather then error.
		/// </summary>
		private IntegerAttribute chargesAppliedStudents = new IntegerAttribute(0, 8, InformationDomainEnum.ReadWrite);

		public int TotalStudents 
		{
			get { return totalStudents.Value; }
		}

		public int ChargesAppliedStudents 
		{
			get { return chargesAppliedStudents.Value; }
		}

		public string RegGroup 
		{
			get { return regGroup.Value; }
		}

		public IntegerAttribute TotalStudentsAttribute 
		{
			get { return totalStudents;}
		}

		public IntegerAttribute ChargesAppliedStudentsAttribute 
		{
			get { return chargesAppliedStudents;} 
		}

		public StringAttribute RegGroupAttribute 
		{
			get { return regGroup;} 
		}
		#endregion

		public FeesCrossReference()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{
		}

		/// <summary>
    /// This constructor allows population by dataRow
		/// </summary>
    /// <param name="dataRow">
    /// DataRow containing - regGroup, total, count fieldss
    /// </param>
	  public FeesCrossReference(DataRow dataRow)
		{
			this.Populate(dataRow);
		}


		/// <summary>
		/// Populates instance attributes from a DataRow
		/// </summary>
    /// <param name="dataRow">
    /// DataRow containing - regGroup, total, count fieldss
    /// </param>
		public void Populate(DataRow dataRow)
		{
			// RegGroup is filled from the year column; count feeds chargesAppliedStudents and
			// total feeds totalStudents.
			SqlBinding.BindAttribute(dataRow, "year", regGroup);
			SqlBinding.BindAttribute(dataRow, "count", chargesAppliedStudents);
			SqlBinding.BindAttribute(dataRow, "total", totalStudents);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		#region process the user changes
		/// <summary>
		/// Clears Errors and returns false for every instance, whatever the attribute values are.
		/// </summary>
		public bool Valid()
		{
			Errors.Clear();
		  
			bool result = false;
     
			return result;
		}

		#endregion
			
	}

	#endregion
	#region FeesCrossReferenceColumns

	/// <summary>
	/// List of FeesCrossReferenceColumn entries, one for each row of the table passed to Populate.
	/// </summary>
	public class FeesCrossReferenceColumns : ListAttribute
	{
		public RegistrationGroups RegistrationGroups;

		public FeesCrossReferenceColumns() : base(InformationDomainEnum.ReadWrite)
	    { }
  
		public FeesCrossReferenceColumns(DataTable dataTable) : base(InformationDomainEnum.ReadWrite)
		{      
			Populate(dataTable);      
		}  

		public void Populate(DataTable dataTable)
		{
			// Clearing first makes a repeat call replace the list instead of appending to it.
			base.Value.Clear();

			foreach (DataRow dataRow in dataTable.Rows) 
			{
				Value.Add(new FeesCrossReferenceColumn(dataRow));
			}

		}

		/// <summary>
		/// Gives ListAttribute an ArrayList as its empty list, which is the list Populate adds to
		/// through Value.
		/// </summary>
		protected override System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}	
	}


	#endregion
	#region FeesCrossReferenceDetails
	/// <summary>
	/// This class has no DataTable constructor, so its list stays empty until Populate is called.
	/// </summary>
	public class FeesCrossReferenceDetails : ListAttribute
	{
		public FeesCrossReferenceDetails() : base(InformationDomainEnum.ReadWrite)
	    {
	    }
	  
		public void Populate(DataTable dataTable)
		{
			base.Value.Clear();
		  
			foreach (DataRow dataRow in dataTable.Rows) 
			{
				Value.Add(new FeesCrossReferenceDetail(dataRow));
			}
		}

		protected override System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}	
	}

	#endregion
	#region FeesCrossReferenceRow

	/// <summary>
	/// Binds the same three columns as FeesCrossReference, but names the year value YearGroup and
	/// clears change flags after loading.
	/// </summary>
	public class FeesCrossReferenceRow
	{

		#region properties
		private StringAttribute yearGroup = new StringAttribute(0, 32, InformationDomainEnum.ReadWrite);
		private IntegerAttribute totalStudents = new IntegerAttribute(0, 9999, InformationDomainEnum.ReadWrite);
		private IntegerAttribute chargesAppliedStudents = new IntegerAttribute(0, 8, InformationDomainEnum.ReadWrite);

		public int TotalStudents 
		{
			get { return totalStudents.Value; }
		}

		public int ChargesAppliedStudents 
		{
			get { return chargesAppliedStudents.Value; }
		}

		public string YearGroup 
		{
			get { return yearGroup.Value; }
		}

		public IntegerAttribute TotalStudentsAttribute 
		{
			get { return totalStudents;}
		}

		public IntegerAttribute ChargesAppliedStudentsAttribute 
		{
			get { return chargesAppliedStudents;} 
		}

		public StringAttribute YearGroupAttribute 
		{
			get { return yearGroup;} 
		}


		#endregion

		public FeesCrossReferenceRow()
		{



		}

		/// <summary>
		/// This constructor allows population by dataRow
		/// </summary>
		/// <param name="dataRow">
		/// DataRow containing - RegGroup, total, count fields
		/// </param>
		public FeesCrossReferenceRow(DataRow dataRow)
		{
			this.Populate(dataRow);
		}


		/// <summary>
		/// Populates instance attributes from a DataRow
		/// </summary>
		/// <param name="dataRow">
		/// DataRow containing - regGroup, total, count fieldss
		/// </param>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "year", yearGroup);
			SqlBinding.BindAttribute(dataRow, "count", chargesAppliedStudents);
			SqlBinding.BindAttribute(dataRow, "total", totalStudents);

			// Change flags are cleared as the last step, so the loaded values form the starting
			// point for Changed and UndoChanges.
			this.ClearChangeFlags();
		}



		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}


	}

	#endregion
	#region FeesCrossReferenceRows

	public class FeesCrossReferenceRows : ListAttribute
	{
  
		public FeesCrossReferenceRows() : base(InformationDomainEnum.ReadWrite)
	    { }

		public FeesCrossReferenceRows(DataTable dataTable) : base(InformationDomainEnum.ReadWrite)
		{
			Populate(dataTable);      
		}  
	
		public void Populate(DataTable dataTable)
		{
			base.Value.Clear();

			foreach (DataRow dataRow in dataTable.Rows) 
			{
				Value.Add(new FeesCrossReferenceRow(dataRow));
			}
		}

		protected override System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}	
	}


	#endregion
	#region FeesCrossReferences
	public class FeesCrossReferences : ListAttribute
	{
		public RegistrationGroups RegistrationGroups;
		/// <summary>
		/// Ent holds the year groups that GenerateXML writes out, reached through the
		/// GroupCache.GetYearGroups delegate wrapped in AbstractCollectionReference.
		/// </summary>
		public EntityCollectionAttribute Ent = new EntityCollectionAttribute(InformationDomainEnum.ReadWrite, new AbstractCollectionReference(GroupCache.GetYearGroups));

		public FeesCrossReferences() : base(InformationDomainEnum.ReadWrite)
	    { }

		public FeesCrossReferences(DataTable dataTable) : base(InformationDomainEnum.ReadWrite)
		{
			Populate(dataTable);      
		}  
	
		public void Populate(DataTable dataTable)
		{
			base.Value.Clear();

			foreach (DataRow dataRow in dataTable.Rows) 
			{
				Value.Add(new FeesCrossReference(dataRow));
			}
		}

		protected override System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}	



		/// <summary>
		/// One column name, matching the one-cell arrays built in GenerateXML.
		/// </summary>
		public static string[] getXmlColumnName()
		{
			return new string[] {"code"};
		}

		/// <summary>
		/// Walks Ent.Value, not this list's own FeesCrossReference items, and casts each entry to
		/// IIDCodeDescriptionEntity. It appends one row holding only that entry's Code. Three year
		/// groups give three rows, and an empty Ent gives none.
		/// </summary>
		public void GenerateXML(DatabaseXMLParameter xmlParam)
		{
			foreach (IIDCodeDescriptionEntity year in Ent.Value)
			{
				object[] data = new object[1];
				data[0] = year.Code;
				xmlParam.AppendData( data );
			}
		}

		public string GetSaveXMLContent()
		{
			// A new parameter on each call keeps rows from earlier saves out of the result.
			DatabaseXMLParameter xmlDo = new DatabaseXMLParameter();

			GenerateXML(xmlDo);

			return xmlDo.XMLContent(getXmlColumnName() );
		}



	}
	#endregion
	#region FeesCSV

	/// <summary>
	/// Reads text whose fields are separated by tabs, not commas, into DataTables of string
	/// columns; the XML method instead loads a whole DataSet.
	/// </summary>
	public class FeesCsv
	{
		public static DataSet PopulateFromXml(FileStream stream)
		{
			DataSet result = new DataSet();
			// Reads from the stream's current position; the stream is left open for the caller to
			// dispose.
			result.ReadXml(stream);

			return result;
		}

		/// <summary>
		/// The string overloads wrap the text in a StringReader. The overloads without a headers
		/// argument treat the first line as data.
		/// </summary>
		public static DataTable Populate(string data, bool headers)
		{
			return Populate(new System.IO.StringReader(data), headers);
		}

		public static DataTable Populate(string data)
		{
			return Populate(new System.IO.StringReader(data));
		}

		public static DataTable Populate(System.IO.TextReader stream)
		{
			return Populate(stream, false);
		}

		public static DataTable Populate(System.IO.TextReader stream, bool headers)
		{
			// A null or blank first line returns this table with no columns and no rows.
			DataTable result = new DataTable();
			
			string line = stream.ReadLine();
			if (line != null && line.Trim().Length > 0)
			{
				string[] items;
				items = line.Split('\t');
				if (items == null)
				{
					return null;
				}

				// In header mode, each trimmed name becomes a column unless it is empty or already
				// used; in those cases the next free ColumnN is used instead. For example, Name,
				// an empty field and Name again give Name, Column1 and Column2.
				if (headers)
				{
					foreach (string itemText in items)
					{
						string itemString = itemText.Trim();
						if (itemString != null && itemString.Length > 0 && !result.Columns.Contains(itemString))
						{
							result.Columns.Add(itemString, typeof(string));
						}
						else
						{
							result.Columns.Add(GetNextColumnHeader(result), typeof(string));
						}
					}
					// Moves past the header line. Without headers, the first line stays in line
					// and is added as the first data row.
					line = stream.ReadLine();
				}

				while (line != null)
				{
					// Blank and whitespace-only lines are skipped, so they never create empty
					// rows.
					if (line.Trim().Length > 0)
					{
						items = line.Split('\t');
						for (int index = 0; index < items.Length; index++)
						{
							items[index] = items[index].Trim();
						}

						// A row wider than the table adds ColumnN columns until it fits. Without
						// headers, a first line of two fields creates Column1 and Column2, and a
						// later line of three fields adds Column3. Shorter rows leave their
						// missing trailing cells at the column default.
						while (items.Length > result.Columns.Count)
						{
							result.Columns.Add(GetNextColumnHeader(result), typeof(string));
						}


						result.Rows.Add(items);
					}
					line = stream.ReadLine();
				}
			}

			return result;
		}

        /// <summary>
        /// Counts up from Column1 on each call and returns the first name the table does not
        /// already contain.
        /// </summary>
        private static string GetNextColumnHeader(DataTable table)
        {
            int count = 1;
            string result;
            do
            {
                result = "Column" + count++;
            }
            while (table.Columns.Contains(result));
            return result;
        }
    }
	#endregion
}
