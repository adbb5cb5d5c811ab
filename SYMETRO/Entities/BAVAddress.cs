/*
 * Extends an address with three optional integer links, for person, agency and school, and loads
 * them from the same data row as the base address fields. It can also write them out as one row of
 * an XML save parameter. Both constructors leave the change flags cleared, so an address that was
 * just built or loaded reports no changes until a property is set. GetSaveXMLColumnNames and
 * BuildBAVAddressXML must list their values in the same order.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class BAVAddress : Address
	{
		public ValidationErrors ValidationErrors = new ValidationErrors();
	
		private IntegerAttribute personID		= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private IntegerAttribute agencyID		= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private IntegerAttribute schoolID		= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
	
		public IntegerAttribute PersonIDAttribute
		{
			get{ return personID; }
		}
		public IntegerAttribute AgencyIDAttribute
		{
			get{ return agencyID; }
		}
		public IntegerAttribute SchoolIDAttribute
		{
			get{ return schoolID; }
		}
	
		public int PersonID
		{
			get{ return personID.Value; }
			set{ personID.Value = value; }
		}
		public int AgencyID
		{
			get{ return agencyID.Value; }
			set{ agencyID.Value = value; }
		}
		public int SchoolID
		{
			get{ return schoolID.Value; }
			set{ schoolID.Value = value; }
		}
		
		/// <summary>
		/// The base constructor receives the row first, then Load binds the three ID columns and
		/// clears the change flags.
		/// </summary>
		public BAVAddress( DataRow thisRow ) : base( thisRow )
		{
			Load( thisRow );
		}
		public BAVAddress() : base()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Binds the base fields first, then the three ID columns. ClearChangeFlag runs last so
		/// that values just read from the row do not count as edits.
		/// </summary>
		public override void Load( DataRow thisRow )
		{
			base.Load(thisRow);
		
			SqlBinding.BindAttribute( thisRow, "person_id", PersonIDAttribute );
			SqlBinding.BindAttribute( thisRow, "agency_id", AgencyIDAttribute );
			SqlBinding.BindAttribute( thisRow, "school_id", SchoolIDAttribute );
		
			ClearChangeFlag();		
		}
		public void BuildBAVAddressXML( DatabaseXMLParameter xmlParameter )
		{
			// Each row holds the address ID, then person, agency and school IDs, with DBNull for
			// any unset ID. This order must match GetSaveXMLColumnNames.
			xmlParameter.AppendData( new object[] { ID, PersonIDAttribute.IsNull ? (object) DBNull.Value : PersonID, AgencyIDAttribute.IsNull ? (object) DBNull.Value : AgencyID, SchoolIDAttribute.IsNull ? (object) DBNull.Value : SchoolID } );
		}
		/// <summary>
		/// Column names for the save XML, in the same order as the values that BuildBAVAddressXML
		/// appends.
		/// </summary>
		public static string[] GetSaveXMLColumnNames() 
		{
			return new string[] { "address_id", "person_id", "agency_id", "school_id" };
		}

	}
}
