using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// An implementation of ProcessBase. This class encapsualtes the logic / transactional 
	/// integrity for the Edit Student Homework page. This coordinates the Struct with building 
	/// the page.
	/// 
	/// It has a cascading backward dependency with HomeworkBaseDomain.
	/// </summary>
	public sealed class EditStudentHomeworkDetails : ProcessBase
	{
		/// <summary>
		/// The stored procedure to GET the details for a homework.
		/// </summary>
		private const string SP_GET_HOMEWORK_DETAILS = "symetro.sta_pix_EditStudentHomeworkDetails_Get";

		/// <summary>
		///  The stored procedure to SAVE the details for a homework.
		/// </summary>
		private const string SP_SAVE_HOMEWORK_DETAILS = "symetro.sta_pix_EditStudentHomeworkDetails_Save";

        /// <summary>
        /// The stored procedure to get the Aspect type of the instance.
        /// </summary>
        private const string SP_GET_ASPECT_TYPE = "symetro.slg_pix_GetAspectType";

		/// <summary>
		/// Process rights required to view own Homework.
		/// </summary>
		private const string VIEW_OWN = "ViewOwnHomework";

		/// <summary>
		/// Process rights required to view all Homework.
		/// </summary>
		private const string VIEW_ALL = "ViewAllHomework";

		/// <summary>
		/// Process rights required to manage own Homework.
		/// </summary>
		private const string MANAGE_OWN = "ManageOwnHomework";

		/// <summary>
		/// Process rights required to manage all Homework.
		/// </summary>
		private const string MANAGE_ALL = "ManageAllHomework";

		/// <summary>
		/// The order of the Linked Homework table in the result set resulting from a 
		/// SP_GET_HOMEWORK_DETAILS.
		/// </summary>
		private const int LINKED_HOMEWORK_TABLE = 2;

        /// <summary>
        /// Gets or sets the Student Homework Details.
        /// </summary>
		public StudentHomework StudentHomeworkDetails { get; set; }

        /// <summary>
        /// Gets or sets the list of Student Homeworks linked.
        /// </summary>
		public StudentHomeworks LinkedHomeworks { get; set; }

		/// <summary>
		/// The field determine whether the homework record is readonly.
		/// </summary>
		private bool m_ReadOnly;

		/// <summary>
		/// Read Only Property.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return m_ReadOnly;
			}
		}

		/// <summary>
		/// The Constructor.
		/// </summary>
		public EditStudentHomeworkDetails()
		{
            // Throws before any field is set when the user holds none of the four homework rights,
            // so the object is never created in that case.
            this.checkPermissions();

			this.StudentHomeworkDetails = new StudentHomework(InformationDomainEnum.HomeworkBaseDomain);
		}

		/// <summary>
		/// Get's the details that the "Edit Student Homework" page needs to be built.
		/// </summary>
		/// <param name="homework_id">
		/// The homework to fetch.
		/// </param>
		[DatabaseCommand("symetro.sta_pix_EditStudentHomeworkDetails_Get")]
		public void GetHomeworkDetails(int homework_id)
		{
			using (IDbCommand cmd = this.createDatabaseCommandFromAttribute())
			{
				cmd.CommandType = CommandType.StoredProcedure;

				addCommandParameter(cmd, "@homework_id", homework_id);

				using (DataSet tables = Cache.CurrentDatabase.RetrieveDataSet(cmd))
				{
					// Exactly three tables are expected; any other count leaves the current
					// details and read-only state as they were.
					if (tables != null && tables.Tables.Count == 3)
					{
						this.StudentHomeworkDetails = new StudentHomework(InformationDomainEnum.HomeworkBaseDomain, tables);
 
						// LinkedHomeworks is only assigned when the linked table has rows;
						// otherwise any earlier value is kept.
						this.populateLinkHomework(tables);
    
						// Users limited to managing their own homework become read-only on records
						// created by someone else, for example when the creator's PersonID differs
						// from the current user's.
						if ((!Cache.ProcessAvailable(MANAGE_ALL)) && Cache.ProcessAvailable(MANAGE_OWN))
						{
							this.m_ReadOnly = !(this.StudentHomeworkDetails.CreatedBy.PersonID ==
								Cache.CurrentUser.PersonID);

							this.makeAttributesReadOnly(); 
						}
					}
				}
			}
		}

		/// <summary>
		/// Populate the linked homeworks
		/// </summary>
		/// <param name="dataSet">The dataset from database</param>
		private void populateLinkHomework(DataSet dataSet)
		{
			// The table index LINKED_HOMEWORK_TABLE (2) relies on the stored procedure returning
			// its result sets in a fixed order.
			if (dataSet.Tables[LINKED_HOMEWORK_TABLE].Rows.Count > 0)
			{ 
				LinkedHomeworks = new StudentHomeworks(InformationDomainEnum.HomeworkBaseDomain);
				LinkedHomeworks.Populate(InformationDomainEnum.HomeworkBaseDomain, dataSet.Tables[LINKED_HOMEWORK_TABLE].Rows); 
			}
		}

		/// <summary>
		/// Saves the details that the "Edit Student Homework" page needs to be built.
		/// </summary>
        [DatabaseCommand("symetro.sta_pix_EditStudentHomeworkDetails_Save")]
		public bool Save()
		{
			using (DatabaseTransaction transaction = new DatabaseTransaction(Cache.CurrentDatabase))
			{
				using (IDbCommand cmd = createDatabaseCommandFromAttribute())
				{
					cmd.CommandType = CommandType.StoredProcedure;

					addCommandParameter(cmd, "@homework_XML", 
						StudentHomeworkDetails.GetSaveHomeworkXMLContent());

					addCommandParameter(cmd, "@homework_student_XML", 
						StudentHomeworkDetails.StudentSummarys.GetSaveHomeworkStudentXMLContent());

					// With no linked list, an empty "<data />" document is sent so the parameter
					// is always present.
					if(LinkedHomeworks != null)
					{
						addCommandParameter(cmd, "@homework_link_XML", 
							LinkedHomeworks.GetSaveLinkedHomeworkXMLContent(
							StudentHomeworkDetails.ID));
					}
					else
					{
						addCommandParameter(cmd, "@homework_link_XML", 
							"<data />");
					}

					using (DataSet tables = Cache.CurrentDatabase.RetrieveDataSet(cmd))
					{
						if (tables != null && tables.Tables.Count == 3)
						{
							// The saved record is reloaded from the procedure's returned tables so
							// IDs assigned by the database are picked up.
							StudentHomeworkDetails = new StudentHomework(InformationDomainEnum.HomeworkBaseDomain, tables);

							// Cleared first because populateLinkHomework only assigns when rows
							// exist; without this, links removed during the save would still show.
							LinkedHomeworks = null; 
    
							populateLinkHomework(tables); 
						}
					}
				}

				// Change flags are cleared while the transaction is still open, before the commit.
				StudentHomeworkDetails.ClearChangeFlags();

                // Make sure the student summarys know that they don't have changes.
                this.StudentHomeworkDetails.StudentSummarys.ClearChangeFlag(); 

				transaction.Commit();
			}
			return true;
		}

		/// <summary>
		/// Finds a subject ID by it description in a bodge sort of way
		/// </summary>
		/// <param name="description">the description</param>
		/// <returns>the ID of the subject with the appropriate description</returns>
		public int FindSubjectByDesc(string description)
		{
			BrowseSubjects subs = new BrowseSubjects();
			subs.GetSubjectDetails();

			// An exact, case-sensitive match on the description is used; the first match wins.
			LookupType thisSub = subs.AllSubjects.Find(
						delegate(LookupType sub)
						{
							return (sub.Description == description); 
						});

			// Find returns null when no description matches, so this line throws in that case.
			return (thisSub.ID); 
		}

		/// <summary>
		/// A helper function to make all the attributes readonly if they need to be.
		/// </summary>
		private void makeAttributesReadOnly()
		{
			if (this.StudentHomeworkDetails != null)
			{
				this.StudentHomeworkDetails.TitleAttribte.ReadOnly = this.m_ReadOnly;
				this.StudentHomeworkDetails.DescriptionAttribute.ReadOnly = this.m_ReadOnly;
				this.StudentHomeworkDetails.StartDateAttribute.ReadOnly = this.m_ReadOnly;
				this.StudentHomeworkDetails.DueDateAttribute.ReadOnly = this.m_ReadOnly;
			}
		}

		/// <summary>
		/// Check to see whether the user has any permission to view the information
		/// domain. 
		/// </summary>
		private void checkPermissions()
		{
			if ((!Cache.ProcessAvailable(VIEW_OWN)) && (!Cache.ProcessAvailable(VIEW_ALL)) &&
				(!Cache.ProcessAvailable(MANAGE_OWN)) && (!Cache.ProcessAvailable(MANAGE_ALL)))
			{
				throw new ProcessUnavailableException(
					"You do not have enough rights to view Homework"); 
			}

            // Either manage right makes the record editable; otherwise a view right makes it
            // read-only.
            if (Cache.ProcessAvailable(MANAGE_ALL) || Cache.ProcessAvailable(MANAGE_OWN))
            {
                this.m_ReadOnly = false;
            }
            else
            {
                if (Cache.ProcessAvailable(VIEW_OWN) ||
                    Cache.ProcessAvailable(VIEW_ALL))
                {
                    this.m_ReadOnly = true;
                }
            }

			if ((!Cache.ProcessAvailable(MANAGE_ALL)) && Cache.ProcessAvailable(MANAGE_OWN))
			{
                // Own-only managers are given update permission on the shared homework domain, and
                // the per-record check in GetHomeworkDetails then limits them to their own
                // records.
                InformationDomain inf = Cache.InformationDomains[InformationDomainEnum.HomeworkBaseDomain] 
                    as InformationDomain;
                
                inf.UpdatePermitted = true; 
			}
		}
	}
}
