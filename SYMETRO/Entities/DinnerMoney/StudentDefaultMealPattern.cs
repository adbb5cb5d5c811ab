using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The default meal pattern of one student, as the default meal pattern editor lists it: the
	/// student's pattern in force, whose meal types the user edits into the new default.
	/// </summary>
	public class StudentDefaultMealPattern : StudentMealPattern
	{
		protected readonly IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.PersonStudentMeals);

		public StudentDefaultMealPattern(DataRow dataRow)
			: base(dataRow)
		{
		}

		public IntegerAttribute PersonIDAttribute
		{
			get { return personID; }
		}

		protected override void populate(DataRow dataRow)
		{
			base.populate(dataRow);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
		}

		/// <summary>
		/// Appends the student and the seven meal types, as loaded (previous) or as edited, when
		/// the meal types have changed.
		/// </summary>
		public void BuildDefaultMealPatternSaveXml(DatabaseXMLParameter xmlParameter, bool previous)
		{
			EntityAttribute[] mealTypes = new EntityAttribute[]
			{
				sundayMealType,
				mondayMealType,
				tuesdayMealType,
				wednesdayMealType,
				thursdayMealType,
				fridayMealType,
				saturdayMealType
			};
			bool changed = false;
			object[] values = new object[mealTypes.Length + 1];
			values[0] = personID;
			for (int i = 0; i < mealTypes.Length; i++)
			{
				changed |= mealTypes[i].Changed();
				values[i + 1] = previous ? mealTypes[i].PreviousValue : mealTypes[i].Value;
			}
			if (changed)
			{
				xmlParameter.AppendData(values);
			}
		}

		/// <summary>
		/// The columns of BuildDefaultMealPatternSaveXml, in the same order.
		/// </summary>
		public static string[] GetDefaultMealPatternXmlColumnNames()
		{
			return new string[]
			{
				"person_id",
				"sunday_meal_type_id",
				"monday_meal_type_id",
				"tuesday_meal_type_id",
				"wednesday_meal_type_id",
				"thursday_meal_type_id",
				"friday_meal_type_id",
				"saturday_meal_type_id"
			};
		}
	}
}
