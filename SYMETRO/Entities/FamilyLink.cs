/*
 * Represents one sibling record as a set of typed attribute objects, filled from a data row whose
 * PersonId, Surname, Forename, Reg, Year, Gender, DOB, DOA, DOL and Status columns are bound by
 * populate. Every constructor first sets an information domain on the attributes, either the
 * FamilyLink default or one the caller passes. The constructors that take a row then bind its
 * values. Each field is exposed twice: as the attribute object itself, and as a plain typed
 * property that reads or writes that attribute's Value.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	/// Holds information about a siblings which is 
	/// part pf a sibling link
	/// </summary>
	public class FamilyLink
	{
		#region Attributes
		/// <summary>
		/// Holds the sibling's own id, bound from the PersonId column. It is exposed both as
		/// SiblingIdAttribute and as FamilyLinkId.
		/// </summary>
		protected IntegerAttribute familyLinkId = new IntegerAttribute(0);
		/// <summary>
		/// populate never binds this field and setInformationDomain never touches it. It keeps its
		/// constructed value and domain until it is written through MainPersonId.
		/// </summary>
		protected IntegerAttribute mainPersonId = new IntegerAttribute(0);
		protected StringAttribute siblingSurname = new StringAttribute(true, 0);
		protected StringAttribute siblingForename = new StringAttribute(true, 0);
		protected StringAttribute siblingReg = new StringAttribute(true, 0);
		protected StringAttribute siblingYear= new StringAttribute(true, 0);
		/// <summary>
		/// The gender attribute takes its valid values from LookupCache.GetGenders, through a
		/// collection-reference delegate.
		/// </summary>
		protected EntityAttribute siblingGender = new EntityAttribute(0, new SYMETRO.Entities.AbstractCollectionReference(LookupCache.GetGenders), true);
		protected DateAttribute	siblingDOB = new DateAttribute(0);
		protected DateAttribute	siblingDOA = new DateAttribute(0);
		protected DateAttribute siblingDOL = new DateAttribute(0);
		protected StringAttribute siblingStatus= new StringAttribute(true, 0);
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor sets the FamilyLink domain and leaves every attribute at its
		/// initial value.
		/// </summary>
		public FamilyLink()
		{
			setDefaultInformationDomain();
		}

		public FamilyLink( InformationDomainEnum infoDomain)
		{
			setInformationDomain( infoDomain);
		}


		/// <summary>
		/// The domain is assigned before populate runs, so the attributes already carry it when the
		/// row values are bound.
		/// </summary>
		public FamilyLink( DataRow row )
		{
			setDefaultInformationDomain();
			populate( row );
		}

		/// <summary>
		/// Works like the row constructor above, but sets the caller's domain instead of the
		/// FamilyLink default.
		/// </summary>
		public FamilyLink( DataRow row, InformationDomainEnum infoDomain )
		{
			setInformationDomain( infoDomain );
			populate(row);
		}

		/// <summary>
		/// Copies one column into each attribute by name. Only the ten listed columns are read; any
		/// other columns in the row are ignored.
		/// </summary>
		private void populate( DataRow row )
		{
			// The PersonId column goes into familyLinkId, not into mainPersonId.
			SqlBinding.BindAttribute( row, "PersonId", familyLinkId );
			SqlBinding.BindAttribute( row, "Surname", siblingSurname );
			SqlBinding.BindAttribute( row, "Forename", siblingForename );
			SqlBinding.BindAttribute( row, "Reg", siblingReg );
			SqlBinding.BindAttribute( row, "Year", siblingYear );
			SqlBinding.BindAttribute( row, "Gender", siblingGender );
			SqlBinding.BindAttribute( row, "DOB", siblingDOB );
			SqlBinding.BindAttribute( row, "DOA", siblingDOA);
			SqlBinding.BindAttribute( row, "DOL", siblingDOL);
			SqlBinding.BindAttribute( row, "Status", siblingStatus);
		}
		#endregion

		#region Attribute access 
		/// <summary>
		/// The attribute accessors return the live attribute objects. Changes made through them are
		/// the same changes the plain properties below see.
		/// </summary>
		public IntegerAttribute SiblingIdAttribute
		{
			get 
			{
				return familyLinkId;
			}
		}
		public IntegerAttribute MainPersonIdAttribute
		{
			get 
			{
				return mainPersonId;
			}
		}
		public StringAttribute SiblingforenameAttribute
		{
			get
			{
				return siblingForename;
			}
		}
		public StringAttribute SiblingSurnameAttribute
		{
			get
			{
				return siblingSurname;
			}
		}
		public StringAttribute SiblingRegAttribute
		{
			get
			{
				return siblingReg;
			}
		}

		public StringAttribute SiblingYearAttribute
		{
			get
			{
				return siblingYear;
			}
		}
		public EntityAttribute SiblingGenderAttribute
		{
			get
			{
				return siblingGender;
			}
		}
		public DateAttribute SiblingDOBAttribute
		{
			get
			{
				return siblingDOB;
			}
		}

		public DateAttribute SiblingDOAAttribute
		{
			get
			{
				return siblingDOA;
			}
		}

		public DateAttribute SiblingDOLAttribute
		{
			get
			{
				return siblingDOL;
			}
		}

		public StringAttribute SiblingStatusAttribute
		{
			get
			{
				return siblingStatus;
			}
		}
		#endregion

		#region Properties

		public int FamilyLinkId
		{
			get{return familyLinkId.Value;}
			set{familyLinkId.Value = value;}
		}


		public int MainPersonId
		{
			get { return mainPersonId.Value;}
			set { mainPersonId.Value = value;}
		}

		/// <summary>
		/// Read-only. It joins surname and forename with a comma and a space: surname "A" and
		/// forename "B" give "A, B". There is no matching setter, so names are only set through
		/// populate or the two name attributes.
		/// </summary>
		public string SiblingName
		{
			get
			{
				return siblingSurname.Value + ", " + siblingForename.Value;
			}
		}

		public  string SiblingReg
		{
			get{return siblingReg.Value;}
			set{siblingReg.Value = value;}
		}

		public  string SiblingYear
		{
			get{return siblingYear.Value;}
			set{siblingYear.Value = value;}
		}

		public Gender SiblingGender
		{
			// The cast uses as, so a stored value that is not a Gender reads back as null instead
			// of throwing.
			get{return siblingGender.Value as Gender;}
			set{siblingGender.Value = value;}
		}

		public System.DateTime SiblingDOB
		{
			get{return siblingDOB.Value;}
			set{siblingDOB.Value = value;}
		}

		public System.DateTime SiblingDOA
		{
			get{return siblingDOA.Value;}
			set{siblingDOA.Value = value;}
		}

		public System.DateTime SiblingDOL
		{
			get{return siblingDOL.Value;}
			set{siblingDOL.Value = value;}
		}

		public string SiblingStatus
		{
			get{return siblingStatus.Value;}
			set{siblingStatus.Value = value;}
		}

		#endregion



		#region methods
		/// <summary>
		/// Sets the given domain on every attribute except mainPersonId.
		/// </summary>
		private void setInformationDomain( InformationDomainEnum infoDomain )
		{
			familyLinkId.InformationDomain = infoDomain;
			siblingSurname.InformationDomain = infoDomain;
			siblingForename.InformationDomain = infoDomain;
			siblingReg.InformationDomain = infoDomain;
			siblingYear.InformationDomain = infoDomain;
			siblingGender.InformationDomain = infoDomain;
			siblingDOB.InformationDomain = infoDomain;
			siblingDOA.InformationDomain = infoDomain;
			siblingDOL.InformationDomain = infoDomain;
			siblingStatus.InformationDomain = infoDomain;
		}

		private void setDefaultInformationDomain()
		{
			// Applies the FamilyLink domain through the same per-attribute routine.
			setInformationDomain(InformationDomainEnum.FamilyLink);
		}
		#endregion

	}
}
