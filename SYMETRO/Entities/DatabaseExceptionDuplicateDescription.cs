using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Raised when another item with the same description already exists.
	/// </summary>
	public class DatabaseExceptionDuplicateDescription : DatabaseException
	{
		#region Constants
		/// <summary>
		/// Error message used when throwing a DatabaseExceptionDuplicateDescription.
		/// </summary>
		private const string MSG_EXCEPT_FORMAT_DUPLICATE_DESCRIPTION = "Another {{0}} with the description '{0}' already exists.";
		#endregion
		#region Instance Variables
		private string duplicatedDescription;
		#endregion
		#region Properties
		/// <summary>
		/// Get the description of the item that couldn't be added.
		/// </summary>
		/// <value>
        /// The description
		/// </value>
		public string DuplicatedDescription
		{
			get
			{
				return duplicatedDescription;
			}
		}
		#endregion
		#region Construction
		/// <summary>
		/// Constructs a new exception.
		/// </summary>
		/// <param name="errorParameters">The error parameters.</param>
		public DatabaseExceptionDuplicateDescription(string[] errorParameters)
		{
			// errorParameters must not be null; an empty array gives "<Unknown>" (label text) in
			// place of the duplicated description.
			duplicatedDescription = errorParameters.Length > 0 ? errorParameters[0] : "<" + Cache.UserInterfaceLabel("Unknown") + ">";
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
				// The doubled braces come out of Format as a literal {0}, e.g. 'Red' gives
				// "Another {0} with the description 'Red' already exists.", leaving a slot for the
				// item kind.
				return string.Format(MSG_EXCEPT_FORMAT_DUPLICATE_DESCRIPTION,duplicatedDescription);
			}
		}
		#endregion
		/// <summary>
		/// The Exception ID.
		/// </summary>
		public static int ExceptionID = 10001;
	}
}
