/*
 * Holds a list of payment schedule entries backed by an ArrayList, with validation and change
 * tracking spread over the entries. Populate replaces the contents from a table and clears the
 * change flag; GetSaveXMLContent adds each entry's values under the schedule's shared column
 * names. checkUniqueDates is a separate check that requires every entry to have a date and reports
 * dates that occur more than once.
 */
using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	public class FeesPaymentTypeSchedules:ListAttribute, IValidateable
	{
		public FeesPaymentTypeSchedules():base(InformationDomainEnum.Database)
		{
		}

		public FeesPaymentTypeSchedules(DataTable dataTable):base(InformationDomainEnum.Database)
		{
			Populate(dataTable);
		}
		public void Populate(DataTable dataTable)
		{
			Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Value.Add(new FeesPaymentTypeSchedule(dataRow));
			}
			ClearChangeFlag();
		}

		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlparameter = new DatabaseXMLParameter();
			foreach (FeesPaymentTypeSchedule paymentTypeSchedule in this.Value)
			{
				paymentTypeSchedule.BuildSaveXML(xmlparameter);
			}
			return xmlparameter.XMLContent(FeesPaymentTypeSchedule.GetSaveXMLColumnNames());	
		}

		#region - Overrided methods -
		private bool Change()
		{
			foreach(FeesPaymentTypeSchedule paymentTypeSchedule in this.Value)
			{
				if(paymentTypeSchedule.Changed()) 
					return true;
			}
			return false;
		}

		override protected bool isChanged()
		{
			bool changed = false;
			changed	= Change();
			return changed || base.isChanged();
		}
		/// <summary>
		/// Stops at the first entry that fails and returns false; later entries are not validated.
		/// </summary>
		public override bool Valid()
		{
			bool isValid = true;
			foreach (FeesPaymentTypeSchedule paymentType in this.Value)
			{
				isValid &= paymentType.Valid();
				if (!isValid)
					return isValid;
			}
			return isValid;
		}

		/// <summary>
		/// Compares every entry with every other by position, skipping only itself, so each
		/// duplicate pair is reported from both sides. With dates A, B, A, entries 0 and 2 each
		/// match the other, and two "must be unique" errors are added. A missing date stops the
		/// check at once with a required error.
		/// </summary>
		public bool checkUniqueDates(ValidationErrors validationError)
		{
			int index		= 0;
			int counter		= 0;
			bool isValid	= true;

			foreach(FeesPaymentTypeSchedule schedule in this.Value)
			{
				counter = 0;
				if (schedule.PaymentDateAttribute.IsNull)
				{
					validationError.Add(new ValidationError(Cache.UserInterfaceLabel(schedule.PaymentDateAttribute.Description) + " is required","",null));
					return false;
				}

				foreach(FeesPaymentTypeSchedule schedule1 in this.Value)
				{
					if (schedule.PaymentDate.Equals(schedule1.PaymentDate) && !counter.Equals(index))
					{
						validationError.Add(new ValidationError(Cache.UserInterfaceLabel(schedule.PaymentDateAttribute.Description) + " must be unique","", null));
						isValid = false;
					}
					counter++;
				}
				index++;
			}
			return isValid;
		}

		public void ClearChangeFlags()
		{
			ClearChangeFlag();
			foreach(FeesPaymentTypeSchedule paymentTypeSchedule in this.Value)
			{
				paymentTypeSchedule.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Undoes each entry and does not call the base implementation.
		/// </summary>
		public override void UndoChanges()
		{
			foreach(FeesPaymentTypeSchedule paymentTypeSchedule in this.Value)
			{
				paymentTypeSchedule.UndoChanges();
			}
		}
		#endregion
		override protected IList createEmptyList()
		{
			return new ArrayList();
		}

		#region IValidateable Members

		/// <summary>
		/// Explicit implementation that forwards to the inherited Changed.
		/// </summary>
		bool IValidateable.Changed()
		{
			return Changed();
		}
		#endregion

	}
}
