/*
 * Holds a person's addresses as PersonAddress objects and offers typed list operations, with the
 * IAddressCollection members forwarding to them. Load builds a Cohabitees set from one table, then
 * creates one PersonAddress per address row and sorts the result. The three save-XML methods each
 * let every address append its rows to a fresh DatabaseXMLParameter and then format them under a
 * fixed set of column names. Validate first checks each changed address on its own. It then looks
 * for overlapping date ranges among addresses of the same type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
    public class PersonAddressCollection : CollectionBase, IAddressCollection, IEnumerable
    {
        #region Constructor

        /// <summary>
        /// Passed to every PersonAddress that Load builds; the parameterless constructor sets it to
        /// Person.
        /// </summary>
        private InformationDomainEnum informationDomain;

        public PersonAddressCollection()
            : this(InformationDomainEnum.Person)
        { }

        public PersonAddressCollection(InformationDomainEnum informationDomain)
            : base()
        {
            this.informationDomain = informationDomain;
        }

        #endregion

        public void Load(DataTable addressTable, DataTable cohabiteeTable, PersonType personType)
        {
            // The cohabitee table is read once and the same Cohabitees object is handed to every
            // address constructor below.
            Cohabitees cohabitees = new Cohabitees();
            cohabitees.Populate(cohabiteeTable);

            // Clearing first makes a reload replace the contents rather than append to them.
            Clear();
            foreach (DataRow addressRow in addressTable.Rows)
            {
                Add(new PersonAddress(informationDomain, addressRow, cohabitees, personType));
            }

            // Sorting happens once, after all rows are added, so the order comes from
            // PersonAddress's own comparison.
            this.Sort();
        }

        #region methods of CollectionBase class

        public int Add(PersonAddress item)
        {
            return (List.Add(item));
        }

        public void Insert(int index, PersonAddress item)
        {
            this.List.Insert(index, item);
        }

        public void Remove(PersonAddress item)
        {
            this.List.Remove(item);
        }

        #endregion

        #region methods of ArrayList class

        public int IndexOf(PersonAddress item)
        {
            return this.List.IndexOf(item);
        }

        /// <summary>
        /// A linear scan by ID that returns the first match, or -1 when none matches;
        /// GenerateUniqueID relies on that -1.
        /// </summary>
        public int IndexOf(int addressID)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (addressID == this[i].ID)
                {
                    return i;
                }
            }
            return -1;

        }

        public bool Contains(PersonAddress item)
        {
            return this.List.Contains(item);
        }

        public void CopyTo(PersonAddress[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        /// <summary>
        /// An address still in the New state is dropped from the list outright. Any other address
        /// stays in the list and is passed to its own Delete.
        /// </summary>
        public void Delete(PersonAddress item)
        {
            if (AddressState.New == item.State)
            {
                this.Remove(item);
            }
            else
            {
                item.Delete();
            }
        }
        #endregion

        #region Public properties

        public PersonAddress this[int index]
        {
            get { return ((PersonAddress)List[index]); }
        }

        public AddressState State
        {
            // Returns Updated as soon as any address is not Unchanged, whether it is New, Deleted
            // or Updated. An empty collection reports Unchanged.
            get
            {
                AddressState state = AddressState.Updated;
                foreach (PersonAddress personAddress in this)
                {
                    if (AddressState.Unchanged != personAddress.State)
                    {
                        return (state);
                    }
                }
                return AddressState.Unchanged;
            }
        }

        #endregion
        /// <summary>
        /// Sort addresses.
        /// </summary>
        public void Sort()
        {
            // ArrayList.Sort with the default comparer, so each PersonAddress must be comparable
            // to the others.
            InnerList.Sort();
        }

        // Generate XML to save residencies
        public string GetResidencysSaveXML()
        {
            // One parameter collects the residency rows of all addresses before they are turned
            // into XML with PersonAddress's save column names.
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (PersonAddress personAddress in this)
            {
                personAddress.BuildResidencySaveXML(parameter);
            }
            return (parameter.XMLContent(PersonAddress.GetSaveXMLColumnNames()));
        }

        // Generate XML to save residency' address information
        public string GetResidencysAddressSaveXML()
        {
            // Same pattern as residencies, but each address contributes its address fields under
            // Address's field names.
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (PersonAddress personAddress in this)
            {
                personAddress.BuildAddressXML(parameter);
            }
            return (parameter.XMLContent(Address.GetFieldNames()));
        }

        // Generate XML to save cohabitee information
        public string GetCohabiteesSaveXML()
        {
            // Same pattern again, collecting every address's cohabitee rows under Cohabitee's save
            // column names.
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            foreach (PersonAddress personAddress in this)
            {
                personAddress.BuildResidenceCohabiteesSaveXML(parameter);
            }
            return (parameter.XMLContent(Cohabitee.GetSaveXMLColumnNames()));
        }

        public PersonAddressCollection GetCurrentAddresses(DateTime effectiveDate)
        {
            // The result holds the same PersonAddress objects, not copies, and uses the Person
            // domain whatever this collection's domain is.
            PersonAddressCollection personAddresses = new PersonAddressCollection();
            foreach (PersonAddress personAddress in this)
            {
                if (personAddress.IsCurrent(effectiveDate))
                {
                    personAddresses.Add(personAddress);
                }
            }
            return (personAddresses);
        }

        public int GenerateUniqueID()
        {
            // Make sure new added address is always before existing address
            for (int addressIndex = -1; addressIndex > int.MinValue; addressIndex--)
            {
                if (0 > IndexOf(addressIndex))
                {
                    return (addressIndex);
                }
            }

            // Reached only if every value from -1 down to just above int.MinValue is taken.
            throw new Exception("Unique Residency ID cannot be generated");
        }

        public ValidationErrors Validate()
        {
            ValidationErrors errors = new ValidationErrors();
            foreach (PersonAddress address in this)
            {
                // Deleted and Unchanged addresses skip the per-address checks, and any error found
                // here stops validation before the overlap check.
                if ((AddressState.Deleted != address.State) && (AddressState.Unchanged != address.State))
                {
                    errors.Add(address.Validate());
                }
            }
            if (0 != errors.Count)
            {
                return (errors);
            }

            // Collects the distinct AddressType IDs of the non-deleted addresses that have a type
            // set.
            ArrayList addressIDs = new ArrayList();
            foreach (PersonAddress address in this)
            {
                if (AddressState.Deleted != address.State)
                {
                    // A type attribute that is set but resolves to no AddressType ends validation
                    // at once with this single error.
                    if (!address.AddressTypeAttribute.IsNull && (null == address.AddressType))
                    {
                        errors.Add(new ValidationError(string.Format("{0}: Address type cannot be empty", address.SingleLineAddress), string.Empty));
                        return (errors);
                    }
                    if (!address.AddressTypeAttribute.IsNull)
                    {
                        int index = addressIDs.IndexOf(address.AddressType.ID);
                        if (0 > index)
                        {
                            addressIDs.Add(address.AddressType.ID);
                        }
                    }
                }
            }

            // Each type is checked on its own; Unchanged addresses take part here even though they
            // skipped the per-address checks.
            for (int typeIndex = 0; typeIndex < addressIDs.Count; typeIndex++)
            {
                int selectedType = (int)addressIDs[typeIndex];
                PersonAddressCollection addresses = new PersonAddressCollection();
                foreach (PersonAddress address in this)
                {
                    if ((AddressState.Deleted != address.State) && !address.AddressTypeAttribute.IsNull && (address.AddressType.ID == selectedType))
                    {
                        addresses.Add(address);
                    }
                }
                // Neighbouring pairs are compared in the order Sort produces for this subset.
                addresses.Sort();
                if (1 < addresses.Count)
                {
                    for (int number = 0; number < addresses.Count - 1; number++)
                    {
                        // An earlier address with no end date always counts as an overlap.
                        // Touching ranges do too: an end day of 10 with the next start day 10 is
                        // reported, while a next start of 11 passes.
                        if (addresses[number].EndDateAttribute.IsNull || (addresses[number].EndDate >= (addresses[number + 1].StartDate)))
                        {
                            ValidationError error = new ValidationError(string.Format("Address {0} overlaps with {1}",
                                                                addresses[number].SingleLineAddress,
                                                                addresses[number + 1].SingleLineAddress), string.Empty);
                            errors.Add(error);
                        }
                    }
                }
            }
            return errors;
        }

        public void SetReadOnly()
        {
            // Goes through InnerList directly and marks every address, whatever its state.
            foreach (PersonAddress personAddress in InnerList)
            {
                personAddress.SetReadOnly();
            }
        }

        #region IAddressCollection members

        int IAddressCollection.Add(IAddress item)
        {
            // The as cast yields null for an IAddress that is not a PersonAddress, and that null
            // is what reaches the typed method.
            return Add(item as PersonAddress);
        }

        void IAddressCollection.Insert(int index, IAddress item)
        {
            Insert(index, item as PersonAddress);
        }

        int IAddressCollection.IndexOf(IAddress item)
        {
            return IndexOf(item as PersonAddress);
        }

        int IAddressCollection.IndexOf(int addressID)
        {
            return IndexOf(addressID);
        }

        bool IAddressCollection.Contains(IAddress item)
        {
            return Contains(item as PersonAddress);
        }

        void IAddressCollection.Delete(IAddress item)
        {
            Delete(item as PersonAddress);
        }

        void IAddressCollection.Clear()
        {
            Clear();
        }

        int IAddressCollection.Count
        {
            get
            {
                return Count;
            }
        }

        IAddress IAddressCollection.this[int index]
        {
            get { return this[index]; }
        }

        ValidationErrors IAddressCollection.Validate()
        {
            return Validate();
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Returns CollectionBase's enumerator over the inner list, which is what the foreach
            // loops above use.
            return GetEnumerator();
        }

        #endregion
    }
}
