/*
 * Pairs a student relationship with a contact: the constructor hands both to the base class, and
 * two getter-only properties return the inherited fields contact and studentRelationshipExt.
 */
using SYMETRO.Entities;
using SYMETRO.Processes;

namespace SYMETRO.Processes
{
	public sealed class EditContactStudent : EditContactStudentBase
	{
	
		#region Constructors

		public EditContactStudent( StudentRelationshipExt studentRelationshipExt, Contact contact ) : base( studentRelationshipExt , contact)
		{
		}

		#endregion // Constructors

		#region Properties

		public Contact Contact
		{
			get { return contact; }
		}

		public StudentRelationshipExt StudentRelationshipExt
		{
			get { return studentRelationshipExt; }
		}

		#endregion // Properties

	}
}
