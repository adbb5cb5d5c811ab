/*
 * Holds a student contact for editing: both constructors fill the lookup and contact caches first,
 * and the second also stores the given contact, which the StudentContact property reads and
 * replaces.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Extends the base functionality of a process.
	/// </summary>
	public class EditStudentContactProcess: AbstractProcess
	{
		protected StudentContact studContact;
		
		//------------------
		public EditStudentContactProcess()
		{
			LookupCache.Populate();
			ContactCache.Populate();
		}
		//------------------
		public EditStudentContactProcess(StudentContact contact)
		{
			LookupCache.Populate();
			ContactCache.Populate();

			studContact = contact;
		}
		//------------------
		public StudentContact StudentContact
		{
			get
			{
				return studContact;
			}
			set
			{
				studContact = value;
			}
		}
	}
}
