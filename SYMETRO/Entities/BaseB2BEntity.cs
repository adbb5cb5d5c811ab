using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A record of the B2B (payroll) exchange for one employee: an incoming (suspense) record or an
	/// outgoing (export) one. Its ID is read from bb_per_suspense_NAME_id or bb_per_export_NAME_id
	/// (NAME is the kind of record), the local record it stands for from p7_id, its message state
	/// from bb_per_queue_message_type_id, its change state from status and the user's comment
	/// from comment. The user's action on it is held until the record is loaded again.
	/// </summary>
	public abstract class BaseB2BEntity
	{
		private readonly bool isSuspense;
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Personnel);
		private IntegerAttribute p7Id = new IntegerAttribute(InformationDomainEnum.Personnel);
		private StringAttribute comment = new StringAttribute(InformationDomainEnum.Personnel);
		private IntegerAttribute messageState = new IntegerAttribute(InformationDomainEnum.Personnel);
		private B2BEntityStateEnum state = B2BEntityStateEnum.Undefined;
		private UserActionEnum userActionEnum = UserActionEnum.NoChange;
		private bool copyProcessingDataFromEmp;

		/// <param name="isSuspense">true for an incoming (suspense) record, false for an outgoing one.</param>
		protected BaseB2BEntity(bool isSuspense)
		{
			this.isSuspense = isSuspense;
		}

		/// <summary>The kind of record, as its ID column names it (e.g. contract_scale).</summary>
		protected abstract string RecordName { get; }

		public virtual void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, (isSuspense ? "bb_per_suspense_" : "bb_per_export_") + RecordName + "_id", id);
			SqlBinding.BindAttribute(row, "p7_id", p7Id);
			SqlBinding.BindAttribute(row, "comment", comment);
			SqlBinding.BindAttribute(row, "bb_per_queue_message_type_id", messageState);
			if (row.Table.Columns.Contains("status"))
			{
				state = B2BEntityUtilities.ConvertStringToState(row["status"] as string);
			}
			userActionEnum = UserActionEnum.NoChange;
		}

		public int ID
		{
			get { return id.Value; }
		}

		/// <summary>The local (P7) record this one stands for; null when it is not matched.</summary>
		public IntegerAttribute P7IdAttribute
		{
			get { return p7Id; }
		}

		public int P7Id
		{
			get { return p7Id.Value; }
		}

		public StringAttribute CommentAttribute
		{
			get { return comment; }
		}

		public string Comment
		{
			get { return comment.Value; }
			set { comment.Value = value; }
		}

		public UserActionEnum UserActionEnum
		{
			get { return userActionEnum; }
			set { userActionEnum = value; }
		}

		/// <summary>The state of an incoming record's message.</summary>
		public B2BSuspenseMessageStateEnum SuspenseState
		{
			get { return (B2BSuspenseMessageStateEnum)messageState.Value; }
		}

		/// <summary>The state of an outgoing record's queued message.</summary>
		public B2BExportMessageStateEnum ExportState
		{
			get { return (B2BExportMessageStateEnum)messageState.Value; }
		}

		/// <summary>
		/// The state the user's action gives an outgoing record's message: authorised (Update,
		/// Create) it goes as it is queued, rejected (Deleted, Delete) it is deleted, and with no
		/// action it stays unsent.
		/// </summary>
		public B2BExportMessageStateEnum SelectedExportState
		{
			get
			{
				switch (userActionEnum)
				{
					case UserActionEnum.Update:
					case UserActionEnum.Create:
						return ExportState;
					case UserActionEnum.Deleted:
					case UserActionEnum.Delete:
						return B2BExportMessageStateEnum.Deleted;
					default:
						return B2BExportMessageStateEnum.Unchanged;
				}
			}
		}

		public B2BEntityStateEnum State
		{
			get { return state; }
		}

		/// <summary>Whether the payroll data is to be copied from the employee's own record.</summary>
		public bool CopyProcessingDataFromEmp
		{
			get { return copyProcessingDataFromEmp; }
			set { copyProcessingDataFromEmp = value; }
		}

		/// <summary>Whether the user acted on the incoming record.</summary>
		public virtual bool SuspenseChanged()
		{
			return userActionEnum != UserActionEnum.NoChange;
		}

		/// <summary>Whether the user acted on the outgoing record or changed its comment.</summary>
		public virtual bool ExportChanged()
		{
			return userActionEnum != UserActionEnum.NoChange || comment.Changed();
		}

		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// The payroll data a B2B record carries, each value bound from the column of its name.
	/// </summary>
	public abstract class B2BProcessingData
	{
		public abstract void Populate(DataRow row);

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// A B2B record with its payroll data.
	/// </summary>
	public abstract class B2BEntityWithData : BaseB2BEntity
	{
		protected B2BEntityWithData(bool isSuspense) : base(isSuspense)
		{
		}

		protected abstract B2BProcessingData Data { get; }

		public override void Populate(DataRow row)
		{
			base.Populate(row);
			Data.Populate(row);
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			Data.ClearChangeFlags();
		}
	}

	/// <summary>
	/// A B2B record belonging to one of the employee's contracts (a scale, allowance, role or
	/// suspension), which names the local contract (contract_id) and its payroll id
	/// (contract_external_id).
	/// </summary>
	public abstract class B2BContractRecord : B2BEntityWithData
	{
		private IntegerAttribute contractId = new IntegerAttribute(InformationDomainEnum.Personnel);
		private StringAttribute contractExternalId = new StringAttribute(InformationDomainEnum.Personnel);

		protected B2BContractRecord(bool isSuspense) : base(isSuspense)
		{
		}

		public override void Populate(DataRow row)
		{
			base.Populate(row);
			SqlBinding.BindAttribute(row, "contract_id", contractId);
			SqlBinding.BindAttribute(row, "contract_external_id", contractExternalId);
		}

		public int ContractId
		{
			get { return contractId.Value; }
		}

		public string ContractExternalId
		{
			get { return contractExternalId.Value; }
		}
	}

	/// <summary>
	/// The text form of a B2B record's change state, as its status column holds it.
	/// </summary>
	public sealed class B2BEntityUtilities
	{
		private B2BEntityUtilities()
		{
		}

		public static string ConvertStateToString(B2BEntityStateEnum state)
		{
			switch (state)
			{
				case B2BEntityStateEnum.New:
					return "NEW";
				case B2BEntityStateEnum.Unchanged:
					return "UNCHANGED";
				case B2BEntityStateEnum.Updated:
					return "UPDATED";
				case B2BEntityStateEnum.Deleted:
					return "DELETED";
				case B2BEntityStateEnum.STATE_TRAINING:
					return "TRAINING";
				default:
					return null;
			}
		}

		/// <summary>The state a status text stands for; no (or unknown) text is Undefined.</summary>
		public static B2BEntityStateEnum ConvertStringToState(string status)
		{
			foreach (B2BEntityStateEnum state in new B2BEntityStateEnum[] { B2BEntityStateEnum.New, B2BEntityStateEnum.Unchanged, B2BEntityStateEnum.Updated, B2BEntityStateEnum.Deleted, B2BEntityStateEnum.STATE_TRAINING })
			{
				if (string.Equals(ConvertStateToString(state), status == null ? null : status.Trim(), System.StringComparison.OrdinalIgnoreCase))
				{
					return state;
				}
			}
			return B2BEntityStateEnum.Undefined;
		}
	}
}
