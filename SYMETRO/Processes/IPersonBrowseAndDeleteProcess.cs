/*
 * Contract for a process that loads or populates one person, reports whether they can be deleted
 * and why, and deletes their documents, details or whole record, on top of the person browsing
 * contract it extends.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This is the interface for the Person Browse and Deletion
    /// </summary>
    public interface IPersonBrowseAndDeleteProcess : IPersonBrowserProcess
    {
        bool Load(int personId);

        bool Populate(DataSet data);

        bool Delete();

        bool DeleteDocuments();

        bool DeletePersonDetails();

        bool DeletePerson();

        bool CanDelete { get; }

        Person Person { get; set; }

        string Message { get; }

        DataSummarys Summarys { get; }

        int AggregateRole { get; set; }

        ObjectAttribute SelectedPhotoAttribute { get; }

        Roles OtherRoles { get; }

        string PersonRoles { get; set; }
    }
}
