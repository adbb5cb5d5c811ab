/*
 * Holds an optional start and end date as date attributes and hooks a validation check onto the
 * end date that rejects an end earlier than the start; the start date has no check of its own.
 */
using System;

namespace SYMETRO.Entities
{
	public class DocDateRange
	{
		protected DateAttribute startDate = new DateAttribute(Cache.DBMinDate, DateTime.Today, InformationDomainEnum.CurrentState);
		protected DateAttribute endDate = new DateAttribute(Cache.DBMinDate, DateTime.Today, InformationDomainEnum.CurrentState);

		public DocDateRange()
		{
			StartDateAttribute.Required = false;
			EndDateAttribute.Required = false;
			EndDateAttribute.ValidationDelegate = new Valid(endDateValid);
		}
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { StartDateAttribute.Value = value; }
		}
		public DateTime EndDate
		{
			get { return endDate.Value; }
			set { EndDateAttribute.Value = value; }
		}

		private bool endDateValid()
		{
			// A null end date always passes, so a range may be open-ended; equal dates also pass,
			// since only a strictly earlier end fails.
			if( !EndDateAttribute.IsNull && EndDate < StartDate )
			{
				EndDateAttribute.ValidationFailureDescription = "End date cannot be before Start date";
				return false;
			}
			return true;
		}
    }
}
