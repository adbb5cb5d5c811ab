/*
 * Drives a bulk deletion of personal data for people who left by a chosen academic year.
 * Constructing the object loads the data domains and academic years at once. The caller then sets
 * SelectedAcademicYear and SelectedDomains, calls LoadStudents to fill Students, marks students as
 * Selected, and calls Delete. Delete and the confirmation text both read the same selected
 * students and domains, so the selection must be in place before either is used.
 * Cache.GDPRStudentDeleteRunning is set while the asynchronous delete runs and is cleared in its
 * completion callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class DeletePersonRoleData : ProcessBase
	{
		public delegate void DeleteFinishedCallback(RunWorkerCompletedEventArgs eventArgs);
		#region Database sprocs
		const string LOAD_DOMAIN_PROCEDURE = "symetro.gdpr_pix_load_student_domains";
		const string LOAD_STUDENTS_PROCEDURE = "symetro.gdpr_pix_load_students";
		const string DELETE_STUDENT_DATA_PROCEDURE = "symetro.gdpr_pix_bulk_delete_student";
		const string LOAD_AGREEMENT_TEXT_PROCEDURE = "symetro.gdpr_pix_load_agreement_text";
		#endregion

		/// <summary>
		/// Runs LoadDomains, so building the object queries the database; SelectedDomains stays
		/// null until the caller assigns it, and the methods that read it need it set.
		/// </summary>
		public DeletePersonRoleData()
		{
			Domains = new List<DataDomain>();
			AcadYears = new List<PersonDeleteDomainAcad>();
			Students = new List<PersonDeleteDomainPerson>();
			LoadDomains();
		}

		#region Properties

		public List<DataDomain> Domains { get; private set; }
		public List<PersonDeleteDomainPerson> Students { get; private set; }
		public List<PersonDeleteDomainAcad> AcadYears { get; private set; }

		public PersonDeleteDomainAcad SelectedAcademicYear { get; set; }
		public List<string> SelectedDomains { get; set; }

		#endregion
		#region Public methods

		/// <summary>
		/// The procedure returns two result sets: the first gives a domain name and hover help per
		/// row, the second gives one academic year per row. Both lists are cleared first, so a
		/// repeat call replaces their contents rather than appending.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(LOAD_DOMAIN_PROCEDURE)]
		public void LoadDomains()
		{
			IDbCommand Command = this.createDatabaseCommandFromAttribute();
			Command.CommandType = CommandType.StoredProcedure;

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(Command);

			Domains.Clear();
			foreach(DataRow row in ds.Tables[0].Rows)
			{
				Domains.Add(new DataDomain(row["domain"].ToString(), row["hoverhelp"].ToString()));
			}

			AcadYears.Clear();
			foreach(DataRow row in ds.Tables[1].Rows)
			{
				AcadYears.Add(new PersonDeleteDomainAcad(row));
			}			
		}

		/// <summary>
		/// Does nothing, and keeps the previous Students, unless a year is selected and at least
		/// one domain is chosen. The cutoff sent is the day after the year's end, so an EventEnd of
		/// 31 July gives 1 August.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(LOAD_STUDENTS_PROCEDURE)]
		public void LoadStudents(bool deleteStudentRecord = false)
		{
			if(SelectedAcademicYear != null && SelectedDomains.Count > 0)
			{
				IDbCommand Command = this.createDatabaseCommandFromAttribute();
				Command.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(Command, "@left_before_date", SelectedAcademicYear.EventEnd.AddDays(1));
				DatabaseCommandCreator.addCommandParameter(Command, "@delete_student_record", deleteStudentRecord);
				DatabaseCommandCreator.addCommandParameter(Command, "@data_domain_xml", domainXmlParameter());
				// The timeout is in seconds, so 300 allows five minutes.
				Command.CommandTimeout = 300; // timeout after 5 minutes
				DataTable results = Cache.CurrentDatabase.RetrieveDataTable(Command);

				Students.Clear();
				foreach(DataRow row in results.Rows)
				{
					Students.Add(new PersonDeleteDomainPerson(row));
				}
			}
		}

		/// <summary>
		/// Runs only with a year, at least one domain and at least one selected student. The
		/// academic year is sent as the start year plus the next year's last two digits, so an
		/// EventStart in 2019 gives "2019/20". The method returns before the procedure finishes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(DELETE_STUDENT_DATA_PROCEDURE)]
		public void Delete(bool deleteStudentRecord = false)
		{
			if(SelectedAcademicYear != null && SelectedDomains.Count > 0 && AnyStudentSelected())
			{
				// Set before the asynchronous call starts. The completion delegate clears it
				// without inspecting eventArgs, and GdprDeleteProcess.StopRunningJob reads it.
				Cache.GDPRStudentDeleteRunning = true;		
		
				IDbCommand Command = this.createDatabaseCommandFromAttribute();
				Command.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(Command, "@academic_year", string.Format("{0}/{1}", SelectedAcademicYear.EventStart.Year, (SelectedAcademicYear.EventStart.Year + 1) % 100));
				// Only the IDs of students marked Selected go into this XML.
				DatabaseCommandCreator.addCommandParameter(Command, "@student_xml", studentXmlParameter());
				DatabaseCommandCreator.addCommandParameter(Command, "@data_domain_xml", domainXmlParameter());
				DatabaseCommandCreator.addCommandParameter(Command, "@user_id", Cache.CurrentUser.UserID);
				DatabaseCommandCreator.addCommandParameter(Command, "@delete_student_record", deleteStudentRecord);

				Cache.CurrentDatabase.ExecuteNoResultAsync
					(
					Command,
					delegate(RunWorkerCompletedEventArgs eventArgs) 
					{
						Cache.GDPRStudentDeleteRunning = false;
					},
					60 * 60 * 24 // 24 hours
					);
			}
		}

		public void ClearSelectedStudents()
		{
			Students.ForEach(s => s.Selected = false);
		}

		/// <summary>
		/// Counts the selected students and how many of them are flagged "Yes" for SEN, care and
		/// fees, then builds the message from those counts. An "s" is added only when a count
		/// exceeds one, so 2 gives "2 students". SelectedAcademicYear must be set.
		/// </summary>
		public string GetDeleteConfirmationText(bool deleteRecord)
		{
			int count = 0, ever_incare = 0, ever_sen = 0, outstanding_fees = 0;
			foreach(PersonDeleteDomainPerson s in Students)
			{
				if(s.Selected)
				{
					count++;
					if(s.EverSEN == "Yes") ever_sen++;
					if(s.EverInCare == "Yes") ever_incare++;
					if(s.OutstandingFees == "Yes") outstanding_fees++;
				}
			}
			string student_count = String.Format("{0} {1}{2}", 
				count, 
				Cache.UserInterfaceLabel("Student").ToLower(), 
				count > 1 ? "s" : "");

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("You are about to permanently delete data for {0} who left within or before {1}", student_count, SelectedAcademicYear.Description);
			sb.Append("\r\n\r\n");
			if(deleteRecord)
				sb.Append("All data will be removed. (Note: Personal data will be retained for any " + Cache.UserInterfaceLabel("Student").ToLower() + " also recorded as an Employee, Contact, Enquirer, Agent and / or Bill Payer)");
			else
				sb.AppendFormat("All data from the following areas will be deleted: {0}.",
					getSelectedDomainList());

			// Two SEN students and one in-care student give "WARNING: This includes 2 'Ever SEN'
			// and 1 'Ever in Care'". The " and " appears only when both counts are non-zero.
			if(ever_incare + ever_sen > 0)
			{
				sb.Append("\r\n\r\n");
				sb.Append("WARNING: This includes ");
				if(ever_sen > 0)
				{
					sb.AppendFormat("{0} 'Ever SEN'", ever_sen);
					if(ever_incare > 0) sb.Append(" and ");
				}
				if(ever_incare > 0)
					sb.AppendFormat("{0} 'Ever in Care'", ever_incare);
			}

			if(outstanding_fees > 0)
			{
				string os_count = String.Format("{0} {1}{2}",
					outstanding_fees,
					Cache.UserInterfaceLabel("Student").ToLower(), 
					outstanding_fees > 1 ? "s" : "");
				string os_verb = outstanding_fees > 1 ? "outstanding balances" : "an outstanding balance";

				sb.Append("\r\n\r\n");
				sb.AppendFormat("ATTENTION: 'Fees Billing' data for {0} will not be removed as they have {1}",
					os_count,
					os_verb);
			}

			return sb.ToString();			
		}

		/// <summary>
		/// Returns the first column of the first row, so the procedure must return at least one row
		/// or Rows[0] throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand(LOAD_AGREEMENT_TEXT_PROCEDURE)]
		public string GetLegalDisclaimerText()
		{
			IDbCommand Command = this.createDatabaseCommandFromAttribute();
			Command.CommandType = CommandType.StoredProcedure;
			DataTable results = Cache.CurrentDatabase.RetrieveDataTable(Command);
			return results.Rows[0][0].ToString();
		}

		public bool AnyStudentSelected()
		{
			return Students.Find(s => s.Selected) != null;
		}
		/// <summary>
		/// Each count method below scans all of Students and matches its flag string only when it
		/// is exactly "Yes".
		/// </summary>
		public int SelectedStudentCount()
		{
			int count = 0;
			foreach(PersonDeleteDomainPerson s in Students)
				if(s.Selected)
					count++;
			return count;
		}
		public int SelectedStudentWithDinnerMoneyCount()
		{
			int count = 0;
			foreach(PersonDeleteDomainPerson s in Students)
				if(s.Selected && s.EverDinnerMoney == "Yes")
					count++;
			return count;
		}
		public int SelectedStudentsWithEverIncareCount()
		{
			int count = 0;
			foreach(PersonDeleteDomainPerson s in Students)
				if(s.Selected && s.EverInCare == "Yes")
					count++;
			return count;
		}
		public int SelectedStudentWithEverSENCount()
		{
			int count = 0;
			foreach(PersonDeleteDomainPerson s in Students)
				if(s.Selected && s.EverSEN == "Yes")
					count++;
			return count;
		}
		public int SelectedStudentWithOutstandingFeesCount()
		{
			int count = 0;
			foreach(PersonDeleteDomainPerson s in Students)
				if(s.Selected && s.OutstandingFees == "Yes")
					count++;
			return count;
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Joins the domains with ", " and then drops the trailing separator: ["Exams", "Fees"]
		/// gives "Exams, Fees", and an empty list gives "".
		/// </summary>
		private string getSelectedDomainList()
		{
			string str = "";
			SelectedDomains.ForEach(d => str += d + ", ");
			if(str.Length > 2)
				str = str.Substring(0, str.Length - 2);
			return str;
		}
		/// <summary>
		/// Both loading and deleting build this from SelectedDomains. If the selection changes
		/// between the two calls, they act on different domains.
		/// </summary>
		private string domainXmlParameter()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();

			SelectedDomains.ForEach(d => xml.AppendData(d));

			return xml.XMLContent("domain");
		}
		private string studentXmlParameter()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();
			Students.ForEach(s => { if(s.Selected) xml.AppendData(s.ID); });
			return xml.XMLContent("person_id");
		}
		#endregion
	}

	/// <summary>
	/// Hoverhelp turns each "|" in the supplied text into a new line indented by three spaces:
	/// domain "Exams" with "A|B" gives "Exams Data includes the following:\r   A\r   B".
	/// </summary>
	public struct DataDomain
	{
		public string Name;
		public string Title;
		public string Hoverhelp;
		public DataDomain(string domain, string hoverhelp)
		{
			Name = domain;
			Title = domain + " Data";
			Hoverhelp = Title + " includes the following:\r" + "   " + hoverhelp.Replace("|", "\r   ");
		}
	}
}
