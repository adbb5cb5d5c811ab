using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Represents a row from the TransactionType or S_TransactionType view or the system lookup.</summary>
	/// <remarks>A record from the TransactionType or S_TransactionType view is considered immutable but the system lookup
	/// is considered to be mutable.</remarks>
	public class TransactionType : AbstractSystemLookup
	{
		/// <summary>Name used on screens and reports. This class represents multiple screen labels but this is an
		/// abstraction to ensure consistency in error messages.</summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Transaction Type");

		#region Constants (2)

		/// <summary>
		/// Code strings compared against lookup values; the values must match the codes stored in
		/// the database.
		/// </summary>
		public const string PAYMENT_CODE = "P";
		public const string ADDITIONAL_TRANSACTION_CODE = "AT";

		#endregion Constants

		#region Constructors (2)

		/// <summary>Initializes a new instance of the TransactionType class.</summary>
		public TransactionType()
		{
		}

		/// <summary>Initializes a new instance of the TransactionType class.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">DataRow that is to populate instance.</param>
		public TransactionType(DataRow dataRow)
			: base(dataRow)
		{
		}

		#endregion Constructors

		#region Properties (3)

		/// <summary>Gets the TransactionTypeID attribute.</summary>
		public IntegerAttribute TransactionTypeIDAttribute
		{
			// The type ID is the base lookup's ID attribute; this property exposes it under its
			// own name only.
			get { return this.lookupValueID; }
		}

		/// <summary>Gets the TransactionTypeID.</summary>
		public int TransactionTypeID
		{
			get { return this.lookupValueID.Value; }
		}

		#endregion Properties

		#region Methods (1)

		#region Protected Methods (1)

		/// <summary>Overriden to return "transaction_type_id".</summary>
		internal override string LookupValueIDColumnName
		{
			// The base lookup uses this column name to read the ID from a row.
			get { return "transaction_type_id"; }
		}

		#endregion Internal methods

		#endregion
	}

	/// <summary>A collection of TransactionType instances.</summary>
	/// <remarks>A record from the TransactionType or S_TransactionType view is considered immutable but the system lookup
	/// is considered to be mutable.</remarks>
	public class TransactionTypes : AbstractCollection
	{
		/// <summary>Initializes a new (empty) instance of the TransactionTypes class.</summary>
		public TransactionTypes()
		{
		}

		/// <summary>Initializes a new instance of the TransactionTypes class.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataTable"/> is <c>null</c>.</exception>
		/// <param name="dataTable">DataTable to populate the collection with.</param>
		public TransactionTypes(DataTable dataTable)
			: this()
		{
			// Rows are added in table order with no duplicate check.
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new TransactionType(dataRow));
			}
		}
	}
}
