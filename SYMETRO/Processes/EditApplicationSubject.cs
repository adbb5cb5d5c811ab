/*
 * Holds an application together with one of its subjects, both passed in at construction, and
 * exposes them read-only.
 */
using SYMETRO.Entities ;
using SYMETRO.Entities.Admissions ; 

namespace  SYMETRO.Processes
{
  
	
	public class EditApplicationSubject
	{
		

		private DetailedApplication applicant = null;
		private ApplicationSubject subject = null;
		

		public DetailedApplication Applicant
		{
			get {return applicant;}
			
		}

		public ApplicationSubject Subjet
		{
			get{return subject;}
		}

		public EditApplicationSubject(DetailedApplication applicant , ApplicationSubject subject)
		{
			this.applicant = applicant;
			this.subject = subject;	
		}
}	
}
