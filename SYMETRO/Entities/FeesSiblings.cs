/*
 * Keeps the list of sibling links for a person, stored as the value of a list attribute backed by
 * an ArrayList. Callers fill it from query results through the Populate overloads or CopySiblings,
 * and edit it with Add and Remove. They then call Valid, which checks each live link and rejects
 * the same person appearing twice, before GetSaveXMLContent turns every entry into one XML payload
 * for saving. The class also acts as its own comparer, so Sort can order the links by the
 * sibling's date of birth.
 */
using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	public class FeesSiblings : ListAttribute, IComparer
    {
		public ValidationErrors ValidationErrors = new ValidationErrors();

        public FeesSiblings() : base(InformationDomainEnum.latestcharge)
        {
		}
		
		/// <param name="table"></param>
        public void Populate(DataTable table, int mainPersonId)
		{			
			// Only this overload clears the list first; the other overloads append to whatever is
			// already there.
			Value.Clear();

			foreach(DataRow row in table.Rows)
			{
                // The row for the main person themself is skipped, and status comes from the row
                // rather than being forced.
                if ((int)row["ID"] != mainPersonId)
                    this.Value.Add(new FeesSibling(row, false));
			}
		}

        public void Populate(DataSet dSet)
		{ 
            FeesSibling newSibling;         
			// Reads only the first table and marks each link Updated, whatever status the row
			// held.
			foreach(DataRow row in dSet.Tables[0].Rows)
			{                
                newSibling = new FeesSibling(row, false);
                newSibling.Status = (int)FeesEntityStatusEnum.Updated;
                this.Value.Add(newSibling);
			}
		}

        public void Populate(DataTable table, bool populateSiblings)
        {
            FeesSibling newSibling;            
            foreach (DataRow row in table.Rows)
            {                
                newSibling = new FeesSibling(row, false);
                newSibling.Status = (int)FeesEntityStatusEnum.Updated;
                // Drops a row whose person is already listed, including one repeated earlier in
                // the same table.
                if (!ContainsId(newSibling.SiblingPerson.ID))
                {
                    this.Value.Add(newSibling);
                }
            }            
        }

        public void Populate(DataTable table, int mainPersonId, bool resetToDefault)
		{
            FeesSibling newSibling;            
			foreach(DataRow row in table.Rows)
			{				
                // Links built here are flagged as the default family link; each object is made
                // before the main-person row is filtered out.
                newSibling = new FeesSibling(row, true);
                newSibling.Status = (int)FeesEntityStatusEnum.Updated;
                if ((int)row["ID"] != mainPersonId)
                    this.Value.Add(newSibling);
			}
		}        
		
		/// <param name="item"></param>
		public void Add(FeesSibling item)
		{
			this.Value.Add(item);
		}

		/// <param name="index"></param>
		public void Remove(int index)
		{
			// Out-of-range indexes are ignored rather than raising an error.
			if (index >= 0 && index < this.Value.Count)
				this.Value.RemoveAt(index);
		}

		/// <param name="item"></param>
		public void Remove(FeesSibling item)
		{
			this.Value.Remove(item);
		}

		/// <param name="index"></param>
		public FeesSibling Item(int index)
		{
			// Returns null if the stored object is not a FeesSibling.
			return this.Value[index] as FeesSibling;
		}
		
		public bool ContainsId(int id)
		{
			foreach (FeesSibling current in this.Value)
			{
				// Matches on SiblingPerson.ID, so every listed link must have a sibling person.
				if (current.SiblingPerson.ID == id)
					return true;
			}
			return false;
		}

        #region Validate & Changed Methods
        /// <returns></returns>
        public override bool Valid()
        {
			// The per-link and duplicate checks only run if the base list validation passes.
			bool status = base.Valid();

            if (status)
            {
                ValidationErrors.Clear();

                // Deleted links are skipped, and once one link fails, && stops calling Valid on
                // the later links.
                foreach (FeesSibling currentSibling in Value)
                {
                    if(currentSibling != null && (FeesEntityStatusEnum)currentSibling.Status != FeesEntityStatusEnum.Deleted)//Do check only for New/Updated/Unchanged category of sibiling. Deleted sibling is to be ignored.
                        status = status && currentSibling.Valid();

                    if (!status)
                    {
                        ValidationErrors += currentSibling.ValidationErrors;
                    }
                }

                // Runs a pairwise check over non-deleted links only while everything is still
                // valid. For example, with persons [7, 9, 7] the first and third match, the error
                // names the third, and the search stops.
                for (int currentPos = 0; (status && currentPos < this.Value.Count); currentPos++)
                {
                    FeesSibling currentSibling = Value[currentPos] as FeesSibling;                        

                    if (currentSibling != null && (FeesEntityStatusEnum)currentSibling.Status != FeesEntityStatusEnum.Deleted)
                    {
                        for (int next = currentPos + 1; (status && next < this.Value.Count); )
                        {
                            FeesSibling nextSibling = Value[next++] as FeesSibling;

                            if (nextSibling != null && (FeesEntityStatusEnum)nextSibling.Status != FeesEntityStatusEnum.Deleted)
                            {
                                if (currentSibling.HasSameSiblingPerson(nextSibling))
                                {
                                    status = false;
                                    ValidationErrors.Add(new ValidationError("Same sibling "
                                                                                    + " is found more than once",
                                                                                    "Siblings", nextSibling));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <returns></returns>
        public bool Changed()
        {
            bool status = false;
            foreach (FeesSibling sibling in Value)
            {
                // Short-circuits after the first changed link.
                status = status || sibling.Changed();
            }
            return status;
        }
        #endregion

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        public void Sort()
        {
            // Sorting a copy and refilling Value keeps the same list instance that the attribute
            // holds.
            ArrayList sortableList = new ArrayList(this.Value);
            sortableList.Sort(this);
            this.Value.Clear();

            foreach (object item in sortableList)
            {
                this.Value.Add(item);
            }
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            FeesSibling s1 = x as FeesSibling;
            FeesSibling s2 = y as FeesSibling;

            // Orders by the sibling's DateOfBirth ascending, so the earliest comes first; both
            // arguments must be FeesSibling objects with a sibling person.
            return s1.SiblingPerson.DateOfBirth.CompareTo(s2.SiblingPerson.DateOfBirth);
        }

        #endregion

        public void CopySiblings(FeesSiblings newSiblings, int personId)
        {
            bool isDuplicate;
            foreach (FeesSibling newSibling in newSiblings.Value)
            {
                isDuplicate = false;
                // An incoming link is skipped if any current link has the same sibling person, or
                // if its sibling is the main person of a current link.
                foreach (FeesSibling _sibling in Value)
                {
                    if (_sibling.HasSameSiblingPerson(newSibling))
                    {
                        isDuplicate = true;
                        break;
                    }

                    if (_sibling.IsSiblingMainPerson(newSibling)) // for main person==sibling
                    {
                        isDuplicate = true;
                        break;
                    }
                }

                if (!isDuplicate)
                {
                    // The incoming object itself is changed and added, not a copy, so the source
                    // collection sees the new main person, status and zero SiblingId. Later
                    // incoming links are also checked against the ones added here.
                    newSibling.MainPersonId = personId;
                    newSibling.Status = (int)FeesEntityStatusEnum.Updated;
                    newSibling.SiblingId = 0;
                    Add(newSibling);
                }
            }
        }

        public void SetReadOnly()
        {
            foreach (FeesSibling sibling in Value)
                sibling.SetReadOnly();
        }


        #region XML Generation Methods
        /// <returns></returns>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            
            foreach (FeesSibling _sibling in Value)
            {
                // Every link is written, including ones marked Deleted, so their status reaches
                // the saved payload.
                _sibling.GenerateSiblingXML(xmlParameter);                
            }

            //Transform the XML to specific column order only obtained from FeesSiblibg calss definition.
            return xmlParameter.XMLContent(FeesSibling.GetSaveXMLColumnNames());
        }
        #endregion
    }
}
