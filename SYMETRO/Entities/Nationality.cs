/*
 * Holds one nationality lookup row: an integer id, plus a code and a description bound from the
 * lookup_value_id, nation_code and nation_name columns. The constructors set an information
 * domain, Nation by default. Those that take a row then populate from it. ToString returns the
 * description, so the object displays as its name wherever it is shown as text.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Nationality.
	/// </summary>
	public class Nationality	
	{

		#region Constructors

		/// <summary>
		/// The field initializers at the end of the class run before any constructor body, so the
		/// attributes exist by the time the domain is set here.
		/// </summary>
		public Nationality() 
			: base()
		{
			this.setDefaultInformationDomain();
		}

		public Nationality( InformationDomainEnum informationDomain ) 
		{
			this.setInformationDomain( informationDomain );
		}

		public Nationality( DataRow thisRow )
		{
			this.setDefaultInformationDomain();
			this.populate( thisRow );
		}

		public Nationality( DataRow thisRow, InformationDomainEnum infoDomain)
		{
			this.setInformationDomain( infoDomain );
			this.populate(thisRow);
		}
		#endregion


		#region AttributeAccess 

		public IntegerAttribute NationIDAttribute
		{
			get{return nationID;}
		}

		public StringAttribute NationCodeAttribute
		{
			get{return nationCode;}
		}

		public StringAttribute NationDescAttribute
		{
			get{return nationDesc;}
		}

		#endregion


		#region Properties


		public int NationID
		{
			get { return nationID.Value;}
			set { nationID.Value = value; }
		}
		
		public String NationCode
		{
			get{ return nationCode.Value;}
			set{ nationCode.Value = value;}
		}

		public String NationDesc
		{ 
			get { return nationDesc.Value;}
			set { nationDesc.Value = value;}
		}
		#endregion
		

		#region Class Methods

		/// <summary>
		/// If the description has no value, this returns whatever NationDesc holds for an empty
		/// attribute.
		/// </summary>
		public override string ToString()
		{
			return this.NationDesc;
		}
		#endregion

		#region Populate
		private void populate(DataRow thisRow )
		{
			// Binds through the attribute properties, which return the same objects as the fields.
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", NationIDAttribute);		
			SqlBinding.BindAttribute(thisRow, "nation_code", NationCodeAttribute);			
			SqlBinding.BindAttribute(thisRow, "nation_name", NationDescAttribute);	
		}
		#endregion

		#region InformationDomain
		/// <summary>
		/// Only the code and description get the domain; nationID keeps the one it was constructed
		/// with.
		/// </summary>
		private void setInformationDomain( InformationDomainEnum infoDomain)
		{
			
			nationCode.InformationDomain = infoDomain;			
			nationDesc.InformationDomain = infoDomain;	
		}

		private void setDefaultInformationDomain()
		{
			setInformationDomain( InformationDomainEnum.Nation);
		}
		#endregion
		#region Attributes
		/// <summary>
		/// The id is bounded from 0 to Int32.MaxValue, the code to at most 10 characters and the
		/// description to at most 100.
		/// </summary>
		protected  IntegerAttribute nationID = new IntegerAttribute( 0, Int32.MaxValue, 0 );		
		protected  StringAttribute nationCode = new StringAttribute( 0, 10, 0 );		
		protected  StringAttribute nationDesc = new StringAttribute( 0, 100, 0 );	
		#endregion										
	
						
	}
	
}
