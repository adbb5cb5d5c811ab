using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One time of day at which the scheduled run starts. The code is that time as the job
	/// scheduler takes it (HHMMSS).
	/// </summary>
	public class BAVTimeInterval : IIDCodeDescriptionEntity, IValidateable
	{
		private IntegerAttribute intervalId = new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private IntegerAttribute intervalCode = new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute intervalDescription = new StringAttribute(false, InformationDomainEnum.ToolsDatabase);

		/// <summary>
		/// Code gives back the description, the time as shown, as BAVFrequencyInterval does.
		/// </summary>
		public string Code { get { return intervalDescription.Value;} }
		public int ID { get { return intervalId.Value;} }

		public string Description { get { return intervalDescription.Value;} set { intervalDescription.Value = value;} }
		public IntegerAttribute IntervalIdAttribute	{ get { return intervalId; } }
		public IntegerAttribute IntervalCodeAttribute 	{ get { return intervalCode; } }
		public StringAttribute IntervalDescriptionAttribute 	{ get { return intervalDescription; } }
		public int IntervalId	{ get { return intervalId.Value; } set { intervalId.Value = value; } }
		public int IntervalCode 	{ get { return intervalCode.Value; } set { intervalCode.Value = value; } }
		public string IntervalDescription 	{ get { return intervalDescription.Value; } set { intervalDescription.Value = value; } }

		public BAVTimeInterval()
		{
		}

		/// <summary>
		/// Reads the ID, code and description from a row of the time interval table.
		/// </summary>
		public BAVTimeInterval(DataRow row)
		{
			SqlBinding.BindAttribute(row, "bav_time_interval_id", IntervalIdAttribute);
			SqlBinding.BindAttribute(row, "interval_code", IntervalCodeAttribute);
			SqlBinding.BindAttribute(row, "description", IntervalDescriptionAttribute);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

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
