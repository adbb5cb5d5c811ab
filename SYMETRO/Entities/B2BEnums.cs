namespace SYMETRO.Entities
{
	/// <summary>
	/// What the user chose to do with a B2B record: with an incoming (suspense) record, bring it in
	/// over the local record (Update), create a new local record from it (Create) or reject it
	/// (Deleted); with an outgoing record, authorise (Update, Create) or reject (Deleted, Delete)
	/// the queued change. NoChange (also written Unchanged) is no choice yet.
	/// </summary>
	public enum UserActionEnum
	{
		NoChange,
		Update,
		Create,
		Deleted,
		Delete,
		Unchanged = NoChange
	}

	/// <summary>
	/// The state of an incoming (suspense) B2B message, as the database holds it
	/// (bb_per_queue_message_type_id); the processes also send these numbers as the user's action.
	/// </summary>
	public enum B2BSuspenseMessageStateEnum
	{
		Original = 1,
		Inserted = 2,
		Modified = 3,
		Deleted = 4,
		Error = 5,
		NotImported = 6
	}

	/// <summary>
	/// The state of an outgoing (export) B2B message, as the database holds it
	/// (bb_per_queue_message_type_id): Unchanged is nothing queued to send.
	/// </summary>
	public enum B2BExportMessageStateEnum
	{
		Unchanged = 0,
		Inserted = 1,
		Modified = 2,
		Deleted = 3,
		CompletedProcessingWithErrors = 4,
		CeasedProcessing = 5
	}

	/// <summary>
	/// The change state of a B2B record (its "status" column) or of a processing rule. Undefined
	/// (also written STATE_NONE) is no B2B record at all; Unchanged is also written NoChange and
	/// UNCHANGED; STATE_TRAINING marks training data, which is not sent.
	/// </summary>
	public enum B2BEntityStateEnum
	{
		Undefined,
		New,
		Unchanged,
		Updated,
		Deleted,
		STATE_TRAINING,
		STATE_NONE = Undefined,
		NoChange = Unchanged,
		UNCHANGED = Unchanged
	}

	/// <summary>
	/// The states a suspense save gives a kind of record: Original, or Finished once a record of
	/// that kind is being deleted.
	/// </summary>
	public enum B2BContractState
	{
		Original,
		Finished
	}

	public enum B2BContractScaleState
	{
		Original,
		Finished
	}

	public enum B2BContractRoleState
	{
		Original,
		Finished
	}

	public enum B2BContractAllowanceState
	{
		Original,
		Finished
	}

	public enum B2BContractSuspensionState
	{
		Original,
		Finished
	}

	public enum B2BAbsenceState
	{
		Original,
		Finished
	}

	public enum B2BQualificationState
	{
		Original,
		Finished
	}
}
