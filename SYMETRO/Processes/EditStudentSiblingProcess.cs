/*
 * Holds the Sibling record being edited. Both constructors fill the lookup and person caches
 * first, and only the second also sets the sibling.
 */
namespace SYMETRO.Processes
{
using SYMETRO.Entities;

	//Base class for EditStudentSibling processes 

    public	class EditStudentSiblingProcess : AbstractProcess
	{
		#region Instance variables

		protected Sibling sibling;

		#endregion


		#region Constructors

		public EditStudentSiblingProcess()
		{
			LookupCache.Populate();
			PersonCache.Populate();
		}


        public EditStudentSiblingProcess(Sibling sibling)
        {
			LookupCache.Populate();
			PersonCache.Populate();
			this.sibling = sibling;
		}

		#endregion


		#region Properties

		public Sibling Sibling
		{
			get { return sibling;  }
			set { sibling = value; }
		}

		#endregion
    }
}
