/*
 * Generic list of meal definitions that writes its items into database XML parameters for loading,
 * for saving definitions and for saving their charges, and that can find an item by description
 * without regard to case. Each XML method lets every entity append its own rows to one shared
 * DatabaseXMLParameter and then supplies the column names. The ID column names come from the first
 * definition or, for charges, from the first charge found, and an empty list gives empty names.
 */
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	public abstract class AbstractMealDefinitions<T> : List<T> where T : AbstractMealDefinition
	{
		#region Constructors

		protected AbstractMealDefinitions() { }

		#endregion Constructors

		#region Methods

		public string GetMealDefinitionsLoadXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (T entity in this)
			{
				entity.BuildLoadXML(xmlParameter);
			}

			return xmlParameter.XMLContent(AbstractMealDefinition.GetLoadXMLColumnNames());
		}

		public string GetMealDefinitionsSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (T entity in this)
			{
				entity.BuildSaveXML(xmlParameter);
			}

			string mealDefinitionsRecordID = string.Empty;
			string mealTypesRecordID = string.Empty;
			if (Count > 0)
			{
				// Only the first item is consulted for both ID column names.
				mealDefinitionsRecordID = this[0].MealDefinitionIDColumnName;
				mealTypesRecordID = this[0].MealTypeIDColumnName;
			}

			return xmlParameter.XMLContent(AbstractMealDefinition.GetSaveXMLColumnNames
				(mealDefinitionsRecordID, mealTypesRecordID));
		}

		public string GetMealChargesSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (T entity in this)
			{
				// Each definition appends its own charges, so a definition with no charges adds
				// nothing here.
				entity.BuildMealChargesSaveXML(xmlParameter);
			}

			string mealChargesRecordID = string.Empty;
			string mealDefinitionsRecordID = string.Empty;;
			// Column names come from the first charge of the first definition that has charges; they
			// stay empty when no definition has charges.
			foreach (T entity in this)
			{
				if (entity.InternalMealCharges.Value.Count > 0)
				{
					AbstractMealCharge iterator = (AbstractMealCharge) entity.InternalMealCharges.Value[0];
					mealChargesRecordID = iterator.DateRangeIDColumnName;
					mealDefinitionsRecordID = iterator.MealDefinitionIDColumnName;
					break;
				}
			}

			return xmlParameter.XMLContent(AbstractMealCharge.GetMealChargeSaveXMLColumnNames
				(mealChargesRecordID, mealDefinitionsRecordID));
		}

		/// <summary>
		/// Find item by Description.
		/// </summary>
		/// <param name="description"></param>
		/// <returns>null if item can't be found.</returns>
		public T FindItemByDescription(string description)
		{
			// Ignore trailing spaces in the code values when searching for the match
			description = description.TrimEnd(new char[]{});

			foreach (T entity in this)
			{
				// Trailing whitespace and case are both ignored, so a stored "Lunch  " matches a
				// search for "lunch".
				if (string.Compare(entity.Description.TrimEnd(new char[]{}), description, true) == 0)
				{
					return entity;
				}
			}

			return default(T);
		}

		#endregion Methods
	}
}
