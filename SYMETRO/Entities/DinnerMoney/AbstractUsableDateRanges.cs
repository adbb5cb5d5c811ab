/*
 * Keeps a list of year or term date ranges, where each range has a status and a last-used date,
 * and keeps the ranges consistent when one is added, moved or deleted. Deleted ranges stay in the
 * list but are skipped by counts, searches and validation; a New range is removed outright when it
 * has to go. ConsequentialChangesAddUpdate and ConsequentialChangesDelete reshape the neighbouring
 * ranges by trimming, shifting, splitting or deleting them, and refuse changes to ranges the
 * system has used. Change clearing and undo are passed from the list down to each range.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("{ToString()}")]
	public abstract class AbstractUsableDateRanges : ListAttribute
	{
		#region Constructors

		protected AbstractUsableDateRanges(InformationDomainEnum domain) : base(domain) { }

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Null is rejected; the index returned by the underlying IList.Add is passed back.
		/// </summary>
		public int Add(AbstractUsableDateRange dateRange)
		{
			if (dateRange == null)
			{
				throw new ArgumentNullException("dateRange");
			}

			return this.Value.Add(dateRange);
		}

		public void Remove(AbstractUsableDateRange dateRange)
		{
			if (dateRange == null)
			{
				throw new ArgumentNullException("dateRange");
			}

			this.Value.Remove(dateRange);
		}

		public void Sort()
		{
			// The cast depends on Value being the List<AbstractUsableDateRange> that
			// createEmptyList builds. Sorting by the items' own comparison and then reversing
			// leaves the list in descending order.
			List<AbstractUsableDateRange> dateRanges = (List<AbstractUsableDateRange>) this.Value;
			dateRanges.Sort();
			dateRanges.Reverse();
		}

		protected override IList createEmptyList()
		{
			return new List<AbstractUsableDateRange>();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// The extra checks run only when the base accepts the value and the list is not read-only.
		/// </summary>
		public override bool Valid()
		{
			bool valid = base.Valid();
			if (valid && !isReadOnly)
			{
				if (this.Value == null)
				{
					// Deal with Required
					if (Required)
					{
						lastValidationError = "{0} is required.";
						valid = false;
					}
					else
					{
						// Deal with minLength
						if (minLengthSet)
						{
							lastValidationError = "{0} must contain at least " + minLength + " item(s).";
							valid = false;
						}
					}
				}
				else
				{
					// Length limits count only undeleted ranges, so four ranges with one marked
					// Deleted fail a minimum of 4.
					if (minLengthSet && this.UndeletedCount < minLength)
					{
						// Deal with minLength
						lastValidationError = "{0} must contain at least " + minLength + " item(s).";
						valid = false;
					}
					else if (maxLengthSet && this.UndeletedCount > maxLength)
					{
						// Deal with maxLength
						lastValidationError = "{0} must contain at most " + maxLength + " item(s).";
						valid = false;
					}
					else
					{
						// call Valid on all items in the collection
						foreach (AbstractUsableDateRange iterator in this.Value)
						{
							// Deleted ranges are skipped; the message quotes the first error of
							// the first failing range and then stops.
							if (iterator.Status != StatusEnum.Deleted && !iterator.Valid())
							{
								lastValidationError = "{0} contains invalid item(s)."
									+ " Item starting " + iterator.StartDateAttribute + ": "
									+ iterator.ValidationErrors.Item(0).Message;
								valid = false;

								break;
							}
						}
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// The list counts as changed if the base sees a change or if any range is not Unchanged,
		/// which also catches ranges edited in place.
		/// </summary>
		protected override bool isChanged()
		{
			bool changed = base.isChanged ();

			if (!changed)
			{
				foreach (AbstractUsableDateRange iterator in this.Value)
				{
					if (iterator.Status != StatusEnum.Unchanged)
					{
						changed = true;
						break;
					}
				}
			}

			return changed;
		}

		public override void ClearChangeFlag()
		{
			// The list's own flag is cleared first, then the flags of every range in Value,
			// including deleted ones.
			base.ClearChangeFlag ();

			foreach (AbstractUsableDateRange dateRange in this.Value)
			{
				dateRange.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			// The list is undone first, then each range that is in Value afterwards is asked to
			// undo its own changes.
			base.UndoChanges ();

			foreach (AbstractUsableDateRange dateRange in this.Value)
			{
				dateRange.UndoChanges();
			}
		}

		#endregion Properties

		/// <summary>
		/// Counts ranges whose status is not Deleted; the length checks in Valid use this instead
		/// of Value.Count.
		/// </summary>
		public int UndeletedCount
		{
			get
			{
				int undeletedCount = 0;

				foreach (AbstractUsableDateRange dateRange in this.Value)
				{
					if (dateRange.Status != StatusEnum.Deleted)
					{
						undeletedCount++;
					}
				}

				return undeletedCount;
			}
		}

		/// <summary>
		/// Earliest start over undeleted ranges that have a start date, or null if none qualify.
		/// With starts of day 10 and day 3, the first sets the value and the second replaces it
		/// because it is earlier, giving day 3.
		/// </summary>
		public DateTime? LeastStartDate
		{
			get
			{
				DateTime? leastStartDate = null;

				foreach (AbstractUsableDateRange dateRange in this.Value)
				{
					if (dateRange.Status != StatusEnum.Deleted && ! dateRange.StartDateAttribute.IsNull)
					{
						if (leastStartDate != null && !(dateRange.StartDateAttribute.Value < leastStartDate))
						{
							continue;
						}

						leastStartDate = dateRange.StartDateAttribute.Value;
					}
				}

				return leastStartDate;
			}
		}

		/// <summary>
		/// Latest last-used date over undeleted ranges; null means no live range has been used, and
		/// then ConsequentialChangesAddUpdate skips its start-date floor.
		/// </summary>
		public DateTime? GreatestLastUsedDate
		{
			get
			{
				DateTime? greatestLastUsedDate = null;

				foreach (AbstractUsableDateRange dateRange in this.Value)
				{
					if (dateRange.Status != StatusEnum.Deleted && ! dateRange.LastUsedDateAttribute.IsNull)
					{
						if (greatestLastUsedDate != null && !(dateRange.LastUsedDateAttribute.Value > greatestLastUsedDate))
						{
							continue;
						}

						greatestLastUsedDate = dateRange.LastUsedDateAttribute.Value;
					}
				}

				return greatestLastUsedDate;
			}
		}

		/// <summary>
		/// Returns the first undeleted range in list order that contains the date, or null if there
		/// is none.
		/// </summary>
		public AbstractUsableDateRange FindOnDate(DateTime date)
		{
			foreach (AbstractUsableDateRange dateRange in this.Value)
			{
				if (dateRange.Status != StatusEnum.Deleted && dateRange.ContainsDate(date))
				{
					return dateRange;
				}
			}

			return null;
		}

		/// <summary>
		/// Message templates: {0} is the entity name, and the later slots take the start and
		/// last-used dates.
		/// </summary>
		private const string MSG_EXCEPT_FORMAT_DATE_RANGE_INVALID = "{0} is not valid.";
		private const string MSG_EXCEPT_FORMAT_DELETE_EVER_USED = "{0} cannot be deleted as it has been used by the system at some time.";
		private const string MSG_EXCEPT_FORMAT_DELETE_EVER_USED_SD = "{0} with Start Date {1} cannot be deleted as it has been used by the system at some time ({2}).";
		private const string MSG_EXCEPT_FORMAT_DELETE_NOT_IN_COLLECTION = "{0} not contained in collection.";
		private const string MSG_EXCEPT_FORMAT_START_DATE_AFTER_LAST_USED_DATE = "{0} with Start Date {1} must start after any others were last used by the system ({2:d}).";
		private const string MSG_EXCEPT_FORMAT_START_DATE_EVER_USED = "{0} with Start Date {1} cannot be changed to start earlier/later as it has been used by the system ({2}).";
		private const string MSG_EXCEPT_FORMAT_END_DATE_BEFORE_LAST_USED_DATE = "{0} with Start Date {1} cannot be changed to end before it was last used by the system ({2}).";

		/// <summary>
		/// Applies the knock-on edits needed to fit the given range among the others. With dryRun,
		/// refusals are collected into errors and the method returns false; without it, the first
		/// refusal throws ApplicationException. dryRun changes only how refusals are reported, and
		/// the permitted edits to other ranges are made either way. The date validity check always
		/// throws, whatever dryRun is.
		/// </summary>
		public bool ConsequentialChangesAddUpdate(AbstractUsableDateRange newExistingUsableDateRange, string entityName, bool dryRun, out string errors)
		{
			if (newExistingUsableDateRange == null)
			{
				throw new ArgumentNullException ("newExistingUsableDateRange");
			}

			if (!newExistingUsableDateRange.DatesValid())
			{
				throw new ArgumentException (string.Format (MSG_EXCEPT_FORMAT_DATE_RANGE_INVALID, entityName), "newExistingUsableDateRange");
			}

			List<string> validationErrors = new List<string>();

			// A range already in the list with the same DateRangeID means this is an update, not
			// an addition.
			bool newExistingUsableDateRangeIsNew = true;
			foreach (AbstractUsableDateRange iterator in this.Value)
			{
				if (iterator.DateRangeID == newExistingUsableDateRange.DateRangeID)
				{
					newExistingUsableDateRangeIsNew = false;
					break;
				}
			}

			DateTime? greatestLastUsedDate = this.GreatestLastUsedDate;
			if (newExistingUsableDateRangeIsNew && greatestLastUsedDate != null)
			{
				// A new range must start no earlier than the day after the latest last-used date:
				// if that date is day 10 at 14:00, the floor is day 11 at 00:00.
				if (newExistingUsableDateRange.StartDate < greatestLastUsedDate.Value.Date.AddDays(1))
				{
					validationErrors.Add 
						(string.Format 
						(MSG_EXCEPT_FORMAT_START_DATE_AFTER_LAST_USED_DATE, entityName, 
						newExistingUsableDateRange.StartDateAttribute, greatestLastUsedDate));
					if (!dryRun)
					{
						throw new ApplicationException (validationErrors[0]);
					}
				}
			}

			// The loop walks backwards so that removing a New range does not skip the next one;
			// split halves are appended past the starting index and are never revisited.
			for (int index = this.Value.Count - 1; index >=0; index--)
			{
				AbstractUsableDateRange iterator = this.Value[index] as AbstractUsableDateRange;
				if (iterator.Status != StatusEnum.Deleted && iterator.DateRangeID != newExistingUsableDateRange.DateRangeID)
				{
					// The range's dates before the current edit, which the last two branches use
					// to find the neighbours it used to border.
					DateRange newExistingUsableDateRangePreviousDateRange =
						new DateRange (newExistingUsableDateRange.StartDateAttribute.PreviousValue,
						newExistingUsableDateRange.EndDateAttribute.PreviousValue, newExistingUsableDateRange.StartDateAttribute.InformationDomain);

					// The branches are tried in order, so a range that is both contained and
					// intersecting is handled only as contained.
					if (newExistingUsableDateRange.Contains(iterator))
					{
						// If a dinnermoney admin changes his mind and moves an existing year/term prior to save
						// to leave a year/term which was not used from an existing record, then, this should be
						// allowed...
						if (iterator.IsUsed)
						{
							validationErrors.Add 
								(string.Format 
									(MSG_EXCEPT_FORMAT_DELETE_EVER_USED_SD, entityName, iterator.StartDateAttribute, 
									iterator.LastUsedDateAttribute));
							if (!dryRun)
							{
								throw new ApplicationException (validationErrors[0]);
							}
						}
						else
						{
							// A New range is dropped from the list; a saved range stays in it but
							// is marked Deleted.
							if (iterator.Status == StatusEnum.New)
							{
								Remove (iterator);
							}
							else
							{
								iterator.Status = StatusEnum.Deleted;
							}
						}
					}
					else if (iterator.Contains(newExistingUsableDateRange) 
						&& iterator.StartDate != newExistingUsableDateRange.StartDate
						&& iterator.EndDate != newExistingUsableDateRange.EndDate)
					{
						// The existing range strictly contains the new one with neither edge
						// shared, so it is split. Around a new range of days 10 to 15, an existing
						// range of days 1 to 30 is cut to end at day 9 23:59, and a copy covers
						// day 16 to day 30.
						DateTime newEndDateTime = newExistingUsableDateRange.StartDate.Date.AddMinutes(-1);
						DateTime splitStartDateTime = newExistingUsableDateRange.EndDate.Date.AddDays(1);
						DateTime splitEndDateTime = iterator.EndDate;

						// The shortened part must still reach the last-used date; otherwise the
						// split is refused and neither half is changed.
						if (iterator.IsUsed && newEndDateTime < iterator.LastUsedDate)
						{
							validationErrors.Add 
								(string.Format 
									(MSG_EXCEPT_FORMAT_END_DATE_BEFORE_LAST_USED_DATE, entityName, iterator.StartDateAttribute, 
									iterator.LastUsedDateAttribute));
							if (!dryRun)
							{
								throw new ApplicationException (validationErrors[0]);
							}
						}
						else
						{
							// Set end date of the existing year/term containing the new year/term to be just before the new year/term.
							iterator.EndDate = newEndDateTime;
							if (iterator.Status == StatusEnum.Unchanged)
							{
								iterator.Status = StatusEnum.Updated;
							}

							// Add a new year/term representing the second half of the previously containing but shortened year/term.
							AbstractUsableDateRange splitYearTermConfiguration = newExistingUsableDateRange.NewInstance();
							splitYearTermConfiguration.StartDateAttribute.MinValue = iterator.StartDateAttribute.MinValue;
							splitYearTermConfiguration.StartDateAttribute.MaxValue = iterator.StartDateAttribute.MaxValue;
							splitYearTermConfiguration.StartDate = splitStartDateTime;
							splitYearTermConfiguration.EndDateAttribute.MinValue = iterator.EndDateAttribute.MinValue;
							splitYearTermConfiguration.EndDateAttribute.MaxValue = iterator.EndDateAttribute.MaxValue;
							splitYearTermConfiguration.EndDate = splitEndDateTime;
							splitYearTermConfiguration.LastUsedDateAttribute.IsNull = true;
							splitYearTermConfiguration.Status = StatusEnum.New;
							splitYearTermConfiguration.AssignTypeSpecific(iterator);
							this.Add (splitYearTermConfiguration);
						}
					}
					else if (iterator.Intersects(newExistingUsableDateRange) && iterator.StartDate < newExistingUsableDateRange.StartDate)
					{
						// The existing range overlaps the start of the new one, so it is cut to
						// end one minute before the new start; a new start on day 10 gives an end
						// of day 9 23:59.
						DateTime newEndDateTime = newExistingUsableDateRange.StartDate.Date.AddMinutes(-1);

						if (iterator.IsUsed && newEndDateTime < iterator.LastUsedDate)
						{
							validationErrors.Add 
								(string.Format 
									(MSG_EXCEPT_FORMAT_END_DATE_BEFORE_LAST_USED_DATE, entityName, iterator.StartDateAttribute, 
									iterator.LastUsedDateAttribute));
							if (!dryRun)
							{
								throw new ApplicationException (validationErrors[0]);
							}
						}
						else
						{
							iterator.EndDate = newEndDateTime;
							if (iterator.Status == StatusEnum.Unchanged)
							{
								iterator.Status = StatusEnum.Updated;
							}
						}

					} 
					else if (iterator.Intersects(newExistingUsableDateRange) && iterator.EndDate > newExistingUsableDateRange.EndDate)
					{
						// The existing range overlaps the end of the new one, so it is moved to
						// start the day after the new end; any used range refuses this, whatever
						// its last-used date.
						DateTime newStartDateTime = newExistingUsableDateRange.EndDate.Date.AddDays(1);

						if (iterator.IsUsed)
						{
							validationErrors.Add 
								(string.Format 
									(MSG_EXCEPT_FORMAT_START_DATE_EVER_USED, entityName, iterator.StartDateAttribute, 
									iterator.LastUsedDateAttribute));
							if (!dryRun)
							{
								throw new ApplicationException (validationErrors[0]);
							}
						}
						else
						{
							iterator.StartDate = newStartDateTime;
							if (iterator.Status == StatusEnum.Unchanged)
							{
								iterator.Status = StatusEnum.Updated;
							}
						}
					}
					else if (!newExistingUsableDateRangeIsNew && iterator.Preceeds(newExistingUsableDateRangePreviousDateRange)
						&& newExistingUsableDateRange.StartDate > newExistingUsableDateRangePreviousDateRange.StartDate)
					{
						// An updated range whose start moved later: the range that preceded its
						// old dates is extended to end one minute before the new start.
						DateTime newEndDateTime = newExistingUsableDateRange.StartDate.Date.AddMinutes(-1);

						iterator.EndDate = newEndDateTime;
						if (iterator.Status == StatusEnum.Unchanged)
						{
							iterator.Status = StatusEnum.Updated;
						}
					}
					else if (!newExistingUsableDateRangeIsNew && iterator.Succeeds(newExistingUsableDateRangePreviousDateRange)
						&& newExistingUsableDateRange.EndDate < newExistingUsableDateRangePreviousDateRange.EndDate)
					{
						// An updated range whose end moved earlier: the range that followed its
						// old dates is moved to start the day after the new end, unless that range
						// has been used.
						DateTime newStartDateTime = newExistingUsableDateRange.EndDate.Date.AddDays(1);
							
						if (iterator.IsUsed)
						{
							validationErrors.Add 
								(string.Format 
								(MSG_EXCEPT_FORMAT_START_DATE_EVER_USED, entityName, iterator.StartDateAttribute, 
								iterator.LastUsedDateAttribute));
							if (!dryRun)
							{
								throw new ApplicationException (validationErrors[0]);
							}
						}
						else
						{
							iterator.StartDate = newStartDateTime;
							if (iterator.Status == StatusEnum.Unchanged)
							{
								iterator.Status = StatusEnum.Updated;
							}
						}
					}
				}
			}

			// Errors are joined one per line; an empty string together with true means every
			// change was allowed.
			errors = string.Join (Environment.NewLine, validationErrors.ToArray());
			return validationErrors.Count == 0;
		}

		/// <summary>
		/// Before a range goes, the first undeleted range in list order that precedes it takes over
		/// its end date. The range itself is neither removed nor marked here. It must be in the
		/// list, must have valid dates and must never have been used.
		/// </summary>
		public void ConsequentialChangesDelete(AbstractUsableDateRange existingUsableDateRange, string entityName)
		{
			if (existingUsableDateRange == null)
			{
				throw new ArgumentNullException ("existingUsableDateRange");
			}

			if (!this.Value.Contains(existingUsableDateRange))
			{
				throw new ArgumentException (string.Format(MSG_EXCEPT_FORMAT_DELETE_NOT_IN_COLLECTION, entityName), "existingUsableDateRange");
			}

			if (!existingUsableDateRange.DatesValid())
			{
				throw new ArgumentException (string.Format(MSG_EXCEPT_FORMAT_DATE_RANGE_INVALID, entityName), "existingUsableDateRange");
			}

			if (existingUsableDateRange.IsUsed)
			{
				throw new ArgumentException 
					(string.Format(MSG_EXCEPT_FORMAT_DELETE_EVER_USED, entityName), "existingUsableDateRange");
			}
			
			foreach (AbstractUsableDateRange iterator in this.Value)
			{
				if (iterator.Status != StatusEnum.Deleted 
					&& iterator.DateRangeID != existingUsableDateRange.DateRangeID
					&& iterator.Preceeds(existingUsableDateRange))
				{
					iterator.EndDate = existingUsableDateRange.EndDate;
					// Only the first match is changed, and its status becomes Updated only if it
					// was Unchanged, so New or Updated ranges keep their status.
					if (iterator.Status != StatusEnum.Unchanged)
						break;
					iterator.Status = StatusEnum.Updated;
					break;
				}
			}
		}

		public override string ToString()
		{
			// Shown by DebuggerDisplay, comparing the current item count with the previous one.
			return string.Format ("Count = {0}, PreviousCount = {1}", Value.Count, PreviousValue.Count);
		}
	}
}
