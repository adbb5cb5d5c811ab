/*
 * Represents a role as a bit value and a description held in attributes, built from explicit
 * values, a data row or another role. The bit value doubles as ID and the description doubles as
 * Code, so two roles with the same description share a code. The static strings are fixed role
 * names for callers to compare against, and nothing in this class checks a description against
 * them.
 */
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Role.
	/// </summary>
	public class Role : IIDCodeDescriptionEntity
	{	
		#region Variables
		AttributesCollection attributes;
		private IntegerAttribute roleBit = new IntegerAttribute();
		private StringAttribute description = new StringAttribute(1, 30);
		public static readonly string BillPayer = "BillPayer";
        public static readonly string StudentCode = "Student";
        public static readonly string ContactCode = "Contact";
        public static readonly string EmployeeCode = "Employee";
        public static readonly string UserCode = "User";
        public static readonly string CandidateCode = "Candidate";
        public static readonly string GovernorCode = "Governor";
        public static readonly string TeacherCode = "Teacher";
        public static readonly string ParentCode = "Parent";
        public static readonly string ExStudentCode = "Ex-Student";
        public static readonly string ExContactCode = "Ex-Contact";
        public static readonly string ExEmployeeCode = "Ex-Employee";
        public static readonly string ExUserCode = "Ex-User";
        public static readonly string ExCandidateCode = "Ex-Candidate";
        public static readonly string NewParentCode = "New Parent";
        public static readonly string AgentCode = "Agent";
        public static readonly string ApplicantCode = "Applicant";
        public static readonly string EnquirerCode = "Enquirer";
        public static readonly string ProspectivePupilCode = "Prospective Pupil";
	    #endregion
		
		private Role() 
		{
			// Every public constructor chains here so the attributes collection exists before any
			// value is set.
			attributes = new AttributesCollection(this); 
		}

		/// <summary>
		/// Unlike the row and copy constructors, this one does not clear change flags after setting
		/// the values.
		/// </summary>
		public Role(string description, int roleBit) : this()
		{
			this.roleBit.Value = roleBit;
			this.description.Value = description;
		}

		public Role(DataRow row): this()
		{
			SqlBinding.BindAttribute(row, "role", roleBit);
			SqlBinding.BindAttribute(row, "description", description, "-");
			// Flags are cleared after binding, so a role loaded from a row starts with no change
			// flags set.
			ClearChangeFlag();
		}

		public Role(Role sourceRole): this()
		{ 
			// Assign copies all attribute values from the source role before the flags are
			// cleared.
			Assign(sourceRole); 
			ClearChangeFlag();
		}

		public void Assign(Role role)
		{
			this.Attributes.CloneValues(role.Attributes);
		}
		public virtual void ClearChangeFlag()
		{
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				attribute.ClearChangeFlag();
			}
		}

		#region Properties
		public IntegerAttribute RoleBitAttribute
		{get{return roleBit;}}

		public StringAttribute DescriptionAttribute { get{return description;}}

		#endregion

		#region Interface IIDCodeDescriptionEntity
		// Implement Interface IIDCodeDescriptionEntity

		public int ID
		{	
			// ID and Code have getters only: ID reads RoleBit and Code reads Description, so
			// setting either of those also changes what ID or Code returns.
			get{return this.RoleBit;}
		}
		public string Code
		{	
			get{return this.Description;}
		}
		public int RoleBit
		{	
			get{return roleBit.Value;}
			set{roleBit.Value = value;}
		}
		public string Description
		{	
			get{return description.Value;}
			set{description.Value = value;}
		}
		public override string ToString()
		{
			return this.Description;
		}
		public AttributesCollection Attributes
		{	
			get {return attributes;}
		}	
		#endregion
	}
}
