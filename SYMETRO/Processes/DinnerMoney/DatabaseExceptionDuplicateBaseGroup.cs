using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Thrown when an entered Base Group already exists
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MayCall)]
    public sealed class DatabaseExceptionDuplicateBaseGroup : DatabaseException
    {
        private const string MSG_DUPLICATE_BASE_GROUP
            = "Another {0} with {1} '{2}' and {3} '{4}' already exists for same time period.";

        private readonly string    baseGroup;
        private readonly string    mealType;
        private readonly string    baseGroupMapping;

        private readonly string    definitionTableName;
        private readonly string    mealTypeTableName;
        private readonly string    definitionEntityName;
        private readonly string    mealTypeEntityName;

        /// <summary>
        /// Constructs the exception based on the supplied error parameters
        /// </summary>
        /// <param name="errorParameters"> parameters to build error from </param>
        public DatabaseExceptionDuplicateBaseGroup(string[] errorParameters)
        {
            baseGroup = errorParameters.Length > 0 ? errorParameters[0] : Entities.Cache.UnknownText;
            mealType = errorParameters.Length > 1 ? errorParameters[1] : Entities.Cache.UnknownText;
            // Resolved to an entity name here, unlike the two plain values before it.
            baseGroupMapping = errorParameters.Length > 2 ? Utilities.EntityNameFromMealChargesMapping(errorParameters[2]) : Entities.Cache.UnknownText;

            // Unlike the meal type table name, this value is not passed through
            // ErrorParameterCleanup before its entity name is looked up.
            definitionTableName = errorParameters.Length > 3 ? errorParameters[3] : Entities.Cache.UnknownText;
            mealTypeTableName = errorParameters.Length > 4 ? Utilities.ErrorParameterCleanup(errorParameters[4]) : Entities.Cache.UnknownText;

            definitionEntityName = Utilities.EntityNameFromTableName(definitionTableName);
            mealTypeEntityName = Utilities.EntityNameFromTableName(mealTypeTableName);
        }

        public static readonly int ExceptionID = -235818605;

        /// <summary>
        /// Returns a message that is tailored to the database being currently used
        /// </summary>
        public override string Message
        {
            get
            {
                // The argument order differs from the field order: the meal type value fills {2}
                // and the base group value fills {4}.
                return string.Format(MSG_DUPLICATE_BASE_GROUP, definitionEntityName, mealTypeEntityName,
                    mealType, baseGroupMapping, baseGroup);
            }
        }


		/// <summary> Base Group which has caused the exception </summary>
		public string BaseGroup
		{
			[CoverageExclude]
			get  { return baseGroup;  }
		}

		/// <summary> Meal Type of the Meal Charges Definition which has caused the exception </summary>
		public string MealType
		{
			[CoverageExclude]
			get { return mealType;  }
		}

		/// <summary> Entity name of the mapping the Base Group belongs to </summary>
		public string BaseGroupMapping
		{
			[CoverageExclude]
			get { return baseGroupMapping; }
		}


		/// <summary> Name of table holding the Meal Charges Definitions </summary>
		public string DefinitionTableName
		{
			[CoverageExclude]
			get  { return definitionTableName;  }
		}

		/// <summary> Name of the Meal Charges Definition entity </summary>
		public string DefinitionEntityName
		{
			[CoverageExclude]
			get { return definitionEntityName;  }
		}



		/// <summary> Name of the table that holds Meal Types </summary>
		public string MealTypeTableName
		{
			[CoverageExclude]
			get { return mealTypeTableName; }
		}

		/// <summary> Name of the entity that holds Meal Types </summary>
		public string MealTypeEntityName
		{
			[CoverageExclude]
			get { return mealTypeEntityName;  }
		}
    }
    
}
