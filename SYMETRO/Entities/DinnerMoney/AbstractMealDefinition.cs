/*
 * Holds the shared shape of a meal definition: ID, description, meal type and current charge.
 * Subclasses supply the ID and meal type column names, the valid meal types and their charge
 * collection. The constructor sets the description to required and validated, and limits the meal
 * type to the subclass's valid values. populate reads the four values from a row, and the Build
 * methods append values whose order must match their matching column name lists.
 * BuildMealChargesSaveXML walks the charges that the subclass returns.
 */
using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for AbstractMealDefinition.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("MealDefinitionID={mealDefinitionID}, Description={description}, MealType={mealType}, CurrentCharge={currentCharge}")]
    public abstract class AbstractMealDefinition
        : IIDEntity
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal abstract AbstractMealCharges InternalMealCharges { get; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected abstract AbstractCollectionReference getMealTypesDelegate { get; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal abstract string MealDefinitionIDColumnName { get; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal abstract string MealTypeIDColumnName { get; }

       
 
        #region Attribute logical names

        /// <summary>
		/// 
		/// </summary>
		protected readonly IntegerAttribute mealDefinitionID = new IntegerAttribute( InformationDomainEnum.DinnerMoney ) ;

		/// <summary>
		/// 
		/// </summary>
        protected readonly StringAttribute description = new StringAttribute(1, 100, 
            InformationDomainEnum.DinnerMoney);

		/// <summary>
		/// 
		/// </summary>
        protected readonly EntityAttribute mealType = new EntityAttribute(InformationDomainEnum.DinnerMoney);

		/// <summary>
		/// 
		/// </summary>
		protected readonly DoubleAttribute currentCharge = new DoubleAttribute(0.00, 999999.99, 2,
			InformationDomainEnum.DinnerMoney);

        #endregion

		/// <summary>
		/// 
		/// </summary>
        protected AbstractMealDefinition()
		{
            // This is a custom check added on top of the 1 to 100 character length set on the
            // attribute.
            description.ValidationDelegate = description_ValidationDelegate;

			description.Required = true ;

			// A definition with no meal type fails validation.
			mealType.Required = true;
            // This abstract property is read inside the base constructor, so the subclass override
            // runs before the subclass constructor body. It must not depend on anything that body
            // sets.
            mealType.ValidValuesDelegate = getMealTypesDelegate;
        }

        #region Attribute validation logic

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool description_ValidationDelegate()
        {
            // Validation.StringRequired is applied to the description attribute.
            return Validation.StringRequired(description);
        }

        #endregion

        #region Attribute properties

        /// <summary>
		/// 
		/// </summary>
		public IntegerAttribute MealDefinitionIDAttribute
		{
			get { return mealDefinitionID ; }
		}
		/// <summary>
		/// 
		/// </summary>
		public StringAttribute DescriptionAttribute
		{
			get { return description ; }
        }
		/// <summary>
		/// 
		/// </summary>
		public EntityAttribute MealTypeAttribute
		{
			get { return mealType ; }
        }
		/// <summary>
		/// 
		/// </summary>
		public DoubleAttribute CurrentChargeAttribute
		{
			get { return currentCharge ; }
        }

		/// <summary>
		/// 
		/// </summary>
		public int MealDefinitionID
		{
			get { return mealDefinitionID.Value ; }
		}
		/// <summary>
		/// 
		/// </summary>
		public string Description
		{
			get { return description.Value ; }
			set { description.Value = value ; }
        }
		/// <summary>
		/// 
		/// </summary>
		public double CurrentCharge
		{
			get { return currentCharge.Value ; }
			set { currentCharge.Value = value ; }
		}

        #endregion

        #region IIDEntity Members

        /// <summary>
        /// 
        /// </summary>
        int IIDEntity.ID
        {
            // The interface ID is the meal definition ID.
            get { return mealDefinitionID.Value; }
            // The setter ignores the value, so the ID cannot be changed through the interface.
            set { }
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        string IIDEntity.Description
        {
            // The interface exposes only a getter for the description.
            get { return description.Value; }
        }

        #endregion

        #region Database

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        protected void populate(DataRow dataRow)
		{
            // A null row is rejected before any binding.
            if (dataRow == null)
            {
                throw new ArgumentNullException("dataRow");
            }
            
            // The ID and meal type column names come from the subclass, while description and
            // current_charge are fixed names.
            SqlBinding.BindAttribute(dataRow, MealDefinitionIDColumnName, mealDefinitionID);
            SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, MealTypeIDColumnName, mealType);
			SqlBinding.BindAttribute(dataRow, "current_charge", currentCharge);
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildLoadXML(DatabaseXMLParameter xmlParameter)
        {
            // make sure the order of these parameters matches the order in GetLoadXMLColumnNames 
            xmlParameter.AppendData
                (
                  description
                );
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string[] GetLoadXMLColumnNames()
        {
            // This list has one name, matching the single value appended by BuildLoadXML.
            string[] columnsNames = { "description" };
            return columnsNames;
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // The meal type is sent as its ID, so mealType.Value must be set, or reading .ID
            // throws. The three values must stay in the order of GetSaveXMLColumnNames.
            xmlParameter.AppendData
                (
                    MealDefinitionID ,
                    description ,
                    mealType.Value.ID
                );
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames(string mealDefinitionIDColumnName, string mealTypeIDColumnName)
        {
            // make sure the order of these parameters matches the order in the Data parameters of save xml method
            string[] columnsNames = { mealDefinitionIDColumnName,
                                      "description",
                                      mealTypeIDColumnName
                                  };
            // A new array is built on each call.
            return columnsNames;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildMealChargesSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // This needs InternalMealCharges to return a collection. AdhocMealDefinitionSummary
            // returns null, so only subclasses that hold charges, such as AdhocMealDefinition, can
            // use it.
            foreach (AbstractMealCharge abstractMealCharge in InternalMealCharges.Value)
            {
                // Each charge decides for itself whether it writes a row.
                abstractMealCharge.BuildMealChargeSaveXML(xmlParameter);
            }
        }
        #endregion
    }
}
