using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A member of staff as a staff search lists them.
    /// </summary>
    public class EmployeeSummary : PersonSummary
    {
        public EmployeeSummary(DataRow row) : base(row)
        {
        }
    }

    /// <summary>
    /// A member of staff as a staff search with photographs lists them.
    /// </summary>
    public class EmployeePhotoSummary : EmployeeSummary
    {
        private ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.Personal);

        public EmployeePhotoSummary(DataRow row) : base(row)
        {
            SqlBinding.BindAttribute(row, "photo", photo);
        }

        public ObjectAttribute PhotoAttribute
        {
            get { return photo; }
        }
    }

    /// <summary>
    /// Members of staff as a staff search lists them.
    /// </summary>
    public class EmployeeSummaryCollection : CollectionBase
    {
        public int Add(EmployeeSummary item)
        {
            return List.Add(item);
        }

        public EmployeeSummary this[int index]
        {
            get { return (EmployeeSummary)List[index]; }
        }
    }
}
