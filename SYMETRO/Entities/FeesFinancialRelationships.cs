namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Xml;


    ///<summary>
    ///</summary>
    public class FeesFinancialRelationships : ListAttribute
	{
		//////////////////////////////////////////////////////
		// CONSTRUCTOR 
		//////////////////////////////////////////////////////
        public FeesFinancialRelationships() { }

		///<summary>
		///</summary>
        ///<param name="domain"></param>
        public FeesFinancialRelationships(InformationDomainEnum domain) : base(domain) { }
        ///<summary>
        ///</summary>
        ///<param name="domain"></param>
        ///<param name="dataTable"></param>
        ///<param name="dataTableInstalments"></param>
        public FeesFinancialRelationships(InformationDomainEnum domain, DataTable dataTable, DataTable dataTableInstalments) : base(domain)
		{
            // Populate clears the list before adding rows, so constructing from a table always
            // starts from an empty collection.
            Populate(dataTable, dataTableInstalments);
		}
		
        ///<summary>
        ///</summary>
        ///<param name="dataTable"></param>
        ///<param name="dataTableInstalments"></param>
        public void Populate(DataTable dataTable, DataTable dataTableInstalments)
		{
			// The list is emptied first, so calling Populate again replaces the relationships
			// instead of appending duplicates.
			this.Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Each relationship receives the whole instalments table, not a filtered subset.
				this.Add(new FeesFinancialRelationship(dataRow, dataTableInstalments));
			}
		}


        ///<summary>
        ///</summary>
        ///<param name="dataTable"></param>
        ///<param name="populateDates"></param>
        public void Populate(DataTable dataTable, bool populateDates)
		{
			// Clearing first means the populateDates overload also replaces the list's earlier
			// contents.
			this.Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesFinancialRelationship(dataRow,populateDates));
			}
		}

        ///<summary>
        ///</summary>
        ///<param name="dataTable"></param>
        public void Populate(DataTable dataTable)
		{
            // This overload does not clear the list: it refreshes relationships already present
            // and ignores rows whose payer_payfor_link_id matches none of them.
            foreach (DataRow dataRow in dataTable.Rows)
			{
                //update all charges based on the key
                foreach (FeesFinancialRelationship relation in Value)
                {
                    // The cast to int throws if the column is DBNull or not stored as an int.
                    if (relation.PayerPayForLinkId == (int)dataRow["payer_payfor_link_id"])
                    {
                        // Only the first relationship with a matching link id is refreshed for
                        // each row.
                        relation.Populate(dataRow);
                        break; // we can break out of `this` nested foreach, because we found a match
                    }
                }
			}
		}

        ///<summary>
        ///</summary>
        ///<param name="dataTable"></param>
        public void PopulateForCreditRefund(DataTable dataTable)
		{
			// The list is cleared first, so only rows from this table remain afterwards.
			this.Value.Clear();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				this.Add(new FeesFinancialRelationship(dataRow));
			}
		}

        ///<summary>
        ///</summary>
        ///<param name="relation"></param>
        public void Add(FeesFinancialRelationship relation)
		{
			this.Value.Add(relation);
		}

        ///<summary>
        ///</summary>
        ///<param name="index"></param>
        ///<param name="relation"></param>
        public void Insert (int index, FeesFinancialRelationship relation)
		{
			this.Value.Insert(index,relation);
		}

        ///<summary>
        ///</summary>
        ///<param name="index"></param>
        public void Remove (int index)
		{
			// An out-of-range index is ignored silently rather than throwing.
			if( index >=0 && index < this.Value.Count )
			{
				this.Value.RemoveAt(index);
			}
		}

        ///<summary>
        ///</summary>
        ///<param name="relation"></param>
        public void Remove (FeesFinancialRelationship relation)
		{
			this.Value.Remove(relation);
		}


        ///<summary>
        ///</summary>
        ///<param name="itemIndex"></param>
        ///<returns></returns>
        public FeesFinancialRelationship Item(int itemIndex)
		{
			// The "as" cast returns null when the element at this index is not a
			// FeesFinancialRelationship.
			return this.Value[itemIndex] as FeesFinancialRelationship;
		}

        ///<summary>
        ///</summary>
        public void ClearChangeFlags ()
		{
			// Tell this object to clear its change flags
			this.ClearChangeFlag();
			// Clearing the collection's own flag does not clear the elements' flags, so each
			// relationship is cleared in turn.
			foreach (FeesFinancialRelationship relation in Value) 
			{
				relation.ClearChangeFlags();
			}
		}

        ///<summary>
        ///</summary>
        ///<returns></returns>
        public bool Changed ()
        {
            // Tell the object to check for changes within its elements
            bool changed = base.Changed();
            foreach (FeesFinancialRelationship relation in Value) 
            {
                // Because of the short-circuit, once changed is true the remaining relationships
                // are not asked whether they changed.
                changed = changed || relation.Changed();
            }
            return changed;
        }

        ///<summary>
        ///</summary>
        ///<param name="relations"></param>
        ///<returns></returns>
        public FeesFinancialRelationships GetPayers(FeesFinancialRelationships relations)
		{
			// The temporary list holds the same relationship references as this list, since the
			// original relation is added, not newRel.
			FeesFinancialRelationships tempRels = new FeesFinancialRelationships(InformationDomainEnum.Rules);
            FeesFinancialRelationship newRel;

            foreach (FeesFinancialRelationship relation in Value)
            {
                newRel = new FeesFinancialRelationship();
                // newRel receives a copy of the relation's values but is never stored afterwards.
                newRel.Assign(relation);
                tempRels.Value.Add(relation);
            }

            foreach (FeesFinancialRelationship relation in relations.Value)
            {
                // Contains removes matches from this list's Value while iterating over tempRels,
                // so this list can be changed during the loop.
                Contains(relation, tempRels);                
            }
			// The method returns this instance, after any removals made by Contains, not tempRels.
			return this;
		}

        /// <summary>
        /// This method will remove the rel instance from rels collections if rel contains 
        /// the same payer_id for a row exists in rels collection. </summary>
        ///<param name="rel"></param>
        ///<param name="rels"></param>
        public void Contains (FeesFinancialRelationship rel, FeesFinancialRelationships rels)
		{
			// When rel is marked Deleted, nothing is removed.
			foreach (FeesFinancialRelationship relation in rels.Value)
			{
				if(rel.Status != FeesEntityStatusEnum.Deleted)
				{
					if (relation.PayerPayForLinkId == rel.PayerPayForLinkId)
					{
						// The removal is applied to this collection's Value, not to rels, the list
						// being iterated.
						Value.Remove(relation);
					}
				}
			}
		}
        
        

        ///<summary>
        ///</summary>
        ///<returns></returns>
        public string GetSaveXML()
        {
            //Create the XML parameter generator
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (FeesFinancialRelationship relation in Value)
            {
                relation.BuildSaveXML(xmlParameter);
            }
            // The column names come from FeesInstalment, so each relationship has to append values
            // in that order.
            return xmlParameter.XMLContent(FeesInstalment.GetSaveXMLColumnNames());
        }

        /// <summary>
        /// This method gets the relationship between the financial 
        /// units sorted out with the payer relationship to a bill </summary>
        ///<returns></returns>
        public string GetPayerIdXML()
        {
            //Create the XML parameter generator
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (FeesFinancialRelationship relation in Value)
            {
                relation.BuildPayerIdXML(xmlParameter);
            }
            // The relationship's own column list is used here, so BuildPayerIdXML must append
            // values in that column order.
            return xmlParameter.XMLContent(FeesFinancialRelationship.GetSaveXMLColumnNames());
        }

        ///<summary>
        ///</summary>
        ///<returns></returns>
        protected override IList createEmptyList()
		{
			// The base list is a non-generic ArrayList, so elements are cast whenever they are
			// read.
			return new ArrayList();
		}
		
        /**************** XML based SaveRelationships() *****************************/

        ///<summary>
        ///</summary>
        ///<returns></returns>
        public string GetSaveXMLForInstalments()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Each relationship appends its rows under the single "data" root element created
            // here.
            this.createXMLDocument(xmlDoc);

            foreach (FeesFinancialRelationship relation in Value)
            {
                relation.BuildSaveXMLforInstalments(xmlDoc);
            }
            return xmlDoc.InnerXml.ToString();
        }

        ///<summary>
        ///</summary>
        ///<returns></returns>
        public string GetPayerIdXMLForInstalments()
        {
            XmlDocument xmlDoc = new XmlDocument();
            this.createXMLDocument(xmlDoc);

            foreach (FeesFinancialRelationship relation in Value)
            {
                relation.BuildPayerIdXMLForInstalments(xmlDoc);
            }
            return xmlDoc.InnerXml.ToString();
        }

        private void createXMLDocument(XmlDocument xmlDoc)
        {
            // The XML declaration is added before the root element.
            XmlDeclaration xmlDec = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            xmlDoc.AppendChild(xmlDec);
            XmlElement xmlRoot = xmlDoc.CreateElement("data");
            xmlDoc.AppendChild(xmlRoot);
        }
	}	
}
