using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// DatabaseExceptionDeleteInUse
	/// </summary>
	public class DatabaseExceptionDeleteInUse : DatabaseException
	{
		#region Constants
		/// <summary>
		/// Error message used when throwing DatabaseExceptionDeleteInUse.
		/// </summary>
		private const string MSG_EXCEPT_FORMAT_DELETE_IN_USE = "The {{0}} with the description '{0}' cannot be deleted as it is in use.";
		#endregion
		#region Instance Variables
		private string deletedDescription;
		#endregion
		#region Properties
		/// <summary>
		/// Get the description of the item that couldn't be deleted.
		/// </summary>
		/// <value>
        /// The description
		/// </value>
		public string DeletedDescription
		{
			get
			{
				return deletedDescription;
			}
		}
		#endregion
		#region Construction
		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionDeleteInUse(string[] errorParameters)
		{
			// errorParameters must not be null; an empty array gives "<Unknown>" (label text) in
			// place of the description.
			deletedDescription = errorParameters.Length > 0 ? errorParameters[0] : "<" + Cache.UserInterfaceLabel("Unknown") + ">";
		}
		#endregion
		#region Message
		/// <summary>
		/// Get the readable exception message.
		/// </summary>
		/// <value>
		/// The message.
		/// </value>
		public override string Message
		{
			get
			{
				// The doubled braces come out of Format as a literal {0}, e.g. description 'Maths'
				// gives "The {0} with the description 'Maths' cannot be deleted as it is in use.",
				// leaving a slot for the item kind.
				return string.Format(MSG_EXCEPT_FORMAT_DELETE_IN_USE,deletedDescription);
			}
		}
		#endregion

		/// <summary>
		/// The Exception ID.
		/// </summary>
		public static int ExceptionID = 10002;
	}
}
