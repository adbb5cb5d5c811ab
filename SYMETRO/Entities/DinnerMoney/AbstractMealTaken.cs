using System;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;

/// <using>
using SYMETRO.Entities;
/// </using>

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// AbstractMealTaken Entity.
	/// </summary>
	[DebuggerDisplay("PersonID={personID}, MealDate={mealDate}, MealType={mealType}, DefaultMealType={defaultMealType}, Comments={comments}, MealOption1={mealOption1}, MealOption2={mealOption2}")]
	public abstract class AbstractMealTaken : IValidateable
	{
		/// <summary>
		/// Supplies the meal type lookup that the constructor shares between the Meal Type and
		/// Default Meal Type attributes. It is read from the base constructor, before any derived
		/// constructor body has run, so an override must not depend on derived instance state.
		/// </summary>
		protected abstract AbstractCollectionReference getMealTypesDelegate { get; }

		/// <summary>
		/// AbstractMealTaken constructor.
		/// </summary>
		/// <param name = "domainDiet">The InformationDomain of Diet.</param>
		/// <param name = "domainDietMealRec">The InformationDomain of DietMealRec.</param>
		public AbstractMealTaken(InformationDomainEnum domainDiet, InformationDomainEnum domainDietMealRec)
		{
			// Every attribute except the default meal type belongs to the meal record domain. The
			// default meal type comes from the diet record, so it takes the diet domain.
			mealTakenID.InformationDomain = domainDietMealRec;
			personID.InformationDomain = domainDietMealRec;
			mealDate.InformationDomain = domainDietMealRec;
			mealType.InformationDomain = domainDietMealRec;
			defaultMealType.InformationDomain = domainDiet;
			comments.InformationDomain = domainDietMealRec;

			// Both meal type attributes validate against the same list, so any type that can
			// appear as the default can also be chosen as the meal type.
			mealType.ValidValuesDelegate = defaultMealType.ValidValuesDelegate = getMealTypesDelegate;

			// Only the meal type, the comments and the two options can be edited. The identity
			// fields and the diet default are fixed once loaded.
			mealTakenID.ReadOnly = true;
			personID.ReadOnly = true;
			mealDate.ReadOnly = true;
			defaultMealType.ReadOnly = true;
		}

		// Declare extendable attributes.
		protected readonly IntegerAttribute mealTakenID = new IntegerAttribute(InformationDomainEnum.Default);
		/// <summary>
		/// Each attribute is created with the Default domain and then reassigned in the
		/// constructor. Field initialisers run first, so the constructor's values are the ones that
		/// stick.
		/// </summary>
		protected readonly IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Default);
		protected readonly DateAttribute mealDate = new DateAttribute(Entities.Cache.DBMinDate, Entities.Cache.DBMaxDate, InformationDomainEnum.Default);
		// Meal Type defaults to Diet Default, but may be changed by the user.
		protected readonly EntityAttribute mealType = new EntityAttribute(InformationDomainEnum.Default);
		protected readonly EntityAttribute defaultMealType = new EntityAttribute(InformationDomainEnum.Default);
		/// <summary>
		/// Comments are limited to 0 to 200 characters, so an empty comment passes the length
		/// check.
		/// </summary>
		protected readonly StringAttribute comments = new StringAttribute(0, 200, InformationDomainEnum.Default);
		/// <summary>
		/// Both option attributes validate against the cached meal options list.
		/// </summary>
		protected readonly EntityAttribute mealOption1 = new EntityAttribute(InformationDomainEnum.Default, new AbstractCollectionReference(Cache.GetMealOptions));
		protected readonly EntityAttribute mealOption2 = new EntityAttribute(InformationDomainEnum.Default, new AbstractCollectionReference(Cache.GetMealOptions));

		// Declare validation logic.
		public ValidationErrors ValidationErrors = new ValidationErrors();

		#region Public Properties

		/// <summary>
		/// Get the Meal Taken ID attribute.
		/// </summary>
		public IntegerAttribute MealTakenIDAttribute
		{
			get { return mealTakenID; }
		}

		/// <summary>
		/// Get the Person ID attribute.
		/// </summary>
		public IntegerAttribute PersonIDAttribute
		{
			get { return personID; }
		}

		/// <summary>
		/// Get the Meal Date attribute.
		/// </summary>
		public DateAttribute MealDateAttribute
		{
			get { return mealDate; }
		}

		/// <summary>
		/// Get the Meal Type attribute.
		/// </summary>
		public EntityAttribute MealTypeAttribute
		{
			get { return mealType; }
		}

		/// <summary>
		/// Get the Default Meal Type attribute.
		/// </summary>
		public EntityAttribute DefaultMealTypeAttribute
		{
			get { return defaultMealType; }
		}

		/// <summary>
		/// Get the Comments attribute.
		/// </summary>
		public StringAttribute CommentsAttribute
		{
			get { return comments; }
		}

		/// <summary>
		/// Get the Meal Option 1 attribute.
		/// </summary>
		public EntityAttribute MealOption1Attribute
		{
			get { return mealOption1; }
		}

		/// <summary>
		/// Get the Meal Option 2 attribute.
		/// </summary>
		public EntityAttribute MealOption2Attribute
		{
			get { return mealOption2; }
		}

		/// <summary>
		/// Get the Meal Taken ID.
		/// </summary>
		public int MealTakenID
		{
			get { return mealTakenID.Value; }
		}

		/// <summary>
		/// Get the Person ID.
		/// </summary>
		public int PersonID
		{
			get { return personID.Value; }
		}

		/// <summary>
		/// Get the Meal Date.
		/// </summary>
		public DateTime MealDate
		{
			get { return mealDate.Value; }
		}

		/// <summary>
		/// Gets or sets the Comments.
		/// </summary>
		public string Comments
		{
			get { return comments.Value; }
			set { comments.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Meal Option 1.
		/// </summary>
		public MealOption MealOption1
		{
			get { return (MealOption)mealOption1.Value; }
			set { mealOption1.Value = value; }
		}

		/// <summary>
		/// Gets or sets the Meal Option 2.
		/// </summary>
		public MealOption MealOption2
		{
			get { return (MealOption)mealOption2.Value; }
			set { mealOption2.Value = value; }
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Populate the Attributes.
		/// </summary>
		/// <param name = "dataRow">The Data Row.</param>
		protected virtual void populate(DataRow dataRow)
		{
			// Populate the Attributes.
			SqlBinding.BindAttribute(dataRow, "meal_taken_id", mealTakenID);
			// Column names must match the query that produced the row. Each attribute is bound
			// from its own column, one after another.
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "meal_date", mealDate);
			SqlBinding.BindAttribute(dataRow, "meal_type_id", mealType);
			SqlBinding.BindAttribute(dataRow, "default_meal_type_id", defaultMealType);
			SqlBinding.BindAttribute(dataRow, "comments", comments);
			SqlBinding.BindAttribute(dataRow, "meal_option_1_id", mealOption1);
			SqlBinding.BindAttribute(dataRow, "meal_option_2_id", mealOption2);
		}

		#endregion

		#region Functions

		/// <summary>
		/// Assign to this another AbstractMealTaken.
		/// </summary>
		/// <param name = "that">The AbstractMealTaken to copy from.</param>
		public virtual void Assign(AbstractMealTaken that)
		{
			// Value assignment.
			this.mealTakenID.Value = that.mealTakenID.Value;
			// IsNull is copied after Value. Setting Value may clear the null flag, so reversing
			// the order could lose a null from the source.
			this.mealTakenID.IsNull = that.mealTakenID.IsNull;
			this.personID.Value = that.personID.Value;
			this.personID.IsNull = that.personID.IsNull;
			this.mealDate.Value = that.mealDate.Value;
			this.mealDate.IsNull = that.mealDate.IsNull;
			this.mealType.Value = that.mealType.Value;
			this.mealType.IsNull = that.mealType.IsNull;
			this.defaultMealType.Value = that.defaultMealType.Value;
			this.defaultMealType.IsNull = that.defaultMealType.IsNull;
			this.comments.Value = that.comments.Value;
			this.comments.IsNull = that.comments.IsNull;
			this.mealOption1.Value = that.mealOption1.Value;
			this.mealOption1.IsNull = that.mealOption1.IsNull;
			this.mealOption2.Value = that.mealOption2.Value;
			this.mealOption2.IsNull = that.mealOption2.IsNull;

		}

		/// <summary>
		/// Append the changed Meal Taken into the XML parameter.
		/// </summary>
		/// <param name = "xmlParameter">The XML parameter to append to.</param>
		public void BuildMealTakenSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// Must have changes.
			if (!Changed())
				return;

			// Add changed attributes into the XML parameter.
			xmlParameter.AppendData(
				personID,
				mealDate,
				mealType.IsNull ? null : mealType,
				comments.IsNull ? null : comments,
				defaultMealType.IsNull ? null : defaultMealType,
				mealOption1.IsNull ? null : mealOption1,
				mealOption2.IsNull ? null : mealOption2);
		}

		/// <summary>
		/// Return the Meal Taken XML column names.
		/// </summary>
		/// <returns>The column names.</returns>
		public static string[] GetMealTakenXMLColumnNames()
		{
			// The order of these names must match the order of the values passed to AppendData in
			// BuildMealTakenSaveXML.
			return new string[]
			{
				"PersonID",
				"MealDate",
				"MealTypeID",
				"Comments",
				"DefaultMealTypeID",
				"MealOption1ID",
				"MealOption2ID"
			};
		}

		/// <summary>
		/// Perform validation.
		/// </summary>
		/// <returns>True if no errors encountered.</returns>
		public bool Valid()
		{
			// Clear previous errors.
			this.ValidationErrors.Clear();

			// Validation business logic.

			AbstractAttribute.Valid(this, this.ValidationErrors);
			// Any attribute failure leaves at least one entry in ValidationErrors, which makes the
			// result false.
			return (this.ValidationErrors.Count == 0);
		}

		/// <summary>
		/// Indicate whether any attributes have been changed.
		/// </summary>
		/// <returns>True if an attribute has changed.</returns>
		public bool Changed()
		{
			// The check covers every attribute found on this instance, including those declared by
			// derived classes.
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Clear all change flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Undo all changes since last clear of update status.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		#endregion
	}
}
