/*
 * Builds a list of StudentFSMTP entities from a table's rows and raises one list-level event when
 * any item's selection changes. Change, validation, undo and save-XML steps run over every item.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	public class StudentFSMTPs : List<StudentFSMTP>
	{
    	public EventHandler SelectionChanged;

		public ValidationErrors	ValidationErrors = new ValidationErrors();

		/// <summary>
		/// Initializes a new instance of the StudentFSMTPs class.
		/// </summary>
		public StudentFSMTPs() : base()
		{
		}
		public StudentFSMTPs(DataTable dataTable) : this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			foreach (DataRow dataRow in dataTable.Rows)
			{
				StudentFSMTP item = new StudentFSMTP(dataRow);
				// Assignment replaces any handler already on the item. Items added later through
				// Add are not connected to the list event.
				item.SelectionChanged = new AttributeValueChangedHandler(selectionChanged);
				this.Add(item);
			}
		}
		private void selectionChanged(object sender, AttributeValueChangedEventArgs args)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, new EventArgs());
		}


		public bool Changed()
		{
			foreach (StudentFSMTP item in this)
			{
				if (item.Changed())
	                return true; 
			}
			return false; 
		}
		public bool Valid()
		{
			ValidationErrors.Clear(); 
			foreach (StudentFSMTP item in this)
			{             
				if (! item.Valid())
				{					
					// Each failing student contributes one error: its chosen full name followed by
					// the first message from its own errors.
					ValidationErrors.Add(new ValidationError("Validation error for " + item.ChosenFullName + ": " + item.ValidationErrors[0].Message, "")); 
				}
			}
			return ValidationErrors.Count == 0; 
		}

		public void ClearChangeFlag()
		{
			foreach (StudentFSMTP item in this)
			{
				item.ClearChangeFlags();
			}
		}

		public void UndoChanges()
		{
			foreach (StudentFSMTP item in this) 
			{
				item.UndoChanges();
			}
		}

		public override string ToString()
		{
			return string.Format("Count = {0}", Count);
		}

		public string GetStudentFSMTPSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (StudentFSMTP studentFSMTP in this)
			{
				studentFSMTP.GenerateXMLForSaving(xmlParameter);
			}
			// Column names for the saved XML come from AbstractFSMTP, not from this list.
			return xmlParameter.XMLContent(AbstractFSMTP.GetSaveXMLColumnNames());
		}
	}
}
