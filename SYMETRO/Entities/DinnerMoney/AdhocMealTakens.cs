/*
 * Holds the ad hoc meal rows loaded from a data table and rolls up totals, change state,
 * validation and the save payload across them. New rows get negative temporary IDs from a static
 * counter shared by every list. Their display orders continue after the last loaded row's. A total
 * returns an empty string as soon as one row has an invalid value, and money totals are formatted
 * by the first row's received-amount attribute.
 */
using System.Diagnostics;
using System;
using System.Data;
using System.Collections.Generic;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney {

	[DebuggerDisplay("Count = {Count}")]
	public class AdhocMealTakens: List<AdhocMealTaken>, IValidateable {

		public ValidationErrors ValidationErrors = new ValidationErrors();

		private static int lastNewID;

		/// <summary>
		/// Taken from the last row in table order, not from the largest display order.
		/// </summary>
		private int lastDisplayOrder;

		public AdhocMealTakens(DataTable dataTable) {
			if (dataTable == null) {
				throw new ArgumentNullException("dataTable");
			}
			Capacity = dataTable.Rows.Count;
			foreach (DataRow dataRow in dataTable.Rows) {
				this.Add(new AdhocMealTaken(dataRow));
			}
			if (Count == 0) {
				lastDisplayOrder = 0;
			} else {
				lastDisplayOrder = this[Count - 1].DisplayOrder;
			}
		}

		/// <summary>
		/// Pre-decrement means the first call yields -1, then -2, and so on. Temporary IDs
		/// therefore stay negative and do not repeat while the process runs.
		/// </summary>
		private static int nextNewID {
			get {
				return --lastNewID;
			}
		}

		private int nextDisplayOrder {
			get {
				return ++lastDisplayOrder;
			}
		}

		/// <summary>
		/// Gives a new row its temporary ID and next display order. It does not add the row to the
		/// list.
		/// </summary>
		public void AssignIDs(AdhocMealTaken adhocMealTaken) {
			adhocMealTaken.AdhocMealTakenIDAttribute.Value = nextNewID;
			adhocMealTaken.DisplayOrderAttribute.Value = nextDisplayOrder;
		}

		/// <summary>
		/// Null quantities are skipped, but a single invalid quantity makes the whole total empty.
		/// The result is formatted with group separators.
		/// </summary>
		public string GetTotalQuantity() {
			int total = 0;
			foreach (AdhocMealTaken adhocMealTaken in this) {
				if (!adhocMealTaken.QuantityAttribute.Valid()) {
					return string.Empty;
				}
				if (!adhocMealTaken.QuantityAttribute.IsNull) {
					total += adhocMealTaken.Quantity;
				}
			}
			return total.ToString("#,0");
		}

		/// <summary>
		/// Checks only quantity validity, not charge. An empty list returns 0.00, since there is no
		/// row whose attribute can format the total.
		/// </summary>
		public string GetTotalAmountPayable() {
			double total = 0;
			foreach (AdhocMealTaken adhocMealTaken in this) {
				if (!adhocMealTaken.QuantityAttribute.Valid()) {
					return string.Empty;
				}
				if (!adhocMealTaken.QuantityAttribute.IsNull && !adhocMealTaken.ChargeAttribute.IsNull) {
					total += adhocMealTaken.Quantity * adhocMealTaken.Charge;
				}
			}
			if (this.Count == 0) {
				return total.ToString("0.00");
			}
			return this[0].AmountReceivedAttribute.ToFormattedString(total);
		}

		/// <summary>
		/// Unlike the other totals, this one adds each amount without first checking for null.
		/// </summary>
		public string GetTotalAmountReceived() {
			double total = 0;
			foreach (AdhocMealTaken adhocMealTaken in this) {
				if (!adhocMealTaken.AmountReceivedAttribute.Valid()) {
					return string.Empty;
				}
				total += adhocMealTaken.AmountReceived;
			}
			if (this.Count == 0) {
				return total.ToString("0.00");
			}
			return this[0].AmountReceivedAttribute.ToFormattedString(total);
		}

		/// <summary>
		/// Difference returns 0 for incomplete rows, so only complete rows can report a difference.
		/// </summary>
		public bool HasDifferences() {
			foreach(AdhocMealTaken adhocMealTaken in this) {
				if (adhocMealTaken.Difference != 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only changed rows are validated, so untouched rows are never reported. Each error
		/// message is prefixed with the row's meal type text.
		/// </summary>
		public bool Valid() {
			ValidationErrors.Clear();
			foreach (AdhocMealTaken adhocMealTaken in this) {
				if (adhocMealTaken.Changed() && !adhocMealTaken.Valid()) {
					string translatedErrorMessagePrefix = "Validation error for " + adhocMealTaken.AdhocMealTypeAttribute.ToString() + ": ";
					foreach (ValidationError validationError in adhocMealTaken.ValidationErrors) {
						ValidationErrors.Add(new ValidationError(translatedErrorMessagePrefix + validationError.Message, "", null));
					}
				}
			}
			return ValidationErrors.Count == 0;
		}

		public bool Changed() {
			foreach (AdhocMealTaken adhocMealTaken in this) {
				if (adhocMealTaken.Changed()) {
					return true;
				}
			}
			return false;
		}

		public void ClearChangeFlags() {
			foreach (AdhocMealTaken adhocMealTaken in this) {
				adhocMealTaken.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not shift rows still to be visited.
		/// </summary>
		public void UndoChanges() {
			for (int i = this.Count - 1; i >= 0; --i) {
				AdhocMealTaken adhocMealTaken = this[i];
				if (adhocMealTaken.Status == StatusEnum.New) {
					this.RemoveAt(i);
				} else {
					adhocMealTaken.UndoChanges();
				}
			}
		}
		
		/// <summary>
		/// Each row decides for itself whether to write, so unchanged rows add nothing.
		/// </summary>
		public string GetAdhocMealsSaveXMLContent() {
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (AdhocMealTaken adhocMealTaken in this) {
				adhocMealTaken.BuildXMLForSaving(xmlParameter);
			}
			return xmlParameter.XMLContent(AdhocMealTaken.GetSaveXMLColumnNames());
		}
	}
}
