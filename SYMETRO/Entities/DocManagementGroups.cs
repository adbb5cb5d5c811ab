/*
 * Builds a list of DocManagementGroup objects, one per DataTable row, all tagged with the same
 * information domain; Populate appends to existing entries.
 */
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    public class DocManagementGroups : System.Collections.CollectionBase
    {

        /// <summary>
        /// Creates an empty collection; fill it with Populate or Add.
        /// </summary>
        public DocManagementGroups(InformationDomainEnum informationDomainEnum) { }

        public DocManagementGroups(InformationDomainEnum informationDomainEnum, DataTable table)
        {
            this.Populate(informationDomainEnum, table);
        }

        public void Populate(InformationDomainEnum informationDomainEnum, DataTable dataTable)
        {
            // A null table leaves the collection unchanged instead of throwing.
            if (dataTable == null)
                return;

            foreach (DataRow row in dataTable.Rows)
                this.Add(new DocManagementGroup(informationDomainEnum, row));
        }

        public void Add(DocManagementGroup instance)
        {
            List.Add(instance);
        }

        public void Remove(DocManagementGroup instance)
        {
            // Removes the first entry equal to instance.
            List.Remove(instance);
        }
    }
}
