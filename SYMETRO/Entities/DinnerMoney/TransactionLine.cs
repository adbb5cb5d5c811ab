using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Represents a row from the TransactionLine or  p TransactionLine view.</summary>
	[DebuggerDisplay("FinancialTransactionID={financialTransactionID}, PersonID={personID}, LineAmount={lineAmount}, DisplayOrder={displayOrder}")]
	public class TransactionLine : StudentEmployeeSummary, IAttributeItemEntity
	{
		/// <summary>Name used on screens and reports. This class represents multiple screen labels but this is an
		/// abstraction to ensure consistency in error messages.</summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Line");

		#region Fields (6)

		/// <summary>The error validation message generated from the LineAmount validation delegate method.</summary>
		public const string VALIDATION_ERROR_MSG_BALANCE_TRANSFER_AMOUNT = "Amount cannot be 0.00";

		/// <summary>The FinancialTransaction database id.</summary>
		protected readonly IntegerAttribute financialTransactionID = new IntegerAttribute(InformationDomainEnum.NoInformation);
		/// <summary>The amount account holder is to be debited by.</summary>
		protected readonly DoubleAttribute lineAmount = new DoubleAttribute(-999999.99, 999999.99, 2,	InformationDomainEnum.NoInformation);
		/// <summary>The rank or order of display for the record.</summary>
		protected readonly IntegerAttribute displayOrder = new IntegerAttribute(0, short.MaxValue,	InformationDomainEnum.NoInformation);
		/// <summary>Status of record.</summary>
		protected StatusEnum status = StatusEnum.Unchanged;

		#endregion Fields

		#region Constructors (4)

		/// <summary>Initializes a new instance of the TransactionLine class.</summary>
		/// <exception cref="ArgumentOutOfRangeException">If discriminator of database field is invalid.</exception>
		/// <param name="discriminator">What type is this - Student or Employee.</param>
		/// <param name="domain">Restricts user queries.</param>
		public TransactionLine(DiscriminatorEnum discriminator, InformationDomainEnum domain)		: base(discriminator)
		{
			// Every attribute gets the caller's domain; the field initialisers above use
			// NoInformation only as a placeholder until this point.
			financialTransactionID.InformationDomain = domain;
			lineAmount.InformationDomain = domain;
			displayOrder.InformationDomain = domain;
			// A line built in memory starts as New; doPopulate resets this to Unchanged when the
			// line comes from a database row.
			status = StatusEnum.New;
		}

		/// <summary>Initializes a new instance of the TransactionLine class.</summary>
		/// <exception cref="ArgumentNullException">If argument summary is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If discriminator of database field is invalid.</exception>
		/// <param name="summary">Initialization is to be based from this summary.</param>
		/// <param name="discriminator">What type is this - Student or Employee.</param>
		/// <param name="domain">Restricts user queries.</param>
		public TransactionLine(StudentEmployeeSummary summary, DiscriminatorEnum discriminator, InformationDomainEnum domain) : this(discriminator, domain)
		{
			// Copies only the person summary fields; the line's own attributes keep their defaults
			// and the status stays New.
			base.Assign(summary);
		}

		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If discriminator of database field is invalid.</exception>
		/// <param name="dataRow">DataRow that is to populate instance.</param>
		/// <param name="domain">Restricts user queries.</param>
		public TransactionLine(DataRow dataRow, InformationDomainEnum domain) : this(DiscriminatorEnum.Unknown, domain)
		{
			// Populate runs after the chained constructor has set status to New, so doPopulate's
			// reset to Unchanged is what a loaded row ends with.
			base.Populate(dataRow);
		}

		/// <exception cref="ArgumentNullException"><paramref name="that"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If discriminator of database field is invalid.</exception>
		/// <param name="that">Instance to assign from.</param>
		/// <param name="domain">Restricts user queries.</param>
		public TransactionLine(TransactionLine that, InformationDomainEnum domain) : this(that.Discriminator, domain)
		{
			// The copy takes its discriminator from the source, but its information domain comes
			// from the domain argument, not from the source.
			Assign(that);
		}

		#endregion Constructors

		#region Methods (13)

		#region Public Methods (13)

		/// <exception cref="ArgumentNullException">If argument that is null.</exception>
		/// <exception cref="InformationDomainMismatchException">Thrown when Information Domains don't agree.</exception>
		public void Assign(TransactionLine that)
		{
			if (that == null)
			{
				throw new ArgumentNullException("that");
			}

			// Base fields are copied first, so a null or mismatched summary throws before any line
			// attribute is overwritten.
			base.Assign(that);

			financialTransactionID.Value = that.financialTransactionID.Value;
			// IsNull is copied after Value because setting Value may clear the null flag;
			// reversing these would turn a null source into a non-null copy.
			financialTransactionID.IsNull = that.financialTransactionID.IsNull;
			lineAmount.Value = that.lineAmount.Value;
			lineAmount.IsNull = that.lineAmount.IsNull;
			// The zero-amount rule travels with the copy, so a copied line keeps rejecting 0.00 if
			// its source did.
			if (that.lineAmount.ValidationDelegate != null && that.lineAmount.ValidationDelegate.Target == that)
			{
				lineAmount.ValidationDelegate = lineAmount_ValidationDelegate;
			}
			else
			{
				lineAmount.ValidationDelegate = that.lineAmount.ValidationDelegate;
			}
			displayOrder.Value = that.displayOrder.Value;
			displayOrder.IsNull = that.displayOrder.IsNull;
			// Status is copied as stored, without going through the Status getter, so a source
			// with unsaved edits but a stored Unchanged status is copied as Unchanged.
			status = that.status;
		}

		/// <summary>Sets a validation delegate on LineAmount to prevent zero values being accepted.</summary>
		/// <remarks>This should ONLY be used when balancing is enabled and AT LEAST 2 records are checked.  If this was
		/// applied to 1 record, a validation error would incorrectly prevent a save of 0.00 amounts.</remarks>
		public void ZeroLineAmountConsideredInvalid()
		{
			// Once attached, the delegate stays; nothing in this class removes it, so later Valid
			// calls keep rejecting 0.00.
			lineAmount.ValidationDelegate = lineAmount_ValidationDelegate;
		}

		/// <see cref="ZeroLineAmountConsideredInvalid"/>
		private bool lineAmount_ValidationDelegate()
		{
			// This is an exact comparison; lineAmount keeps 2 decimal places, so a value such as
			// 0.004 rounds to 0 only once it is assigned through the setter.
			if (lineAmount.Value == 0)
			{
				lineAmount.ValidationFailureDescription = VALIDATION_ERROR_MSG_BALANCE_TRANSFER_AMOUNT;
				return false;
			}

			return true;
		}

		#endregion Public Methods
		#endregion Methods
		#region Properties (6)

		#region Public Properties (6)

		/// <summary>Gets the FinancialTransactionID attribute.</summary>
		public IntegerAttribute FinancialTransactionIDAttribute
		{
			[DebuggerStepThrough]
			get { return this.financialTransactionID; }
		}

		/// <summary>Gets the LineAmount attribute.</summary>
		public DoubleAttribute LineAmountAttribute
		{
			[DebuggerStepThrough]
			get { return this.lineAmount; }
		}

		/// <summary>Gets the DisplayOrder attribute.</summary>
		public IntegerAttribute DisplayOrderAttribute
		{
			[DebuggerStepThrough]
			get { return this.displayOrder; }
		}

		/// <summary>Gets the FinancialTransaction database id.</summary>
		public int FinancialTransactionID
		{
			[DebuggerStepThrough]
			get { return this.financialTransactionID.Value; }
		}

		/// <summary>Gets and sets the LineAmount.</summary>
		public Double LineAmount
		{
			[DebuggerStepThrough]
			get { return lineAmount.Value; }
			[DebuggerStepThrough]
			set { lineAmount.Value = value; }
		}

		/// <summary>Gets and sets the DisplayOrder.</summary>
		public Int32 DisplayOrder
		{
			[DebuggerStepThrough]
			get { return displayOrder.Value; }
			[DebuggerStepThrough]
			set { displayOrder.Value = value; }
		}



		/// <summary>Status of record.</summary>
		public StatusEnum Status
		{
			[DebuggerStepThrough]
			get
			{
				// Unchanged is promoted to Updated lazily on first read after an edit, and never
				// goes back by itself; only UndoChanges, doPopulate or the setter reset it.
				if (status == StatusEnum.Unchanged)
				{
					if (this.Changed())
					{
						status = StatusEnum.Updated;
					}
				}
				return this.status;
			}
			[DebuggerStepThrough]
			set	{ this.status = value; }
		}

		#endregion Public Properties
		#endregion Properties

		#region Protected Methods (4)

		/// <summary>Populate a record.</summary>
		/// <exception cref="ArgumentNullException">If parameter <paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">The record to populate the object with.</param>
		protected override void doPopulate(DataRow dataRow)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}

			base.doPopulate(dataRow);
			SqlBinding.BindAttribute(dataRow, "financial_transaction_id", financialTransactionID);
			SqlBinding.BindAttribute(dataRow, "line_amount", lineAmount);
			SqlBinding.BindAttribute(dataRow, "display_order", displayOrder);

			// Freshly loaded rows count as unchanged even though the constructor chain set New.
			status = StatusEnum.Unchanged;
		}

		/// <summary>Overridden empty method for set the derived classes information domain.</summary>
		protected override void setInformationDomain()
		{
		}

		#endregion Protected Methods
		#region Public Methods (13)

		/// <summary>Build and Append an xml element of the TransactionLine record.</summary>
		/// <param name="xmlParameter">Xml parameter to append element to. If Status is Unchanged, function returns without updating parameter with any data.</param>
		public void BuildTransactionLineSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// if status is unchanged, do not save
			if (this.Status == StatusEnum.Unchanged)
			{
				// Reading Status here may promote Unchanged to Updated, so edited lines are
				// written even if nobody set Status explicitly.
				return;
			}

			// Assigning the value back forces the attribute to round to 2 places before it is
			// written, for example 1.005 is stored as the rounded value rather than the raw
			// double.
			this.LineAmount = this.LineAmount; // Set to cause value rounding.
			// The order of values must match GetSaveXMLColumnNames exactly; the status is sent as
			// its byte value.
			xmlParameter.AppendData(
				financialTransactionID,
				personID,
				discriminatorAsChar,
				lineAmount,
				displayOrder,
				(byte)status
			);
		}

		/// <summary>Project column names.</summary>
		/// <returns>All column names being persisted by saves.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// Keep this list in the same order and count as the AppendData call in
			// BuildTransactionLineSaveXML.
			return new string[6] { 
				"financial_transaction_id", "person_id", "discriminator",
				"line_amount", "display_order", "status"
				
			};
		}

		// <see cref="AbstractActionDelegates.Valid()"/>
		public override bool Valid()
		{
			// Errors are cleared first so that a second call does not keep errors from an earlier
			// run.
			ValidationErrors.Clear();

			AbstractAttribute.Valid(this, ValidationErrors);

			return ValidationErrors.Count == 0;
		}

		/// <summary>Reverts the LineAmount to the value it had when the TransactionLine class was created.</summary>
		/// <exception cref="InformationException">If record is Deleted.</exception> 
		/// <seealso cref="doUndoChanges"/>
		public override void UndoChanges()
		{
			base.UndoChanges();
			// The base undo restores values but not status, so status is reset here; otherwise a
			// line stays Updated or New after an undo.
			status = StatusEnum.Unchanged;
		}

		#endregion Public Methods

		// <see cref="IAttributeItemEntity.GetAttribute"/>
		public AbstractAttribute GetAttribute(string fieldName)
		{
			AbstractAttribute attribute = null;

			// Only "Attribute0" is mapped; any other name returns null.
			if (fieldName == "Attribute0")
			{
				attribute = this.lineAmount;
			}

			return attribute;
		}

	} // TransactionLine

	/// <summary>Collection of TransactionLine classes.</summary>
	[DebuggerDisplay("Count={Count}")]
	public class TransactionLines : List<TransactionLine>, IValidateable
	{
		/// <summary>Name used on screens and reports. This class represents multiple screen labels but this is an
		/// abstraction to ensure consistency in error messages.</summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Lines");

		#region Fields (1)

		/// <summary>Results of last validation.</summary>
		public ValidationErrors ValidationErrors = new ValidationErrors();

		#endregion Fields

		#region Constructors (2)

		/// <summary>Initializes an empty instance of the TransactionLines class.</summary>
		public TransactionLines()
		{
		}

		/// <summary>Initializes an instance of the TransactionLines class, and populates from a database DataTable.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataTable"/> is <c>null</c>.</exception>
		/// <param name="dataTable">Database records to populate collection with.</param>
		/// <param name="domain">Database InformationDomain.</param>
		public TransactionLines(DataTable dataTable, InformationDomainEnum domain)
			: this()
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new TransactionLine(dataRow, domain));
			}
		}

		#endregion Constructors

		#region Methods (16)

		#region Public Methods (16)

		/// <summary>Populates the collection from a parent dataRow.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> or 
		/// <paramref name="dataRelation"/> are <c>null</c>.</exception>
		/// <param name="dataRow">Row to extract the detail records for.</param>
		/// <param name="dataRelation">Relationship to use to extract detail records.</param>
		/// <param name="domain">Database Information Domain</param>
		public void Populate(DataRow dataRow, DataRelation dataRelation, InformationDomainEnum domain)
		{
			if (dataRow == null)
			{
				throw new ArgumentNullException("dataRow");
			}

			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			// Any existing lines, including unsaved New ones, are dropped before reloading from
			// the child rows.
			Clear();

			foreach (DataRow childDataRow in dataRow.GetChildRows(dataRelation))
			{
				Add(new TransactionLine(childDataRow, domain));
			}

			// Loaded lines must not look edited, or Changed would report true right after a load.
			ClearChangeFlags();
		}

		/// <summary>Populates the collection from a parent dataRow.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataTable"/> is <c>null</c>.</exception>
		/// <param name="dataTable">Row to extract the detail records for.</param>
		/// <param name="financialTransactionID">The parent's FinancialTransactionID that all lines will be assigned.</param>
		/// <param name="displayOrder">Simply records the start, caller already used this value, and will need access to the last-used when this function returns.</param>
		/// <param name="domain">Database Information Domain</param>
		public void PopulateRelation(DataTable dataTable, int financialTransactionID, int displayOrder, InformationDomainEnum domain)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}

			// One attribute is reused for every row only to read person_id before deciding whether
			// to build a line.
			IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.NoInformation);
			foreach (DataRow dataRow in dataTable.Rows)
			{
				// bind the person id
				SqlBinding.BindAttribute(dataRow, "person_id", personID);

				// only add the person id to the transaction line if the line does NOT already exist
				if (!ExistsByPersonID(personID.Value))
				{
					TransactionLine transactionLine = new TransactionLine(dataRow, domain);
					transactionLine.FinancialTransactionIDAttribute.Value = financialTransactionID;
					transactionLine.Status = StatusEnum.New;
					// Pre-increment: passing 5 gives the first new line 6, the next 7. The
					// parameter is passed by value, so the caller cannot read the last number used
					// from it and must call GetLastDisplayOrder instead.
					transactionLine.DisplayOrder = ++displayOrder;
					// Change flags are cleared after the edits above so that only the explicit New
					// status marks the line for saving.
					transactionLine.ClearChangeFlags();
					this.Add(transactionLine);
				}
			}
		}

		/// <summary>Get the count of how many lines have a LineAmount > 0.</summary>
		/// <returns>The count.</returns>
		public int GetAllocateesCount()
		{
			int allocateesCount = 0;
			foreach (TransactionLine transactionLine in this)
			{
				// Only strictly positive amounts count; zero, negative, null and deleted lines are
				// excluded.
				if (transactionLine.Status != StatusEnum.Deleted && !transactionLine.LineAmountAttribute.IsNull && transactionLine.LineAmount > 0)
				{
					allocateesCount++;
				}
			}
			return allocateesCount;
		}

		/// <summary>Gets the DiscriminatorListEnum depending on each instance's discriminator.</summary>
		/// <returns>DiscriminatorListEnum</returns>
		public DiscriminatorListEnum GetDiscriminator()
		{
			// An empty collection reports Unknown rather than Mixed.
			if (Count == 0)
			{
				return DiscriminatorListEnum.Unknown;
			}

			int studentCount = 0;
			int employeeCount = 0;
			int unknownCount = 0;

			// count up each type
			foreach (TransactionLine line in this)
			{
				if (line.Discriminator == DiscriminatorEnum.Student)
				{
					studentCount++;
				}
				else if (line.Discriminator == DiscriminatorEnum.Employee)
				{
					employeeCount++;
				}
				else
				{
					unknownCount++;
				}
			}

			// return discriminator based on the counts
			return (Count == studentCount) ? DiscriminatorListEnum.Student :
				(Count == employeeCount) ? DiscriminatorListEnum.Employee :
				(Count == unknownCount) ? DiscriminatorListEnum.Unknown : DiscriminatorListEnum.Mixed;
		}

		/// <summary>Searches for an object with the specified personID.</summary>
		/// <param name="personID">PersonID of object being searched for.</param>
		/// <returns>The object with the PersonID, or null if one does not exist.</returns>
		public TransactionLine ItemByPersonID(int personID)
		{
			foreach (TransactionLine item in this)
			{
				// Returns the first match only; deleted lines are still searched.
				if (item.PersonID == personID)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>Searches for an object with the specified displayOrder.</summary>
		/// <param name="displayOrder">displayOrder of object being searched for.</param>
		/// <returns>The object with the displayOrder, or null if one does not exist.</returns>
		public TransactionLine ItemByDisplayOrder(int displayOrder)
		{
			foreach (TransactionLine item in this)
			{
				if (item.DisplayOrder == displayOrder)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>Determines if an object exists and has the same person id.</summary>
		/// <returns>true if an item exists, else false.</returns>
		public bool ExistsByPersonID(int personID)
		{
			return (this.ItemByPersonID(personID) != null);
		}

		/// <summary>Finds the sum of all individual LineAmounts.</summary>
		/// <returns>The sum of the LineAmounts that are not NULL and not Deleted.</returns>
		public double SumOfLineAmounts()
		{
			double sum = 0d;
			foreach (TransactionLine transactionLine in this)
			{
				if (transactionLine.Status != StatusEnum.Deleted && !transactionLine.LineAmountAttribute.IsNull)
				{
					sum += transactionLine.LineAmount;
				}
			}
			return sum;
		}

		/// <summary>Gets the last used display order.</summary>
		/// <returns>The last display order.</returns>
		public int GetLastDisplayOrder()
		{
			// Starts at 0, so an empty list returns 0 and the first new line after it gets 1.
			int lastDisplayOrder = 0;
			foreach (TransactionLine transactionLine in this)
			{
				if (transactionLine.DisplayOrder > lastDisplayOrder)
				{
					lastDisplayOrder = transactionLine.DisplayOrder;
				}
			}
			return lastDisplayOrder;
		}

		/// <summary>Assigns one collection to another.</summary>
		/// <exception cref="ArgumentNullException">If argument is null.</exception>
		/// <param name="that">Collection to assign values from.</param>
		public void Assign(TransactionLines that)
		{
			if (that == null)
			{
				throw new ArgumentNullException("that");
			}

			// Lines are matched by person ID. Matched lines are removed from that, so the argument
			// collection is changed by this call.
			foreach (TransactionLine lhTransactionLine in this)
			{
				TransactionLine rhTransactionLine = that.ItemByPersonID(lhTransactionLine.PersonID);
				if (rhTransactionLine != null)
				{
					lhTransactionLine.Assign(rhTransactionLine);
					// Removing from that is allowed because the loop runs over this collection and
					// not over that.
					that.Remove(rhTransactionLine);
				}
			}

			// Lines left in that have no matching person here and are added as copies, taking the
			// domain from each source line's FinancialTransactionID attribute.
			foreach (TransactionLine rhTransactionLine in that)
			{
				TransactionLine lhTransactionLine = new TransactionLine(rhTransactionLine, rhTransactionLine.FinancialTransactionIDAttribute.InformationDomain);
				Add(lhTransactionLine);
			}
		}

		/// <summary>Validates the collection - validates each member.</summary>
		/// <returns>true if collection is valid, else false.</returns>
		public bool Valid()
		{
			this.ValidationErrors.Clear();

			foreach (TransactionLine transactionLine in this)
			{
				if (!transactionLine.Valid())
				{
					// Only the first error of each invalid line is kept, so a line with several
					// failures adds one entry.
					this.ValidationErrors.Add(transactionLine.ValidationErrors.Item(0));
				}
			}

			// Return True if no errors
			return (ValidationErrors.Count == 0);
		}

		/// <summary>Has the object been changed since instantiated or last saved.</summary>
		/// <returns>true if changed, else false.</returns>
		public bool Changed()
		{
			foreach (TransactionLine transactionLine in this)
			{
				if (transactionLine.Changed())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Clears any change flags in the collection.</summary>
		public void ClearChangeFlags()
		{
			foreach (TransactionLine transactionLine in this)
			{
				transactionLine.ClearChangeFlags();
			}
		}

		/// <summary>Undo all changes made to the collection.</summary>
		public void UndoChanges()
		{
			List<TransactionLine> itemsToRemove = new List<TransactionLine>();
			foreach (TransactionLine transactionLine in this)
			{
				// New lines have no stored version to return to, so they are removed; all other
				// lines revert their values.
				if (transactionLine.Status == StatusEnum.New)
				{
					itemsToRemove.Add(transactionLine);
				}
				else
				{
					transactionLine.UndoChanges();
				}
			}

			// Removal happens after the loop because removing from a List while enumerating it
			// throws.
			foreach (TransactionLine transactionLine in itemsToRemove)
			{
				base.Remove(transactionLine);
			}
		}

		/// <summary>Build and Append an xml element of the TransactionLine record.</summary>
		/// <param name="xmlParameter">Xml parameter to append element to.</param>
		public void BuildTransactionLinesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			foreach (TransactionLine transactionLine in this)
			{
				// Each line decides for itself; lines whose status is Unchanged add nothing.
				transactionLine.BuildTransactionLineSaveXML(xmlParameter);
			}
		}

		/// <summary>Updates TransactionLines that could be considered unconfirmed resaves.</summary>
		public void UpdateUnconfirmedResaves()
		{
			foreach (TransactionLine transactionLine in this)
			{
				// Non-null, non-zero amounts on Unchanged lines are marked Updated so the next
				// save writes them again; null or 0.00 amounts are left as they are.
				if (!transactionLine.LineAmountAttribute.IsNull)
				{
					if (transactionLine.LineAmountAttribute.Value != 0d)
					{
						if (transactionLine.Status == StatusEnum.Unchanged)
						{
							transactionLine.Status = StatusEnum.Updated;
						}
					}
				}
			}
		}

		#endregion Public Methods
		#endregion Methods
	}
}
