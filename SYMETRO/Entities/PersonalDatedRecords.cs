using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Collection of dated records held for one person.
    /// </summary>
    public class PersonalDatedRecords : System.Collections.CollectionBase
    {
        /// <summary>
        /// Count at the last ClearChangedFlags call. Changed() compares Count with it, so an added
        /// or removed record counts as a change even when every remaining record reports unchanged.
        /// </summary>
        protected int loadCount;
        protected int personId;
        protected InformationDomainEnum informationDomain;

        /// <summary>
        /// Creates an empty collection associated with personIdentifier
        /// This constructor used when adding a personalDatedRecord, but no 
        /// records exist
        /// </summary>
        /// <param name="personIdentifier"></param>
        public PersonalDatedRecords(int personIdentifier)
        {
            personId = personIdentifier;
        }

        /// <summary>
        /// Read-Only property to return the personal identifier.
        /// There is no check if this identifier matches those in the
        /// collection
        /// </summary>
        public int PersonId
        {
            get { return personId; }
        }

        /// <summary>
        /// Gets or sets the information domain of the collection
        /// </summary>
        public InformationDomainEnum InformationDomain
        {
            get { return informationDomain; }
            set { informationDomain = value; }
        }

        /// <summary>
        /// Creates a collection from the items in table. Note that
        /// the table details are valid for one person only
        /// </summary>
        /// <param name="personIdentifier"></param>
        /// <param name="table"></param>
        public PersonalDatedRecords(int personIdentifier, DataTable table)
            : this(personIdentifier)
        {
            Populate(table);
            ClearChangedFlags();
        }

        /// <summary>
        /// Creates a copy collection from the items in the one passed in. Note that
        /// the passed details are valid for one person and this collection also. Used
        /// to preserve the data while editing
        /// </summary>
        /// <param name="personIdentifier"></param>
        /// <param name="valueToClone"></param>
        public PersonalDatedRecords(int personIdentifier, PersonalDatedRecords valueToClone)
            : this(personIdentifier)
        {
            // The new collection holds new PersonalDatedRecord objects built from each source
            // record under personIdentifier, and it reports unchanged until edited.
            foreach (PersonalDatedRecord detail in valueToClone)
                this.Add(new PersonalDatedRecord(personIdentifier, detail));
            ClearChangedFlags();
        }


        /// <summary>
        /// Method to determine if there is any change in the collection since the database load
        /// </summary>
        /// <returns></returns>
        public virtual bool Changed()
        {
            foreach (PersonalDatedRecord detail in this)
                if (detail.Changed())
                    return true;
            // A removal followed by an addition leaves Count equal to loadCount, so that case
            // shows up only through the added record's own Changed().
            if (Count != loadCount)
                //Count has changed since the database load
                return true;
            else
                return false;
        }

        /// <summary>
        /// Method to clear the change flags in the collection
        /// </summary>
        public void ClearChangedFlags()
        {
            foreach (PersonalDatedRecord detail in this.List)
                detail.ClearChangeFlags();
            loadCount = Count;  //mark the changed flag by changing the value of loadCount. Note that
            //The current count may be the same as the old value, so the change in changed() is done here
        }

        /// <summary>
        /// Method to assign collection values in to this one. 
        /// </summary>
        /// <param name="recordsToAssign"></param>
        public virtual void Assign(PersonalDatedRecords recordsToAssign, bool clearChangedFlags)
        {
            // The same record objects are added here, so this collection and recordsToAssign share
            // them. When clearChangedFlags is false, loadCount keeps its earlier value and
            // Changed() compares against the count before the assignment.
            Clear();
            foreach (PersonalDatedRecord record in recordsToAssign)
                this.Add(record);
            if (clearChangedFlags) ClearChangedFlags();
        }

        /// <summary>
        /// Adds an item to the collection
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual int Add(PersonalDatedRecord item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Adds an entire collection to the collection
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public virtual void Add(PersonalDatedRecords items)
        {
            foreach (PersonalDatedRecord item in items)
            {
                // List.Contains matches by Equals, so a record already present is skipped. A
                // repeat inside items is also skipped, because its first occurrence has already
                // been added.
                if (!this.Contains(item))
                    this.Add(item);
            }
        }

        /// <summary>
        /// Method to return the record applicable to a particular date.
        /// Used when the start date <= date <= endDate
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        /// <remarks>A record without an end date applies to any date
        /// on or after its start date.
        /// </remarks>
        public virtual PersonalDatedRecord RecordOnDate(DateTime date)
        {
            // Both bounds are inclusive. The first match in the current list order wins when
            // records overlap, and null is returned when no record covers the date.
            foreach (PersonalDatedRecord detail in List)
            {
                if (detail.StartDate <= date)
                    if (detail.EndDateAttribute.IsNull || detail.EndDate >= date)
                        return detail;
            }
            return null;
        }

        /// <summary>
        /// Remove the specified item from the list
        /// </summary>
        /// <param name="item"></param>
        public virtual void Remove(PersonalDatedRecord item)
        {
            List.Remove(item);
        }

        /// <summary>
        /// Method to determine if the collection contains a specified dated record
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(PersonalDatedRecord item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// Item[ index ] Indexer for the dated records
        /// </summary>
        public PersonalDatedRecord this[int index]
        {
            get { return (PersonalDatedRecord)List[index]; }
        }

        /// <summary>
        /// Loads a whole collection in one operation from a data table
        /// </summary>
        /// <param name="table"></param>
        public virtual void Populate(DataTable table)
        {
            Clear();
            foreach (DataRow row in table.Rows)
                this.Add(new PersonalDatedRecord(personId, row));
            // ArrayList.Sort uses the records' IComparable implementation and throws
            // InvalidOperationException if they do not provide one.
            Sort();
            ClearChangedFlags();    // Loading the datatable to DatedRecord objects sets the changed indicators. Thus, need to clean again
        }

        /// <summary>
        /// XML Formatting procedure
        /// </summary>
        /// <returns></returns>
        public virtual string ToXmlParameter(bool changedOnly)
        {
            DatabaseXMLParameter xmlData = new DatabaseXMLParameter();
            foreach (PersonalDatedRecord detail in List)
            {
                // && binds tighter than ||, so this reads (changedOnly && Changed()) ||
                // !changedOnly. With no rows appended, the field names from GetFieldNames are
                // still passed to XMLContent.
                if (changedOnly == true && detail.Changed() || changedOnly == false)
                    xmlData.AppendData(detail.FieldValues());
            }
            return xmlData.XMLContent(PersonalDatedRecord.GetFieldNames());
        }

        /// <summary>
        /// Sort the collection in start date order
        /// </summary>
        public void Sort()
        {
            this.InnerList.Sort();
        }

        /// <summary>
        /// Gets a list of the records that overlap one period of time:
        /// all records that start before the end date
        /// AND end after the start date
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public PersonalDatedRecords GetRecordsAt(DateTime startDate, DateTime endDate)
        {
            PersonalDatedRecords records = new PersonalDatedRecords(this.personId);
            records.informationDomain = this.informationDomain;
            foreach (PersonalDatedRecord record in this)
            {
                // Both boundaries are exclusive. For a period of 1 to 31 January, a record ending
                // on 1 January or starting on 31 January is left out. The result shares the record
                // objects, and its flags are never cleared, so its Changed() is true whenever it
                // holds a record.
                if (!(record.StartDate >= endDate)                                                      //Record starts after end of required period
                        && !(record.EndDate <= startDate))                                              //Record ends before start of required period
                    records.Add(record);
            }
            records.Sort();
            return records;
        }

        public bool Valid(ValidationErrors errors)
        {
            bool valid = true;

            foreach (PersonalDatedRecord item in this)
            {
                // && short-circuits, so once one record fails, later records are not validated and
                // errors holds entries only up to the first failing record.
                valid = valid && item.Valid(errors);
            }
            return valid;
        }

        public void SetReadOnly(bool readOnly)
        {
            foreach (PersonalDatedRecord detail in this)
            {
                detail.SetReadOnly(readOnly);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when detail belongs to another person. Otherwise it
        /// trims or drops the other records that overlap detail's period, then updates the record
        /// with the same ID or adds detail, and re-sorts.
        /// </summary>
        public virtual bool ApplyById(PersonalDatedRecord detail)
        {
            bool res = false;

            if (detail.PersonId == this.personId)
            {
                PersonalDatedRecord myActiveDetail = null;

                foreach (PersonalDatedRecord myDetail in this.List)
                {
                    // There is no break, so when several records share the ID, the last one is
                    // used.
                    if (myDetail.ID == detail.ID)
                    {
                        myActiveDetail = myDetail;
                    }
                }

                // Make sure that all the dates are unique for this time period
                Hashtable recordsToRemove = new Hashtable();
                foreach (PersonalDatedRecord myDetail in this.List)
                {
                    if (myDetail != myActiveDetail)
                    {
                        // A record that starts on or before the new start and is still open at it
                        // is cut short. For a new start of 10:00, its end becomes 09:59.
                        if ((myDetail.StartDate <= detail.StartDate) && (PersonalDatedRecord.GetEndDate(myDetail.EndDateAttribute) >= detail.StartDate))
                        {
                            myDetail.EndDateAttribute.Value = detail.StartDate.AddMinutes(-1);
                        }
                        // A record starting after the new one, by its end, and ending at or after
                        // its end is pushed back. For a new end of 17:00, its start becomes 17:01.
                        if ((myDetail.StartDate > detail.StartDate) && (myDetail.StartDate <= PersonalDatedRecord.GetEndDate(detail.EndDateAttribute)) && (PersonalDatedRecord.GetEndDate(myDetail.EndDateAttribute) >= PersonalDatedRecord.GetEndDate(detail.EndDateAttribute)))
                        {
                            myDetail.StartDateAttribute.Value = PersonalDatedRecord.GetEndDate(detail.EndDateAttribute).AddMinutes(1);
                        }
                        // These tests see dates already changed above. A record with the same
                        // start as detail is first cut to end a minute earlier, then falls inside
                        // detail's period and is removed.
                        if ((myDetail.StartDate >= detail.StartDate) && (PersonalDatedRecord.GetEndDate(myDetail.EndDateAttribute) <= PersonalDatedRecord.GetEndDate(detail.EndDateAttribute)))
                        {
                            recordsToRemove.Add(myDetail, myDetail);
                        }
                        else if (myDetail.Duration <= TimeSpan.Zero)
                        {
                            recordsToRemove.Add(myDetail, myDetail);
                        }
                    }
                }

                foreach (object toRemoveDetail in recordsToRemove.Values)
                {
                    this.List.Remove(toRemoveDetail);
                }

                // An existing record takes the incoming values. Otherwise the incoming object
                // itself is added and becomes shared with the caller.
                if (myActiveDetail != null)
                {
                    myActiveDetail.ApplyChanges(detail);
                }
                else
                {
                    this.Add(detail);
                }

                // Moved start dates and a newly added record can break start order.
                this.Sort();
                res = true;
            }
            return res;
        }



    }
}
