using System;
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The default meal patterns of the students a search found, one per student, with aggregate
	/// change tracking, validation and the save XML of the changed ones.
	/// </summary>
	public class StudentDefaultMealPatterns : List<StudentDefaultMealPattern>
	{
		public ValidationErrors	ValidationErrors = new ValidationErrors();

		public StudentDefaultMealPatterns(DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new StudentDefaultMealPattern(dataRow));
			}
		}

		public bool Changed()
		{
			foreach (StudentDefaultMealPattern item in this)
			{
				if (item.Changed())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds one message per invalid pattern, holding only that pattern's first error.
		/// </summary>
		public bool Valid()
		{
			ValidationErrors.Clear();
			foreach (StudentDefaultMealPattern item in this)
			{
				if (!item.Valid())
				{
					ValidationErrors.Add(new ValidationError(item.ValidationErrors[0].Message, ""));
				}
			}
			return ValidationErrors.Count == 0;
		}

		public void ClearChangeFlags()
		{
			foreach (StudentDefaultMealPattern item in this)
			{
				item.ClearChangeFlags();
			}
		}

		public void UndoChanges()
		{
			foreach (StudentDefaultMealPattern item in this)
			{
				item.UndoChanges();
			}
		}

		/// <summary>
		/// The meal types the changed students had before, which the new default replaces.
		/// </summary>
		public string LastMealSaveXmlContent()
		{
			return saveXmlContent(true);
		}

		/// <summary>
		/// The new default meal types of the changed current students.
		/// </summary>
		public string CurrentMealSaveXmlContent()
		{
			return saveXmlContent(false);
		}

		/// <summary>
		/// The new default meal types of the changed applicants, who have no pattern in force yet.
		/// </summary>
		public string ApplicantMealSaveXmlContent()
		{
			return saveXmlContent(false);
		}

		private string saveXmlContent(bool previous)
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (StudentDefaultMealPattern item in this)
			{
				item.BuildDefaultMealPatternSaveXml(xmlParameter, previous);
			}
			return xmlParameter.XMLContent(StudentDefaultMealPattern.GetDefaultMealPatternXmlColumnNames());
		}
	}
}
