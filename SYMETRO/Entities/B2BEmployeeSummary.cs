using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// An employee with records waiting in the B2B exchange: the B2B person (b2b_person_id), the
	/// local person it is matched to (person_id; null when unmatched) and the name (name).
	/// </summary>
	public class B2BEmployeeSummary
	{
		private IntegerAttribute b2bPersonID = new IntegerAttribute(InformationDomainEnum.Personnel);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Personnel);
		private StringAttribute name = new StringAttribute(InformationDomainEnum.Personnel);

		public B2BEmployeeSummary(DataRow row)
		{
			SqlBinding.BindAttribute(row, "b2b_person_id", b2bPersonID);
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "name", name);
		}

		public int B2BPersonID
		{
			get { return b2bPersonID.Value; }
		}

		public IntegerAttribute PersonIDAttribute
		{
			get { return personID; }
		}

		public int PersonID
		{
			get { return personID.Value; }
		}

		public string Name
		{
			get { return name.Value; }
		}
	}

	public class B2BEmployeeSummarys : CollectionBase
	{
		public int Add(B2BEmployeeSummary summary)
		{
			return List.Add(summary);
		}

		public B2BEmployeeSummary this[int index]
		{
			get { return (B2BEmployeeSummary)List[index]; }
		}
	}
}
