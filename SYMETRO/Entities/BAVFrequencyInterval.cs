/*
 * Represents one weekday in a frequency schedule, with an ID, a bit-flag code and a day-name
 * description. Instances built from an ID or a data row copy the code and description from
 * BAVCache.BAVFrequencyIntervals, so that cache must be populated first. The cache itself is
 * filled through the three-value constructor, which needs no lookup. Code returns the description,
 * not the numeric code. Validation and change tracking go through AbstractAttribute.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class BAVFrequencyInterval : IIDCodeDescriptionEntity, IValidateable
	{
		private IntegerAttribute intervalId = new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private IntegerAttribute intervalCode = new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute intervalDescription = new StringAttribute(false, InformationDomainEnum.ToolsDatabase);
		private StringAttribute intervalType = new StringAttribute(true, InformationDomainEnum.ToolsDatabase);

		public string Code { get { return intervalDescription.Value;} }
		public int ID { get { return intervalId.Value;} }
		
		public string Description { get { return intervalDescription.Value;} set { intervalDescription.Value = value;} }
		public IntegerAttribute IntervalIdAttribute	{ get { return intervalId; } }
		public IntegerAttribute IntervalCodeAttribute 	{ get { return intervalCode; } }
		public StringAttribute IntervalDescriptionAttribute 	{ get { return intervalDescription; } }
		public StringAttribute IntervalTypeAttribute 	{ get { return intervalType; } }
		public int IntervalId	{ get { return intervalId.Value; } set { intervalId.Value = value; } }
		public int IntervalCode 	{ get { return intervalCode.Value; } set { intervalCode.Value = value; } }
		public string IntervalDescription 	{ get { return intervalDescription.Value; } set { intervalDescription.Value = value; } }
		public string IntervalType 	{ get { return intervalType.Value; } set { intervalType.Value = value; } }

		public BAVFrequencyInterval()
		{
		}
		
		public BAVFrequencyInterval(DataRow row)
		{
			doPopulate(row);
		}
		
		/// <summary>
		/// Sets all three values directly without reading the cache, which lets
		/// BAVFrequencyIntervals build the fixed weekday list.
		/// </summary>
		public BAVFrequencyInterval(int id, int code, string description)
		{
			IntervalId = id;
			IntervalCode = code;
			IntervalDescription = description;
		}

		/// <summary>
		/// Example: ID 3 copies code 4 and the description "Tuesday" from the cached entry. The
		/// cache must already hold an entry with this ID.
		/// </summary>
		public BAVFrequencyInterval(int id)
		{
			IntervalId = id;
            
			intervalCode.Value = (BAVCache.BAVFrequencyIntervals.ItemByID(IntervalId) as BAVFrequencyInterval).IntervalCode;
			intervalDescription.Value = (BAVCache.BAVFrequencyIntervals.ItemByID(IntervalId) as BAVFrequencyInterval).IntervalDescription;

		}
		
		/// <summary>
		/// Behaves like the row constructor: it binds the ID and copies the code and description
		/// from the cache entry.
		/// </summary>
		public void Populate(DataRow row, DataColumnCollection column)
		{
			doPopulate(row);
		}
		
		/// <summary>
		/// Only the ID column is read from the row, and the code and description come from the
		/// cached entry with that ID. Because the cache holds IDs 1 to 7, a row ID outside that
		/// range has no entry to copy from.
		/// </summary>
		private void doPopulate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "bav_freq_interval_id", IntervalIdAttribute);

			intervalCode.Value = (BAVCache.BAVFrequencyIntervals.ItemByID(IntervalId) as BAVFrequencyInterval).IntervalCode;
			intervalDescription.Value = (BAVCache.BAVFrequencyIntervals.ItemByID(IntervalId) as BAVFrequencyInterval).IntervalDescription;
		}
		
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Uses the AbstractAttribute overload without an error list, so only a pass or fail result
		/// is returned.
		/// </summary>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}
		
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		
		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		

	}
}
