using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// An agency (such as an educational agent's firm) that sends enquiries and applicants, with
	/// the agents who work for it.
	/// </summary>
	public class Agency : AbstractEntity
	{
		private IntegerAttribute agencyID = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute name = new StringAttribute(InformationDomainEnum.INVALID);
		private Agents agents = new Agents();

		public Agency()
		{
		}

		public Agency(DataRow row)
		{
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "agency_id", agencyID);
			SqlBinding.BindAttribute(dataRow, "agency_name", name);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute AgencyIDAttribute { get { return agencyID; } }
		public StringAttribute NameAttribute { get { return name; } }

		/// <summary>The agents of this agency (each an <see cref="Agent"/>).</summary>
		public Agents AgentsAttribute { get { return agents; } }

		public int AgencyID
		{
			get { return agencyID.Value; }
			set { agencyID.Value = value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}
	}

	/// <summary>
	/// An agent (a person who acts for one or more agencies).
	/// </summary>
	public class Agent : AbstractEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private Agencies agencies = new Agencies();

		public Agent()
		{
		}

		public Agent(DataRow row)
		{
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", id);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }

		/// <summary>The agencies this agent acts for (each an <see cref="Agency"/>).</summary>
		public Agencies AgenciesAttribute { get { return agencies; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}
	}

	/// <summary>The agencies an agent acts for.</summary>
	public class Agencies : ListAttribute
	{
		public Agencies() : base(InformationDomainEnum.INVALID)
		{
		}
	}

	/// <summary>The agents of an agency.</summary>
	public class Agents : ListAttribute
	{
		public Agents() : base(InformationDomainEnum.INVALID)
		{
		}
	}
}
