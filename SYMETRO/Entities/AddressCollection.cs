/*
 * Holds a typed list of Address entities on top of CollectionBase, and exposes it both directly
 * and through IAddressCollection, whose explicit members cast each IAddress to Address and forward
 * to the typed ones. Addresses enter by Add, AddUnique or Load, which rebuilds the list from
 * DataTable rows using the information domain fixed at construction. Deletion happens in two
 * phases: new addresses are dropped from the list, while others stay and are marked, so State,
 * Validate and GetSaveXMLContent still see them. GetSaveXMLContent gathers every address into one
 * XML parameter for saving.
 */
using System.Data;

namespace SYMETRO.Entities
{
    public class AddressCollection : System.Collections.CollectionBase, IAddressCollection
    {
        /// <summary>
        /// Information domain passed to each Address that Load creates from a data row; only the
        /// constructors set it.
        /// </summary>
        private InformationDomainEnum informationDomain;

        /// <summary>
        /// Without an argument the collection uses the ResidentPerson domain.
        /// </summary>
        public AddressCollection()
            : this(InformationDomainEnum.ResidentPerson)
        {
        }

        public AddressCollection(InformationDomainEnum informationDomain)
        {
            this.informationDomain = informationDomain;
        }

        public int Add(Address item)
        {
            return ((System.Collections.IList)List).Add(item);
        }

        /// <summary>
        /// Appends each address of the given collection in its order, with no duplicate check;
        /// compare AddUnique.
        /// </summary>
        public void Add(AddressCollection collection)
        {
            foreach (Address address in collection)
            {
                this.Add(address);
            }
        }

        /// <summary>
        /// An incoming address is skipped only when some address already in this list has the same
        /// non-blank trimmed UPRN and also matches on postcode, house name, house number, apartment
        /// and street, each trimmed and compared ignoring case. Added addresses join List at once,
        /// so duplicates inside the incoming collection are filtered too. An address with a null or
        /// blank UPRN is always added.
        /// </summary>
        public void AddUnique(AddressCollection collection)
        {
            foreach (Address address in collection)
            {
                // Despite its name, this flag ends up true only when a matching address was found,
                // and that is what stops the add.
                bool uniqueAddress = false;
                foreach (Address thisAddress in List)
                {
                    // Reset for each existing address so a partial match from an earlier pass
                    // cannot carry over.
                    uniqueAddress = false;
                    if (!address.UPRNAttribute.IsNull && address.UPRN.Trim().Length > 0 &&
                        !thisAddress.UPRNAttribute.IsNull && thisAddress.UPRN.Trim().Length > 0)
                    {
                        // We have UPRN values to test
                        string addressUPRN = "";
                        if (!address.UPRNAttribute.IsNull)
                        {
                            addressUPRN = address.UPRN.Trim();
                        }

                        string thisAddressUPRN = "";
                        if (!thisAddress.UPRNAttribute.IsNull)
                        {
                            thisAddressUPRN = thisAddress.UPRN.Trim();
                        }

                        uniqueAddress = addressUPRN.Length > 0 && thisAddressUPRN.Length > 0 && addressUPRN == thisAddressUPRN;
                        if (uniqueAddress)
                        {
                            if (string.Compare(address.Postcode.Trim(), thisAddress.Postcode.Trim(), true) == 0 &&
                                string.Compare(address.HouseName.Trim(), thisAddress.HouseName.Trim(), true) == 0 &&
                                string.Compare(address.HouseNumber.Trim(), thisAddress.HouseNumber.Trim(), true) == 0 &&
                                string.Compare(address.Apartment.Trim(), thisAddress.Apartment.Trim(), true) == 0 &&
                                string.Compare(address.Street.Trim(), thisAddress.Street.Trim(), true) == 0)
                            {
                                // Leaving the loop with the flag still true marks the incoming
                                // address as already present.
                                break;
                            }
                            else
                            {
                                uniqueAddress = false;
                            }
                        }
                    }
                }

                if (!uniqueAddress)
                {
                    this.Add(address);
                }
            }
        }

