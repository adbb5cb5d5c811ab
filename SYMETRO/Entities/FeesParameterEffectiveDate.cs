/*
 * Holds one effective-date setting: a setting id that is marked read-only, a "today" flag, and a
 * date bounded by Cache.DBMinDate and Cache.DBMaxDate. Populate loads these from a DataRow and
 * clears the change flags so a loaded row starts unchanged. Valid, Changed and UndoChanges pass
 * the whole object to AbstractAttribute, and BuildSaveXML writes the three values in the order
 * given by GetSaveXMLColumnNames.
 */
using System;
using System.Data;
using SYMETRO.Entities;


namespace SYMETRO.Entities
{
	public class FeesParameterEffectiveDate : IIDEntity
	{
		private IntegerAttribute feesSymetroSettingId = new IntegerAttribute(1, 999999, InformationDomainEnum.AllInformation);
		private BoolAttribute todayEffectiveDate = new BoolAttribute(InformationDomainEnum.AllInformation);
		private DateAttribute effectiveDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.AllInformation);

		public int FeesSymetroSettingId
		{
			get 
			{
				return feesSymetroSettingId.Value;
			}
		}

		public bool TodayEffectiveDate
		{
			get 
			{
				return todayEffectiveDate.Value;
			}
			set 
			{
				todayEffectiveDate.Value = value;
			}
		}

		public DateTime EffectiveDate
		{
			get 
			{
				return effectiveDate.Value;
			}
			set 
			{
				effectiveDate.Value = value;
			}
		}
		public IntegerAttribute FeesSymetroSettingIdAttribute
		{
			get { return feesSymetroSettingId; }
		}

		public BoolAttribute TodayEffectiveDateAttribute
		{
			get { return todayEffectiveDate; }
		}

		public DateAttribute EffectiveDateAttribute
		{
			get { return effectiveDate; }
		}
	

		public FeesParameterEffectiveDate()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{
			feesSymetroSettingId.ReadOnly = true;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public FeesParameterEffectiveDate(DataRow dataRow)
		{
			// This constructor does not chain to the parameterless one; it repeats that
			// constructor's initialiseAttributes call before binding the row.
			initialiseAttributes();
			Populate(dataRow);
		}

		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "fees_symetro_setting_id", FeesSymetroSettingIdAttribute);
			SqlBinding.BindAttribute(dataRow, "today_effective_date", TodayEffectiveDateAttribute);
			SqlBinding.BindAttribute(dataRow, "effective_date", EffectiveDateAttribute);
			// Clearing the flags after binding makes the loaded values the baseline that Changed
			// compares against.
			ClearChangeFlags();
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// This method returns true if the attribute data needs to be saved to the persistent data set
		/// </summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		#region IIDCodeDescriptionEntity Members

		public string Description
		{
			get
			{
				// Returns the date attribute's Description, not the date value itself.
				return EffectiveDateAttribute.Description;
			}
		}

		public int ID
		{
			get
			{
				return feesSymetroSettingId.Value;
			}
			set
			{
				// ID writes the same attribute that initialiseAttributes marks read-only.
				feesSymetroSettingId.Value = value;
			}
		}

		#endregion
		#region Read and Save from XML Methods
		/// <summary>
		/// Writes XDocument block for Save command
		/// </summary>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// The today flag is sent as 1 or 0, and the three values follow the order of
			// GetSaveXMLColumnNames.
			xmlParameter.AppendData(FeesSymetroSettingIdAttribute, (TodayEffectiveDate ? 1 : 0), EffectiveDateAttribute);
		}
		/// <summary>
		/// returns List of the column names for the Save parameters
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[]{"fees_symetro_setting_id", "today_effective_date", "effective_date"};
		}
		#endregion
	}
}
