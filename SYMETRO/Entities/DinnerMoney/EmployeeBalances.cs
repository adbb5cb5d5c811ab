using System;
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// List of EmployeeBalance records with aggregate change tracking, validation and save XML.
	/// </summary>
	public class EmployeeBalances : List<EmployeeBalance>
	{
		public ValidationErrors	ValidationErrors = new ValidationErrors();

		public EmployeeBalances() : base()
		{
		}

		public EmployeeBalances(DataTable dataTable) : this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new EmployeeBalance(dataRow));
			}
		}

		public bool Changed()
		{
			foreach (EmployeeBalance item in this)
			{
				if (item.Changed())
	                return true; 
			}
			return false; 
		}

		/// <summary>
		/// Adds one message per invalid item, prefixed with the person's chosen full name and
		/// holding only that item's first error.
		/// </summary>
		public bool Valid()
		{
			ValidationErrors.Clear(); 
			foreach (EmployeeBalance item in this)
			{             
				if (! item.Valid())
				{					
					ValidationErrors.Add(new ValidationError("Validation error for " + item.ChosenFullName + ": " + item.ValidationErrors[0].Message, "")); 
				}
			}
			return ValidationErrors.Count == 0; 
		}

		public void ClearChangeFlag()
		{
			foreach (EmployeeBalance item in this)
			{
				item.ClearChangeFlags();
			}
		}

		public void UndoChanges()
		{
			foreach (EmployeeBalance item in this) 
			{
				item.UndoChanges();
			}
		}

		public override string ToString()
		{
			return string.Format("Count = {0}", Count);
		}

		/// <summary>
		/// Column names come from AbstractBalance. Only the changed balances append a row.
		/// </summary>
		public string GetEmployeeBalanceSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (EmployeeBalance employeeBalance in this)
			{
				employeeBalance.GenerateXMLForSaving(xmlParameter);
			}
			return xmlParameter.XMLContent(AbstractBalance.GetSaveXMLColumnNames());
		}
	}
}
