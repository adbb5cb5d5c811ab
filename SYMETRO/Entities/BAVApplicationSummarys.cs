/*
 * Builds a typed list of application summaries from a data table and wires each summary to lookup
 * delegates supplied once at construction. The constructor stores seven delegates in fields and
 * then calls Populate, which creates one summary per row, attaches the delegates and a new intake
 * group to its attributes, and only then lets the summary read its row. Add, Remove, Insert,
 * Contains and the indexer all go through the base List, so the CollectionBase hooks run for each
 * change.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities {
	public class BAVApplicationSummarys : SYMETRO.Entities.AbstractCollectionBase
	{
		//Delegates for reference data object controls
		private AbstractCollectionReference m_delegateAdmissionYears;
		private AbstractCollectionReference m_delegateAdmissionSeasons;
		private AbstractCollectionReference m_delegateYearGroups;
		private AbstractCollectionReference m_delegateAdmissionPolicies;
		private AbstractCollectionReference m_delegateIntakeGroups;
		private AbstractCollectionReference m_delegateAdmissionGroups;
		private AbstractCollectionReference m_delegateApplicationStatus;

		public BAVApplicationSummarys(AbstractCollectionReference delegateAdmissionYears, AbstractCollectionReference delegateAdmissionSeasons, AbstractCollectionReference delegateYearGroups, AbstractCollectionReference delegateAdmissionPolicies, AbstractCollectionReference delegateIntakeGroups, AbstractCollectionReference delegateAdmissionGroups, AbstractCollectionReference delegateApplicationStatus, DataTable dataTable)
		{
			m_delegateAdmissionYears = delegateAdmissionYears;
			m_delegateAdmissionSeasons = delegateAdmissionSeasons;
			m_delegateYearGroups = delegateYearGroups;
			m_delegateAdmissionPolicies = delegateAdmissionPolicies;
			m_delegateIntakeGroups = delegateIntakeGroups;
			m_delegateAdmissionGroups = delegateAdmissionGroups;
			m_delegateApplicationStatus = delegateApplicationStatus;
			// Runs last because Populate reads the delegate fields assigned above for every row.
			Populate(dataTable);
		}

		// VALID VALUES
		public override void Populate(DataTable dataTable)
		{
			SYMETRO.Entities.BAVApplicationSummary data;

			// Appends one summary per row without clearing existing items, so calling Populate
			// twice duplicates entries; an empty table adds nothing.
			foreach (System.Data.DataRow dataRow in dataTable.Rows)
			{
				data = new BAVApplicationSummary();
				//Supplement constructors for validlookups
				data.AppliedIntakeGroupAttribute.ValidValuesDelegate = m_delegateIntakeGroups;
				// Each row gets its own intake group, built from four of the stored delegates and
				// set before the row is read.
				data.AppliedIntakeGroupAttribute.Value = new SYMETRO.Entities.Admissions.IntakeGroup(m_delegateAdmissionYears, m_delegateAdmissionSeasons, m_delegateYearGroups, m_delegateAdmissionPolicies);
				data.AppliedAdmissionGroupAttribute.ValidValuesDelegate = m_delegateAdmissionGroups;
				data.StatusAttribute.ValidValuesDelegate = m_delegateApplicationStatus;

				// Reads the row only after all lookup delegates are attached to the summary's
				// attributes.
				data.Populate(dataRow);
				this.Add(data);
			}
		}

		protected override System.Type MemberEntityType
		{
			get { return typeof(BAVApplicationSummary); }
		}

		public override InformationDomainEnum InformationDomain
		{
			get { return InformationDomainEnum.None; }
		}

		public int Add(BAVApplicationSummary application)
		{
			return base.List.Add(application);
		}

		public void Remove(BAVApplicationSummary application)
		{
			base.List.Remove(application);
		}

		public void Insert(int index, BAVApplicationSummary application)
		{
			base.List.Insert(index, application);
		}

		public bool Contains(BAVApplicationSummary application)
		{
			return base.List.Contains(application);
		}

		public ValidationErrors Validate()
			//we dont validate because we reuse this collection and member type for reports data as well.
		{
			ValidationErrors errors = new ValidationErrors();
			// An empty error list is turned into null, so callers see null when there is nothing
			// to report.
			if ((errors != null) && (errors.Count == 0))
			{
				errors = null;
			}
			return errors;
		}

		/// <summary>
		/// Hides the base indexer to return the typed summary; the setter writes through List, so
		/// the CollectionBase hooks run on replacement.
		/// </summary>
		public new BAVApplicationSummary this[int index]
		{
			get { return (BAVApplicationSummary)base.List[index]; }
			set { base.List[index] = value; }
		}		
	}
}
