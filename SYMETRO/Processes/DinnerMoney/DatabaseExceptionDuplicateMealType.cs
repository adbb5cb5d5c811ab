using System;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Thrown when an entered Meal Type already exists
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MayCall)]
    public sealed class DatabaseExceptionDuplicateMealType : DatabaseException
    {
        private const string MSG_DUPLICATE_MEAL_TYPE
            = "Another {0} with {1} '{2}' already exists (for the same time period).";

        private readonly string    mealType;
        private readonly string    definitionTableName;
        private readonly string    mealTypeTableName;
        private readonly string    definitionEntityName;
        private readonly string    mealTypeEntityName;

        /// <summary>
        /// Constructs the exception based on the supplied error parameters
        /// </summary>
        /// <param name="errorParameters"> parameters to build error from </param>
        public DatabaseExceptionDuplicateMealType(string[] errorParameters)
        {
            // Missing parameters become Cache.UnknownText, so a short or empty array still gives a
            // message.
            mealType = errorParameters.Length > 0 ? errorParameters[0] : Entities.Cache.UnknownText;
            definitionTableName = errorParameters.Length > 1 ? Utilities.ErrorParameterCleanup(errorParameters[1]) : Entities.Cache.UnknownText;
            mealTypeTableName = errorParameters.Length > 2 ? Utilities.ErrorParameterCleanup(errorParameters[2]) : Entities.Cache.UnknownText;

            definitionEntityName = Utilities.EntityNameFromTableName(definitionTableName);
            mealTypeEntityName = Utilities.EntityNameFromTableName(mealTypeTableName);
        }

        public static readonly int ExceptionID = -1314464860;
    
        /// <summary> Returns a message that is tailored to the database being currently used </summary>
        public override string Message
        {
            get
            {
                // The placeholders take the definition entity, then the meal type entity, then the
                // meal type value.
                return string.Format(MSG_DUPLICATE_MEAL_TYPE, definitionEntityName, 
                    mealTypeEntityName, mealType);
            }
        }


		/// <summary> Meal type that raised the exception </summary>
		public string MealType
		{
			[CoverageExclude]
			get { return mealType; }
		}

		/// <summary> Name of the table holding Meal Charges definitions </summary>
		public string DefinitionTableName
		{
			[CoverageExclude]
			get { return definitionTableName;  }
		}

		/// <summary> Name of the table that holds Meal Types </summary>
		public string MealTypeTableName
		{
			[CoverageExclude]
			get { return mealTypeTableName;  }
		}

		/// <summary> Name of the entity that holds Meal Charges definitions </summary>
		public string DefinitionEntityName
		{
			[CoverageExclude]
			get { return definitionEntityName;  }
		}

		/// <summary> Name of the entity that holds Meal Types </summary>
		public string MealTypeEntityName
		{
			[CoverageExclude]
			get { return mealTypeEntityName;  }
		}
    }
}
