using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One employee's records in the B2B (payroll) exchange: the incoming (suspense) records waiting
	/// to be applied, or the outgoing (export) records waiting to be authorised and sent.
	/// </summary>
	public class B2BEmployee
	{
		/// <summary>
		/// The result tables, counted from TableEmployee: one row each for the person, basic details,
		/// employment detail and payee information, then the addresses, previous names, telephones,
		/// contracts, the contracts' scales, allowances, roles and suspensions (each row naming its
		/// contract by the contract's ID column), absences and qualifications. A table the results
		/// stop short of leaves its records empty.
		/// </summary>
		private const int TABLE_BASE_PERSON = 0;
		private const int TABLE_BASIC_DETAILS = 1;
		private const int TABLE_EMPLOYMENT_DETAIL = 2;
		private const int TABLE_PAYEE_INFORMATION = 3;
		private const int TABLE_ADDRESSES = 4;
		private const int TABLE_PREVIOUS_NAMES = 5;
		private const int TABLE_TELEPHONES = 6;
		private const int TABLE_CONTRACTS = 7;
		private const int TABLE_SCALES = 8;
		private const int TABLE_ALLOWANCES = 9;
		private const int TABLE_ROLES = 10;
		private const int TABLE_SUSPENSIONS = 11;
		private const int TABLE_ABSENCES = 12;
		private const int TABLE_QUALIFICATIONS = 13;

		private readonly bool isSuspense;
		private int tableEmployee;
		private bool isExportSuspense;

		private B2BBasePerson basePerson;
		private B2BBasicDetails basicDetails;
		private B2BEmploymentDetail employmentDetail;
		private B2BPayeeInformation payeeInformation;
		private B2BAddresss addresss;
		private B2BPreviousNames previousNames;
		private B2BTelephones telephones;
		private B2BContracts contracts;
		private B2BAbsences absences;
		private B2BQualifications qualifications;
		private ValidationErrors validationErrors = new ValidationErrors();

		/// <param name="isSuspense">true for the incoming (suspense) records, false for the outgoing ones.</param>
		public B2BEmployee(bool isSuspense)
		{
			this.isSuspense = isSuspense;
			clear();
		}

		/// <summary>The index of the first of the employee's result tables.</summary>
		public int TableEmployee
		{
			get { return tableEmployee; }
			set { tableEmployee = value; }
		}

		/// <summary>Whether the records are loaded with the employee's own record, for the employee screen.</summary>
		public bool IsExportSuspense
		{
			get { return isExportSuspense; }
			set { isExportSuspense = value; }
		}

		public B2BBasePerson BasePerson
		{
			get { return basePerson; }
		}

		public B2BBasicDetails BasicDetails
		{
			get { return basicDetails; }
		}

		public B2BEmploymentDetail EmploymentDetail
		{
			get { return employmentDetail; }
		}

		public B2BPayeeInformation PayeeInformation
		{
			get { return payeeInformation; }
		}

		public B2BAddresss Addresss
		{
			get { return addresss; }
		}

		public B2BPreviousNames PreviousNames
		{
			get { return previousNames; }
		}

		public B2BTelephones Telephones
		{
			get { return telephones; }
		}

		public B2BContracts Contracts
		{
			get { return contracts; }
		}

		public B2BAbsences Absences
		{
			get { return absences; }
		}

		public B2BQualifications Qualifications
		{
			get { return qualifications; }
		}

		public ValidationErrors ValidationErrors
		{
			get { return validationErrors; }
		}

		/// <summary>Replaces the records with those in the result tables.</summary>
		public void Populate(DataTableCollection tables)
		{
			clear();
			DataTable table = Table(tables, TABLE_BASE_PERSON);
			if (table != null && table.Rows.Count > 0)
			{
				basePerson.Populate(table.Rows[0]);
			}
			table = Table(tables, TABLE_BASIC_DETAILS);
			if (table != null && table.Rows.Count > 0)
			{
				basicDetails.Populate(table.Rows[0]);
			}
			table = Table(tables, TABLE_EMPLOYMENT_DETAIL);
			if (table != null && table.Rows.Count > 0)
			{
				employmentDetail.Populate(table.Rows[0]);
			}
			table = Table(tables, TABLE_PAYEE_INFORMATION);
			if (table != null && table.Rows.Count > 0)
			{
				payeeInformation.Populate(table.Rows[0]);
			}
			foreach (DataRow row in Rows(tables, TABLE_ADDRESSES))
			{
				B2BAddress address = new B2BAddress(isSuspense);
				address.Populate(row);
				addresss.Add(address);
			}
			foreach (DataRow row in Rows(tables, TABLE_PREVIOUS_NAMES))
			{
				B2BPreviousName previousName = new B2BPreviousName(isSuspense);
				previousName.Populate(row);
				previousNames.Add(previousName);
			}
			foreach (DataRow row in Rows(tables, TABLE_TELEPHONES))
			{
				B2BTelephone telephone = new B2BTelephone(isSuspense);
				telephone.Populate(row);
				telephones.Add(telephone);
			}
			foreach (DataRow row in Rows(tables, TABLE_CONTRACTS))
			{
				B2BContract contract = new B2BContract(isSuspense);
				contract.Populate(row);
				contracts.Add(contract);
			}
			foreach (DataRow row in Rows(tables, TABLE_SCALES))
			{
				B2BScale scale = new B2BScale(isSuspense);
				scale.Populate(row);
				B2BContract contract = ContractOf(row);
				if (contract != null)
				{
					contract.B2BScales.Add(scale);
				}
			}
			foreach (DataRow row in Rows(tables, TABLE_ALLOWANCES))
			{
				B2BAllowance allowance = new B2BAllowance(isSuspense);
				allowance.Populate(row);
				B2BContract contract = ContractOf(row);
				if (contract != null)
				{
					contract.B2BAllowances.Add(allowance);
				}
			}
			foreach (DataRow row in Rows(tables, TABLE_ROLES))
			{
				B2BRole role = new B2BRole(isSuspense);
				role.Populate(row);
				B2BContract contract = ContractOf(row);
				if (contract != null)
				{
					contract.B2BRoles.Add(role);
				}
			}
			foreach (DataRow row in Rows(tables, TABLE_SUSPENSIONS))
			{
				B2BContractSuspension suspension = new B2BContractSuspension(isSuspense);
				suspension.Populate(row);
				B2BContract contract = ContractOf(row);
				if (contract != null)
				{
					contract.B2BContractSuspensions.Add(suspension);
				}
			}
			foreach (DataRow row in Rows(tables, TABLE_ABSENCES))
			{
				B2BAbsence absence = new B2BAbsence(isSuspense);
				absence.Populate(row);
				absences.Add(absence);
			}
			foreach (DataRow row in Rows(tables, TABLE_QUALIFICATIONS))
			{
				B2BQualification qualification = new B2BQualification(isSuspense);
				qualification.Populate(row);
				qualifications.Add(qualification);
			}
		}

		/// <summary>Whether the user acted on any incoming record.</summary>
		public bool SuspenseChanged()
		{
			return basePerson.SuspenseChanged() || basicDetails.SuspenseChanged() || employmentDetail.SuspenseChanged()
				|| payeeInformation.SuspenseChanged() || addresss.SuspenseChanged() || previousNames.SuspenseChanged()
				|| telephones.SuspenseChanged() || contracts.SuspenseChanged() || absences.SuspenseChanged()
				|| qualifications.SuspenseChanged();
		}

		/// <summary>Whether the user acted on any outgoing record or changed its comment.</summary>
		public bool ExportChanged()
		{
			return basePerson.ExportChanged() || basicDetails.ExportChanged() || employmentDetail.ExportChanged()
				|| payeeInformation.ExportChanged() || addresss.ExportChanged() || previousNames.ExportChanged()
				|| telephones.ExportChanged() || contracts.ExportChanged() || absences.ExportChanged()
				|| qualifications.ExportChanged();
		}

		/// <summary>Takes the values as they stand as the unchanged ones.</summary>
		public void ClearChangeFlag()
		{
			basePerson.ClearChangeFlags();
			basicDetails.ClearChangeFlags();
			employmentDetail.ClearChangeFlags();
			payeeInformation.ClearChangeFlags();
			addresss.ClearChangeFlags();
			previousNames.ClearChangeFlags();
			telephones.ClearChangeFlags();
			contracts.ClearChangeFlags();
			absences.ClearChangeFlags();
			qualifications.ClearChangeFlags();
		}

		private void clear()
		{
			basePerson = new B2BBasePerson(isSuspense);
			basicDetails = new B2BBasicDetails(isSuspense);
			employmentDetail = new B2BEmploymentDetail(isSuspense);
			payeeInformation = new B2BPayeeInformation(isSuspense);
			addresss = new B2BAddresss();
			previousNames = new B2BPreviousNames();
			telephones = new B2BTelephones();
			contracts = new B2BContracts();
			absences = new B2BAbsences();
			qualifications = new B2BQualifications();
		}

		private DataTable Table(DataTableCollection tables, int table)
		{
			return tables.Count > tableEmployee + table ? tables[tableEmployee + table] : null;
		}

		private DataRowCollection Rows(DataTableCollection tables, int table)
		{
			DataTable found = Table(tables, table);
			return found == null ? new DataTable().Rows : found.Rows;
		}

		/// <summary>The contract a scale, allowance, role or suspension row names (by the contract's ID column), or null.</summary>
		private B2BContract ContractOf(DataRow row)
		{
			string column = isSuspense ? "bb_per_suspense_contract_id" : "bb_per_export_contract_id";
			if (!row.Table.Columns.Contains(column) || row[column] is System.DBNull)
			{
				return null;
			}
			return contracts.ItemByID(System.Convert.ToInt32(row[column]));
		}
	}
}
