/*
 * Keeps the bill payer and pupil pairings as a change-tracked list and loads them from query
 * results. The DataSet loaders read table 0 as the pairings, then give each pairing's ID to its
 * transactions and bill lines so they can populate from tables 1 and 2. Add and Remove set a
 * private flag, so a change to list membership counts as a change even when no item attribute
 * changed. Changed, ClearChangeFlag and UndoChanges run on the base list and on each item, and the
 * remaining methods add up balances and split percentages for one pupil or one payer.
 */
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// FeesBillPayerStudents represent the list of Bill Payers and the pupils that they are responsible to pay bills for.
	/// Each FeesBillPayerStudent represents one Bill Payer and pupil pairing.
	/// </summary>
	public class FeesBillPayerStudents : ListAttribute
	{
		public FeesBillPayerStudents() : base(InformationDomainEnum.CORE)
		{
		}

		/// <summary>
		/// Each row goes through Add, which sets entitesChanged, so the new list reports Changed as
		/// true until ClearChangeFlag is called.
		/// </summary>
		public FeesBillPayerStudents(System.Data.DataTable table, FeesBillPayerStudentEnum billPayerStudentEnum) : base(InformationDomainEnum.CORE)
		{
			foreach (System.Data.DataRow row in table.Rows)
			{
				this.Add(new FeesBillPayerStudent(row, billPayerStudentEnum));
			}
		}

		public FeesBillPayerStudents(System.Data.DataTable table, FeesBillPayerStudentEnum billPayerStudentEnum, FeesPayerBankAccounts payerBankAccounts) : base(InformationDomainEnum.CORE)
		{
			foreach (System.Data.DataRow row in table.Rows)
			{
				this.Add(new FeesBillPayerStudent(row, billPayerStudentEnum, payerBankAccounts));
			}
		}

		/// <summary>
		/// Unlike the DataSet overloads, this does not clear change flags, so the rows just added
		/// still count as changes.
		/// </summary>
		public void Populate(System.Data.DataTable table, FeesBillPayerStudentEnum billPayerStudentEnum)
		{
			this.Value.Clear();
			
			foreach (System.Data.DataRow row in table.Rows)
			{
				FeesBillPayerStudent payerStudent = new FeesBillPayerStudent(row, billPayerStudentEnum);
				this.Add(payerStudent);
			}
		}

		public void Populate(System.Data.DataSet ds, FeesBillPayerStudentEnum billPayerStudentEnum)
		{
			// Each pairing is constructed before its ID is read, and that ID selects which rows of
			// tables 1 and 2 belong to it.
			int newID = 0;
			
			this.Value.Clear();
			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				FeesBillPayerStudent payerStudent = new FeesBillPayerStudent(row, billPayerStudentEnum);
				this.Add(payerStudent);
				newID = payerStudent.ID;

				payerStudent.FinancialRelationTransactions.Populate(ds.Tables[1], newID);
				payerStudent.FinancialRelationBillLines.Populate(ds.Tables[2], newID);
			}

			// Clearing at the end makes the whole loaded tree, list and items alike, the unchanged
			// baseline.
			this.ClearChangeFlag();
		}

		public void Populate(System.Data.DataSet ds, FeesBillPayerStudentEnum billPayerStudentEnum, FeesPayerBankAccounts payerBankAccounts)
		{
			int newID = 0;
			
			this.Value.Clear();
			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				FeesBillPayerStudent payerStudent = new FeesBillPayerStudent(row, billPayerStudentEnum, payerBankAccounts);
				this.Add(payerStudent);
				newID = payerStudent.ID;

				payerStudent.FinancialRelationTransactions.Populate(ds.Tables[1], newID);
				payerStudent.FinancialRelationBillLines.Populate(ds.Tables[2], newID);
			}

			this.ClearChangeFlag();
		}

		/// <summary>
		/// Same as the DataSet overload above, except that the bill lines also receive
		/// chargeableStudents.
		/// </summary>
		public void PopulateForFeesStudentDetailUI(System.Data.DataSet ds, FeesBillPayerStudentEnum billPayerStudentEnum, FeesPayerBankAccounts payerBankAccounts, FeesChargeableStudents chargeableStudents)
		{
			int newID = 0;
			
			this.Value.Clear();
			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				FeesBillPayerStudent payerStudent = new FeesBillPayerStudent(row, billPayerStudentEnum, payerBankAccounts);
				this.Add(payerStudent);
				newID = payerStudent.ID;

				payerStudent.FinancialRelationTransactions.Populate(ds.Tables[1], newID);
				payerStudent.FinancialRelationBillLines.PopulateForFeesStudentDetailUI(ds.Tables[2], newID, chargeableStudents);
			}

			this.ClearChangeFlag();
		}

		/// <summary>
		/// Setting entitesChanged here lets Changed report a membership change even when every item
		/// is unchanged.
		/// </summary>
		public void Add(FeesBillPayerStudent payerStudent)
		{
			this.Value.Add(payerStudent);
			this.entitesChanged = true;
		}

		public void Remove(FeesBillPayerStudent payerStudent)
		{
			this.Value.Remove(payerStudent);
			this.entitesChanged = true;
		}

		protected override System.Collections.IList createEmptyList()
		{
			return new ArrayList();
		}

		/// <summary>
		/// Appends the same item objects from copyCollection without clearing this list and without
		/// setting entitesChanged. Any item whose FeeStatus is null gets a new
		/// FeesFinancialRelationType first, so later readers of FeeStatus find an object.
		/// </summary>
		public void AssignBillPayerStudentCollection(FeesBillPayerStudents copyCollection)
		{
			foreach (FeesBillPayerStudent obj in copyCollection.Value)
			{
				if (obj.FeeStatus == null)
				{
					obj.FeesStatusAttribute.Value = new FeesFinancialRelationType();
				}
				
				this.Value.Add(obj);
			}
		}

		/// <summary>
		/// Matches on PupilID, not on the pairing's own ID, and returns the first match or null.
		/// </summary>
		public FeesBillPayerStudent ItemById(int id)
		{
			foreach (FeesBillPayerStudent entity in this.Value)
			{
				if (entity.PupilID == id)
					return entity;
			}
			return null;
		}

		/// <summary>
		/// Only StudentRelationshipExt entries are wrapped in a StudentFinancialRelationship with
		/// its pairing attached; other entries are added unchanged. When no pairing exists for the
		/// student, an empty FeesBillPayerStudent stands in. BillPayer is true only when the
		/// pairing's ID is positive, and that attribute is then read-only with its flag cleared.
		/// </summary>
		public StudentRelationships MergeSocialRelationInfo(StudentRelationships socialRelationships)
		{
			StudentRelationships results = new StudentRelationships();

			foreach (StudentRelationship relationship in socialRelationships.Value)
			{
				StudentFinancialRelationship sr = null;
				FeesBillPayerStudent bpS = this.ItemById(relationship.StudentIDAttribute.Value);
				if (bpS == null) bpS = new FeesBillPayerStudent();

				if (relationship is StudentRelationshipExt)
				{
					sr = new StudentFinancialRelationship((relationship as StudentRelationshipExt).PersonID);
					sr.Assign(relationship);
					sr.FeesBillPayerStudent = bpS;
					sr.BillPayer = bpS.ID > 0;
					sr.BillPayerAttribute.ClearChangeFlag();
					sr.BillPayerAttribute.ReadOnly = true;
				}

				if (sr != null)
				{
					results.Add(sr);
				}
				else
				{
					results.Add(relationship);
				}
			}

			results.ClearChangeFlag();
			return results;
		}

		/// <summary>
		/// Each item writes its own row into the shared parameter, and the column list comes from
		/// FeesBillPayerStudent.
		/// </summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach(FeesBillPayerStudent item in this.Value)
			{
				item.GenerateXML(parameter);
			}
			return parameter.XMLContent(FeesBillPayerStudent.GetXMLColumnNames());
		}

		/// <summary>
		/// Errors are cleared first so that messages from an earlier run are not reported again;
		/// only the first error's message becomes the failure description.
		/// </summary>
		public override bool Valid()
		{
			bool result = true;
			
			this.errors.Clear();
			result = base.Valid();
			if(!result && this.errors.Count > 0)
			{
				// report the 1st one found
				base.ValidationFailureDescription = this.errors.Item(0).Message;
				return result;
			}

			return result;
		}

		/// <summary>
		/// Copies this list's errors into the caller's collection after validating.
		/// </summary>
		public bool Valid(ValidationErrors errorsCollection)
		{
			bool result = true;
			
			result = this.Valid();

			errorsCollection.Add(this.errors);
			
			return result;
		}

		/// <summary>
		/// True if the base list, any item, or list membership has changed.
		/// </summary>
		public bool Changed()
		{
			bool changed = false;
			
			changed = base.Changed();
			foreach(FeesBillPayerStudent item in this.Value)
			{
				changed = changed || item.Changed();
			}
			
			if(changed == false)
				changed = entitesChanged;
			return changed;
		}
		
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach(FeesBillPayerStudent item in this.Value)
			{
				item.ClearChangeFlags();
			}
			this.entitesChanged = false;
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach(FeesBillPayerStudent item in this.Value)
			{
				item.UndoChanges();
			}
			this.entitesChanged = false;
		}
		
		public ValidationErrors Errors
		{
			get{ return this.errors; }
			set { errors = value; }
		}

		/// <summary>
		/// Sums the outstanding amounts over every pairing of the pupil, in a value limited to
		/// ±9999999.99 with 2 decimals; for example, pairings of 100.50 and 25.25 give 125.75. The
		/// flag is cleared so the computed total does not read as an edit.
		/// </summary>
		public DoubleAttribute GetTotalPupilOSBalance(int pupilId)
		{
			DoubleAttribute amt = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.CORE);

			foreach(FeesBillPayerStudent item in this.Value)
			{
				if (item.PupilID == pupilId)
				{
					amt.Value = amt.Value + item.OSAmountAttribute.Value;
				}
			}
			amt.ClearChangeFlag();
			return amt;
		}

		/// <summary>
		/// Only active pairings count; for example, active shares of 60 and 40 plus an inactive 30
		/// give 100.
		/// </summary>
		public double GetSumOfFeesSplitPercentages(int studentId)
		{
			double percentage = 0.0;

			foreach(FeesBillPayerStudent item in this.Value)
			{
				if (item.PupilID == studentId && item.Active) percentage += item.FeesPercentageBreakdown;
			}

			return percentage;
		}

		public double GetSumOfExtraSplitPercentages(int studentId)
		{
			double percentage = 0.0;

			foreach(FeesBillPayerStudent item in this.Value)
			{
				if (item.PupilID == studentId && item.Active) percentage += item.ExtraPercentageBreakdown;
			}

			return percentage;
		}

		/// <summary>
		/// Same as the pupil total but keyed by PayerID, and it reads OSAmount rather than the
		/// attribute.
		/// </summary>
		public DoubleAttribute GetTotalPayerOSBalance(int payerId)
		{
			DoubleAttribute amt = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.CORE);

			foreach(FeesBillPayerStudent item in this.Value)
			{
				if (item.PayerID == payerId)
				{
					amt.Value = amt.Value + item.OSAmount;
				}
			}
			amt.ClearChangeFlag();
			return amt;
		}    
		
		/// <summary>
		/// Set by Add and Remove, and reset by ClearChangeFlag and UndoChanges.
		/// </summary>
		private bool														entitesChanged = false;
		private ValidationErrors											errors = new ValidationErrors();
	}
}