        public void Insert(int index, Address item)
        {
            ((System.Collections.IList)List).Insert(index, item);
        }

        public void Remove(Address item)
        {
            ((System.Collections.IList)List).Remove(item);
        }

        public new Address this[int index]
        {
            get
            {
                return ((System.Collections.IList)List)[index] as Address;
            }
        }

        public int IndexOf(Address item)
        {
            return ((System.Collections.IList)List).IndexOf(item);
        }

        /// <summary>
        /// Linear search by ID that returns the index of the first match, or -1 when no address has
        /// that ID or the list is empty.
        /// </summary>
        public int IndexOf(int addressID)
        {
            for (int i = 0; i < Count; i++)
            {
                if (addressID == this[i].ID)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(Address item)
        {
            return ((System.Collections.IList)List).Contains(item);
        }

        /// <summary>
        /// A function which copies the items from the collection into an array.
        /// </summary>
        /// <param name="array">
        /// The array into which the items are copied.
        /// </param>
		/// <param name="index">
		/// The index into the array at which to start copying.
		/// </param>
        public void CopyTo(Address[] array, int index)
        {
            ((System.Collections.IList)List).CopyTo(array, index);
        }

        /// <summary>
        /// A New address was never stored, so it is simply dropped from the list; any other address
        /// is kept and marked through its own Delete so the removal can be saved.
        /// </summary>
        public void Delete(Address item)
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

        /// <summary>
        /// Reports Updated as soon as one address is not Unchanged, which includes New and Deleted
        /// ones; an empty collection is Unchanged.
        /// </summary>
        public AddressState State
        {
            get
            {
                foreach (Address address in this)
                {
                    if (AddressState.Unchanged != address.State)
                    {
                        return AddressState.Updated;
                    }
                }
                return AddressState.Unchanged;
            }
        }

        /// <summary>
        /// Clearing first makes Load replace the contents rather than extend them; each row becomes
        /// one Address, in row order.
        /// </summary>
        public void Load(DataTable table)
        {
            this.Clear();
            foreach (DataRow row in table.Rows)
            {
                this.Add(new Address(this.informationDomain, row));
            }
        }

        /// <summary>
        /// Every address, whatever its state, writes into the one shared parameter; the XML is then
        /// produced using Address's field names.
        /// </summary>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter savePara = new DatabaseXMLParameter();
            foreach (Address address in this)
            {
                address.BuildAddressXML(savePara);
            }
            return savePara.XMLContent(Address.GetFieldNames());
        }

        /// <summary>
        /// Only addresses that are neither Deleted nor Unchanged are checked, and their errors are
        /// merged into one result.
        /// </summary>
        public ValidationErrors Validate()
        {
            ValidationErrors validationErrors = new ValidationErrors();
            foreach (Address address in this)
            {
                if (AddressState.Deleted != address.State && AddressState.Unchanged != address.State)
                {
                    validationErrors.Add(address.Validate());
                }
            }
            return validationErrors;
        }

        #region IAddressCollection implementation

        /// <summary>
        /// The explicit members cast to Address, so passing an IAddress of another type throws
        /// InvalidCastException.
        /// </summary>
        int IAddressCollection.Add(IAddress item)
        {
            return this.Add((Address) item);
        }

        void IAddressCollection.Insert(int index, IAddress item)
        {
            this.Insert(index, (Address) item);
        }

        int IAddressCollection.IndexOf(IAddress item)
        {
            return this.IndexOf((Address) item);
        }

        int IAddressCollection.IndexOf(int addressID)
        {
            return this.IndexOf(addressID);
        }

        bool IAddressCollection.Contains(IAddress item)
        {
            return this.Contains((Address) item);
        }

        void IAddressCollection.Delete(IAddress item)
        {
            this.Delete((Address) item);
        }

        IAddress IAddressCollection.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        #endregion IAddressCollection implementation
    }
}
