namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Collections;
	

	// ============================================================================////
	//  Class: ChargeCodeAssociations
	/// <summary>
	/// This class encpsulates a collection of ChargeCodeAssociation objects held in the
	/// Instance data variable "List" as an ArrayList object.
	/// </summary>
	// ----------------------------------------------------------------------------
	public class ChargeCodeAssociations : AbstractCollectionBase
	{

    #region Constructors
    // ---------------------
    public ChargeCodeAssociations()
    {
		
    }

    public ChargeCodeAssociations(DataTable dataTable)
    {
      Populate(dataTable);
    }
    #endregion
    public override InformationDomainEnum InformationDomain
    {
      get {return InformationDomainEnum.Server;}
    }
    #region Public Instance Methods
    // ---------------------
    protected override Type MemberEntityType
    {
		get{return typeof(ChargeCodeAssociation);}			
      
    }

    public override void Populate(DataTable dataTable)
    {
      foreach (DataRow oneRow in dataTable.Rows)
	{
	 // Each row goes through the DataRow constructor, which leaves the association at status 3.
	 List.Add(new ChargeCodeAssociation(oneRow));
	}
    }

		/// <summary>
		/// This method adds a copy of the ChargeCodeAssociation to the collection, not the
		/// instance that is passed in.
		/// </summary>
		/// <param name="chargeCodeAssociation"></param>
		public int Add(ChargeCodeAssociation chargeCodeAssociation)
		{
            
            // Add stores a copy made with Assign; the copy keeps the ID, which Remove matches on.
            ChargeCodeAssociation tempChargeCodeAssociation = new ChargeCodeAssociation();
			tempChargeCodeAssociation.Assign(chargeCodeAssociation);          
			return List.Add(tempChargeCodeAssociation);
          
		}


    public ChargeCodeAssociation GetItem(int index)
    {
      
      return List[index] as ChargeCodeAssociation;
      
    }

    public void Remove(ChargeCodeAssociation chargeCodeAssociation)
    {
		foreach(ChargeCodeAssociation association in List)
		{
			if(association.ID==chargeCodeAssociation.ID)
			{
				List.Remove(association);
				break;
			}
		}
    }

		/// <summary>
		/// Count minus the entries with status 2; for example, 5 items with 2 at status 2 gives 3.
		/// </summary>
		public int GetExistingCount()
		{
			int i=Count;
			foreach(ChargeCodeAssociation chargeCodeAssociation in List)
			{
				if(chargeCodeAssociation.Status==2)
					i=i-1;
			}
			return i;
		}

		public void Assign(ChargeCodeAssociations associations)
		{
			foreach(ChargeCodeAssociation association in associations)
			{
				ChargeCodeAssociation newChargeCodeAssociation= new ChargeCodeAssociation();
				newChargeCodeAssociation.Assign(association);
				this.Add(association);
			}
		}


		/// <summary>
		/// Generate an XML string for all the altered associations reading for storing
		/// </summary>
		public virtual string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			// Only associations whose status is not 3 are appended; with none of them, the XML
			// still gets the column names but has no rows.
			foreach (ChargeCodeAssociation association in this)
			{
				if(association.Status!=3)
					association.GenerateXML(xmlParameter);
			}

			return xmlParameter.XMLContent(ChargeCodeAssociation.GetXMLColumnNames());
		}

	
    #endregion
  }
}
