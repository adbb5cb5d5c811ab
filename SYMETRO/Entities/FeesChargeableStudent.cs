/*
 * Extends a person summary with the school grouping fields used for fee charging and a list of the
 * financial relationships (payers) that apply to the student. An instance is filled from a
 * DataRow, copied from another FeesChargeableStudent, or copied from a Student, whose lookup
 * fields are reduced to their descriptions. AssignRelationships replaces the payer list either
 * with the active relationships whose chargeable person is this student or with every relationship
 * given. ExistsCharge, ExistsRelation and BuildLinesSaveXML all work through that payer list.
 * SetSiblingDiscountPosition derives a 1-based position among siblings from a table of sibling
 * rows.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeableStudent.
	/// </summary>
	public class FeesChargeableStudent: PersonSummary, IIDCodeDescriptionEntity
	{
		#region Fields
		protected StringAttribute regGroup = new StringAttribute(0,10, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute yearGroup = new StringAttribute(0,10, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute house = new StringAttribute(0,10, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute admissionNumber = new StringAttribute(0,6, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute boarder = new StringAttribute(0,10, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute pupilRef = new StringAttribute(0,20, InformationDomainEnum.DatabaseAndUser);
		protected StringAttribute tier = new StringAttribute(0,6, InformationDomainEnum.DatabaseAndUser);
		private DateAttribute dob = new DateAttribute(InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// A 1-based position among siblings, filled by SetSiblingDiscountPosition; built with
		/// bounds 0 and 999.
		/// </summary>
		private IntegerAttribute siblingDiscountPosition = new IntegerAttribute(0,999,InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// Replaced with a new collection by AssignRelationships and Assign, so a reference taken
		/// earlier from Payers keeps pointing to the old list.
		/// </summary>
		private FinancialRelationshipSummarys finacialRealtionships = new FinancialRelationshipSummarys();
		private BoolAttribute isValid = new BoolAttribute(InformationDomainEnum.DatabaseAndUser);
		#endregion

		#region Properties
		public FinancialRelationshipSummarys Payers
		{
			get {return finacialRealtionships;}
		}
		public StringAttribute RegGroupAttribute
		{
			get{return regGroup;}
		}

		public StringAttribute YearGroupAttribute
		{
			get{return yearGroup;}
		}

		public StringAttribute HouseAttribute
		{
			get{return house;}
		}

		public StringAttribute AdmissionNumberAttribute
		{
			get{return admissionNumber;}
		}

		public StringAttribute BoarderAttribute
		{
			get{return boarder;}
		}

		public StringAttribute PupilRefAttribute
		{
			get{return pupilRef;}
		}
		public StringAttribute TierAttribute
		{
			get{return tier;}
		}
		public BoolAttribute IsValidAttribute
		{
			get{return isValid;}
		}
		public string RegGroup
		{
			get{return regGroup.Value;}
			set{regGroup.Value = value;}
		}

		public string YearGroup
		{
			get{return yearGroup.Value;}
			set{yearGroup.Value = value;}
		}

		public string House
		{
			get{return house.Value;}
			set{house.Value = value;}
		}

		public string AdmissionNumber
		{
			get{return admissionNumber.Value;}
			set{admissionNumber.Value = value;}
		}

		public string Boarder
		{
			get{return boarder.Value;}
			set{boarder.Value = value;}
		}

		public string PupilRef
		{
			get{return pupilRef.Value;}
			set{pupilRef.Value = value;}
		}

		public string Tier
		{
			get{return tier.Value;}
			set{tier.Value = value;}
		}
		public int SiblingDiscountPosition
		{
			get{return siblingDiscountPosition.Value;}
			set
			{
				siblingDiscountPosition.Value = value;
			}
		}
		public bool IsValid
		{
			get{return isValid.Value;}
			set{isValid.Value = value;}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns true as soon as any payer relationship reports the charge for this code and
		/// interim flag; an empty payer list gives false.
		/// </summary>
		public bool ExistsCharge(int chargeCodeId, bool interim)
		{
			foreach(FinancialRelationshipSummary fin in finacialRealtionships)
			{
				if(fin.ExistsCharge(chargeCodeId, interim))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Matches relationId against each payer's PayerPayForLinkIDAttribute value; an empty payer
		/// list gives false.
		/// </summary>
		public bool ExistsRelation(int relationId)
		{
			foreach(FinancialRelationshipSummary fin in finacialRealtionships)
			{
				if(fin.PayerPayForLinkIDAttribute.Value == relationId)
					return true;
			}
			return false;
		}
		#endregion

		#region Constructors
		public FeesChargeableStudent()
		{

		}

		/// <summary>
		/// Runs the base Populate first, then this class's doPopulate, which calls base.doPopulate
		/// before binding the school columns.
		/// </summary>
		public FeesChargeableStudent(DataRow dataRow) : this()
		{
			base.Populate(dataRow);
			this.doPopulate(dataRow);
		}

		/// <summary>
		/// Copies every field that Assign(FeesChargeableStudent) copies, including a fresh payer
		/// list.
		/// </summary>
		public FeesChargeableStudent(FeesChargeableStudent FeesChargeableStudent): this()
		{
			this.Assign(FeesChargeableStudent);
		}

		/// <summary>
		/// Copies only the person summary; the school fields and payer list stay empty as
		/// constructed.
		/// </summary>
		public FeesChargeableStudent(PersonSummary personSummary):base(personSummary){}
		#endregion

		//This method will be called to assign only
		//relationships which are associated with this Chargeable student.
		#region Methods
		public void AssignRelationships(FinancialRelationshipSummarys allFinacialRelationships)
		{
			// Replaces the payer list with a new one that keeps only relationships whose
			// ChargeablePersonId equals this student's ID and which are active. For example, from
			// relationships for persons 5, 7 and 7 (the last one inactive), student 7 keeps only
			// the first relationship for 7. When nothing matches, the list is left empty.
			finacialRealtionships = new FinancialRelationshipSummarys();
			foreach(FinancialRelationshipSummary finSummary in allFinacialRelationships)
			{
				if(finSummary.ChargeablePersonId == this.ID
					&& finSummary.Active == true)
				{
					finacialRealtionships.Add(finSummary);
				}
			}
		}

		//This method will be called to assign relationships


		//regardless of their association with this Chargeable student.
		public void AssignRelationships(FinancialRelationshipSummarys allFinacialRelationships, bool assign)
		{
			// The assign flag is not read; it only selects this overload, which adds every
			// relationship given without filtering by person or active state.
			finacialRealtionships = new FinancialRelationshipSummarys();
			foreach(FinancialRelationshipSummary finSummary in allFinacialRelationships)
			{
				finacialRealtionships.Add(finSummary);
			}
		}

		/// <summary>
		/// Calls base.doPopulate first so the person columns are bound, then binds the school
		/// columns by these names; the dob column goes into a field that no property exposes.
		/// </summary>
		protected override void doPopulate(DataRow basicRow)
		{
			base.doPopulate(basicRow);
			SqlBinding.BindAttribute(basicRow,"RegGroup",regGroup);
			SqlBinding.BindAttribute(basicRow,"Year",yearGroup);
			SqlBinding.BindAttribute(basicRow,"House",house);
			SqlBinding.BindAttribute(basicRow,"Latest_AdNo",admissionNumber);
			SqlBinding.BindAttribute(basicRow,"Boarder",boarder);
			SqlBinding.BindAttribute(basicRow,"Pupil_ref",pupilRef);
			SqlBinding.BindAttribute(basicRow,"Tier",tier);
			SqlBinding.BindAttribute(basicRow,"dob",dob);

		}

		/// <summary>
		/// Copies the person summary, then the Value and IsNull of each school string field, then
		/// rebuilds the payer list from the source's list. SiblingDiscountPosition and IsValid are
		/// left as they were.
		/// </summary>
		public virtual void Assign(FeesChargeableStudent feesChargeableStudent)
		{
			base.Assign((PersonSummary) feesChargeableStudent);
			this.regGroup.Value= feesChargeableStudent.regGroup.Value;
			this.regGroup.IsNull = feesChargeableStudent.regGroup.IsNull;
			this.yearGroup.Value = feesChargeableStudent.yearGroup.Value;
			this.yearGroup.IsNull = feesChargeableStudent.yearGroup.IsNull;
			this.house.Value = feesChargeableStudent.house.Value;
			this.house.IsNull = feesChargeableStudent.house.IsNull;
			this.admissionNumber.Value = feesChargeableStudent.admissionNumber.Value;
			this.admissionNumber.IsNull = feesChargeableStudent.admissionNumber.IsNull;
			this.boarder.Value = feesChargeableStudent.boarder.Value;
			this.boarder.IsNull = feesChargeableStudent.boarder.IsNull;
			this.pupilRef.Value = feesChargeableStudent.pupilRef.Value;
			this.pupilRef.IsNull = feesChargeableStudent.pupilRef.IsNull;
			this.tier.Value = feesChargeableStudent.tier.Value;
			this.tier.IsNull = feesChargeableStudent.tier.IsNull;
			finacialRealtionships = new FinancialRelationshipSummarys();
			finacialRealtionships.Add(feesChargeableStudent.finacialRealtionships);
		}
		/// <summary>
		/// Dispatches on the runtime type, testing Student first; any other type, and null, leaves
		/// this object unchanged.
		/// </summary>
		public virtual void Assign(IIDEntity iidEntity)
		{
			if(iidEntity is Student)
				this.Assign(iidEntity as Student);
			else if(iidEntity is FeesChargeableStudent)
				this.Assign(iidEntity as FeesChargeableStudent);
		}
		
		/// <summary>
		/// Lookup fields (registration group, year group, house, boarder) copy the lookup's
		/// Description, or an empty string with IsNull set when the student has none. Tier and the
		/// payer list are not touched.
		/// </summary>
		public virtual void Assign(Student student)
		{
			base.Assign((PersonSummary) student);
			if(!student.RegGroupAttribute.IsNull)
				this.regGroup.Value = student.RegGroupAttribute.Value.Description;
			else 
				this.regGroup.Value = "";
			this.regGroup.IsNull = student.RegGroupAttribute.IsNull;
			if(!student.YearGroupAttribute.IsNull)
				this.yearGroup.Value = student.YearGroupAttribute.Value.Description;
			else
				this.yearGroup.Value = "";
			this.yearGroup.IsNull = student.YearGroupAttribute.IsNull;

			if(student.HouseAttribute.IsNull)
				this.house.Value = "";
			else
				this.house.Value = student.HouseAttribute.Value.Description;
			this.house.IsNull = student.HouseAttribute.IsNull;
			this.admissionNumber.Value = student.AdmissionNumberAttribute.Value;
			this.admissionNumber.IsNull = student.AdmissionNumberAttribute.IsNull;
			if(student.BoarderAttribute.IsNull)
				this.boarder.Value = "";
			else
				this.boarder.Value = student.BoarderAttribute.Value.Description;
			this.boarder.IsNull = student.BoarderAttribute.IsNull;
			this.pupilRef.Value= student.PupilReferenceAttribute.Value;
			this.pupilRef.IsNull = student.PupilReferenceAttribute.IsNull;
		}
		
		#endregion

		#region Overriden Methods
		/// <summary>
		/// Shows the student by legal full name.
		/// </summary>
		public override string ToString()
		{
			return this.LegalFullName;
		}
		#endregion

		#region IIDCodeDescriptionEntity interface methods
		/// <summary>
		/// Maps the interface description onto the pupil reference, so setting Description changes
		/// PupilRef.
		/// </summary>
		public string Description
		{
			get {return this.PupilRef;}
			set {this.PupilRef = value;}
		}

		/// <summary>
		/// Read-only; the person id as text, for example 1234 gives "1234".
		/// </summary>
		public string Code
		{
			get {return this.personID.Value.ToString();}
		}

		#endregion
		#region Bill Line XML Save Methods
		
		/// <summary>
		/// Appends this student's payer lines to the shared parameter; the collection's
		/// BuildBillLineSaveXML calls this for each student in turn before producing the XML.
		/// </summary>
		public void BuildLinesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			this.Payers.GetLinesSaveXMLContent(xmlParameter);
		}

		#endregion

		/// <summary>
		/// Undoes the base class changes first, then runs AbstractAttribute.UndoChanges over this
		/// object.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			AbstractAttribute.UndoChanges(this);
		}

		public override bool Changed()
		{
			bool changed = false;
			changed = base.Changed();
			changed = AbstractAttribute.Changed(this);
			return changed;
		}
		/// <summary>
		/// Sets the read-only flag on the five name attributes of the base class only; the school
		/// fields are unaffected.
		/// </summary>
		public void readOnlyControls(bool setReadonly)
		{
			base.ForenameAttribute.ReadOnly = setReadonly; 
			base.SurnameAttribute.ReadOnly = setReadonly;
			base.MiddleNameAttribute.ReadOnly = setReadonly; 
			base.LegalSurnameAttribute.ReadOnly = setReadonly;  
			base.ChosenNameAttribute.ReadOnly = setReadonly; 
		}

		/// <summary>
		/// Collects, in row order, every row whose person_id_1 equals this student's ID, taking
		/// each sibling's person id from the ID column. The siblings are numbered from 1, and this
		/// student takes the number of the sibling whose PersonID matches its own. For example,
		/// rows for person 7 naming IDs 3, 7 and 9 give positions 1, 2 and 3, so student 7 gets 2.
		/// If no row names this student, the position is left unchanged. Both columns are unboxed
		/// straight to int, so a DBNull value throws InvalidCastException.
		/// </summary>
		public void SetSiblingDiscountPosition(DataTable data)
		{
			FeesChargeableStudents siblings = new FeesChargeableStudents();
			FeesChargeableStudent sibling;
			foreach(DataRow row in data.Rows)
			{
				if((int)row["person_id_1"] == ID)
				{
					sibling = new FeesChargeableStudent();
					sibling.PersonIDAttribute.Value = (int)row["ID"];
					siblings.Add(sibling);
				}
			}
			int pos = 1;
			foreach(FeesChargeableStudent sibling1 in siblings.Value)
			{
				sibling1.SiblingDiscountPosition = pos;
				pos++;
			}
			// When the same person appears more than once, the last match wins.
			foreach(FeesChargeableStudent sibling2 in siblings.Value)
			{
				if(sibling2.PersonID == this.PersonID)
					this.siblingDiscountPosition.Value = sibling2.SiblingDiscountPosition;
			}
		}
	}
}
