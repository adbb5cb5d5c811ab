/*
 * Reads an admissions policy from a multi-table DataSet and holds it as a tree: the policy, its
 * oversubscription and tie-break criteria, and its bands, each with filter rules and fair bands.
 * Populate(DataSet) loads the criterion definitions and filter operators first, then clones
 * definitions into the policy's two criterion lists, then builds the bands and attaches rules and
 * fair bands to them by band_id. Change tracking, undo and validation pass from the policy down to
 * its criteria and bands, and from each band down to its rules and fair bands. GenerateXml writes
 * the same tree as nested elements. FilterRule.IsMetBy tests a numeric answer against a rule's
 * operator and value.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// An admissions policy: the oversubscription criteria (by priority, each with a weighting),
	/// the tie-break criteria, and the bands applications are sorted into, each with its filter
	/// rules and fair bands.
	/// </summary>
	/// <remarks>
	/// Populate(DataSet) reads the tables in this order: the policy row (admission_policy_id,
	/// name, description, active); the policy's criteria (criterion_id, policy_criterion_id,
	/// priority, weighting, is_tie_break); the bands; the filter rules; the fair bands; the filter
	/// operators; and the definitions of all the criteria the policy names.
	/// </remarks>
	public class AdmissionsPolicy : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		/// <summary>
		/// Tables are found by position, so these indexes must match the order in which the data
		/// set's result tables arrive.
		/// </summary>
		private const int TABLE_POLICY = 0;
		private const int TABLE_POLICY_CRITERIA = 1;
		private const int TABLE_BANDS = 2;
		private const int TABLE_FILTERS = 3;
		private const int TABLE_FAIRBANDS = 4;
		private const int TABLE_FILTER_OPERATORS = 5;
		private const int TABLE_ALL_CRITERIA = 6;

		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute name = new StringAttribute(1, 50, InformationDomainEnum.INVALID);
		private StringAttribute description = new StringAttribute(0, 255, InformationDomainEnum.INVALID);
		private BoolAttribute active = new BoolAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Populate(DataSet) replaces this list with a new one and has to set IsPriorityCriteria
		/// again, as the constructor does here.
		/// </summary>
		private Criteria oversubscriptionCriteria = new Criteria();
		private Criteria tieBreakCriteria = new Criteria();
		private Bands bands = new Bands();
		/// <summary>
		/// Null until Populate(DataSet) runs, so the FilterRuleOperators property returns null on a
		/// policy built only from a row.
		/// </summary>
		private FilterRuleOperators filterRuleOperators;

		/// <summary>
		/// A new policy starts active and needs a name to pass validation.
		/// </summary>
		public AdmissionsPolicy()
		{
			name.Required = true;
			name.Description = "Policy name";
			active.Value = true;
			oversubscriptionCriteria.IsPriorityCriteria = true;
		}

		/// <summary>Binds admission_policy_id, name, description and active.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "admission_policy_id", id);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "active", active);
			// Marking the policy as stored and then clearing the flags keeps the binding itself
			// from counting as an edit in Changed().
			SetPersisted();
			AbstractAttribute.ClearChangeFlags(this);
		}

		public void Populate(DataSet dataSet)
		{
			// With an empty policy table the policy's own fields keep their current values, but
			// the criteria and bands below are still rebuilt from the other tables.
			if (dataSet.Tables[TABLE_POLICY].Rows.Count > 0)
			{
				Populate(dataSet.Tables[TABLE_POLICY].Rows[0]);
			}
			// Definitions and operators are loaded first because the criteria, bands and filter
			// rules below look them up by ID.
			Criteria allCriteria = new Criteria(dataSet.Tables[TABLE_ALL_CRITERIA]);
			filterRuleOperators = new FilterRuleOperators(dataSet.Tables[TABLE_FILTER_OPERATORS]);

			oversubscriptionCriteria = new Criteria();
			oversubscriptionCriteria.IsPriorityCriteria = true;
			tieBreakCriteria = new Criteria();
			foreach (DataRow row in dataSet.Tables[TABLE_POLICY_CRITERIA].Rows)
			{
				// A policy criterion whose criterion_id has no definition in the all-criteria
				// table is dropped without any error.
				AbstractCriterion definition = allCriteria.ItemByID(Convert.ToInt32(row["criterion_id"]));
				if (definition == null)
				{
					continue;
				}
				// The policy's own priority and weighting are bound onto the object Clone returns,
				// not onto the definition held in allCriteria.
				AbstractCriterion criterion = (AbstractCriterion)definition.Clone();
				SqlBinding.BindAttribute(row, "policy_criterion_id", criterion.PolicyCriterionIDAttribute);
				SqlBinding.BindAttribute(row, "priority", criterion.PriorityAttribute);
				SqlBinding.BindAttribute(row, "weighting", criterion.WeightingAttribute);
				// The clone is marked as stored and unedited, so a freshly loaded criterion adds
				// nothing to Changed().
				criterion.SetPersisted();
				criterion.ClearChangeFlags();
				// The is_tie_break column is optional; if it is missing, or its value is false,
				// the criterion goes to the oversubscription list.
				if (row.Table.Columns.Contains("is_tie_break") && SqlBinding.ToBool(row["is_tie_break"]))
				{
					tieBreakCriteria.Add(criterion);
				}
				else
				{
					oversubscriptionCriteria.Add(criterion);
				}
			}
			// Sorting takes place only after every row has been added, so the final order comes
			// from Criteria.Sort and not from the row order.
			oversubscriptionCriteria.Sort();
			tieBreakCriteria.Sort();

			bands = new Bands();
			// Each band gets a back-reference to this policy and resolves its fair banding
			// criterion from allCriteria, meaning the definitions and not the policy's clones.
			foreach (DataRow row in dataSet.Tables[TABLE_BANDS].Rows)
			{
				Band band = new Band();
				band.Populate(row);
				band.Policy = this;
				band.InitialiseFairBandingCriterion(allCriteria);
				bands.Add(band);
			}
			// Filter rules and fair bands are attached only after every band exists; a row whose
			// band_id matches no band is skipped.
			foreach (DataRow row in dataSet.Tables[TABLE_FILTERS].Rows)
			{
				Band band = bands.ItemByID(Convert.ToInt32(row["band_id"]));
				if (band != null)
				{
					// Each rule gets the definitions and the operators as the sources of its valid
					// values.
					FilterRule rule = new FilterRule(allCriteria, filterRuleOperators);
					rule.Populate(row);
					rule.Band = band;
					band.FilterRules.Add(rule);
				}
			}
			foreach (DataRow row in dataSet.Tables[TABLE_FAIRBANDS].Rows)
			{
				Band band = bands.ItemByID(Convert.ToInt32(row["band_id"]));
				if (band != null)
				{
					FairBand fairBand = new FairBand();
					fairBand.Populate(row);
					fairBand.Band = band;
					band.FairBands.Add(fairBand);
				}
			}
			// This final clear runs through the new criteria lists and bands, so a policy that has
			// just loaded reports Changed() as false.
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute NameAttribute { get { return name; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public BoolAttribute ActiveAttribute { get { return active; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		/// <summary>
		/// Code and Description both read name, and the Description setter writes name; the
		/// description field is reached only through DescriptionAttribute, and ToString returns the
		/// name.
		/// </summary>
		public string Code
		{
			get { return name.Value; }
		}

		public string Description
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public Criteria OversubscriptionCriteria
		{
			get { return oversubscriptionCriteria; }
		}

		public Criteria TieBreakCriteria
		{
			get { return tieBreakCriteria; }
		}

		public Bands Bands
		{
			get { return bands; }
			set { bands = value; }
		}

		public FilterRuleOperators FilterRuleOperators
		{
			get { return filterRuleOperators; }
		}

		/// <summary>
		/// Sets the back-reference before adding; no duplicate check is made here.
		/// </summary>
		public void AssociateBandWithPolicy(Band band)
		{
			band.Policy = this;
			bands.Add(band);
		}

		public override bool Changed()
		{
			return base.Changed() || oversubscriptionCriteria.Changed() || tieBreakCriteria.Changed() || bands.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			oversubscriptionCriteria.ClearChangeFlags();
			tieBreakCriteria.ClearChangeFlags();
			bands.ClearChangeFlags();
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			oversubscriptionCriteria.UndoChanges();
			tieBreakCriteria.UndoChanges();
			bands.UndoChanges();
		}

		/// <summary>The policy's own values, then those of its bands and live criteria.</summary>
		public override void ValidationErrors(ValidationErrors validationErrors)
		{
			base.ValidationErrors(validationErrors);
			foreach (AbstractCriterion criterion in oversubscriptionCriteria)
			{
				// Criteria marked for deletion are skipped, so a criterion that is being removed
				// adds no errors. Deleted bands are left to Bands.ValidationErrors.
				if (criterion.State != enumEntityState.PersistedForDeleting)
				{
					criterion.ValidationErrors(validationErrors);
				}
			}
			foreach (AbstractCriterion criterion in tieBreakCriteria)
			{
				if (criterion.State != enumEntityState.PersistedForDeleting)
				{
					criterion.ValidationErrors(validationErrors);
				}
			}
			bands.ValidationErrors(validationErrors);
		}

		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("AdmissionsPolicy");
			// Null values are written as empty attribute strings. The child elements follow in a
			// fixed order: oversubscription criteria, tie-break criteria, bands. Criteria are
			// written whatever their state.
			xmlWriter.WriteAttributeString("IDAttribute", id.ToDatabaseXMLParameter() ?? string.Empty);
			xmlWriter.WriteAttributeString("NameAttribute", name.Value ?? string.Empty);
			xmlWriter.WriteAttributeString("DescriptionAttribute", description.Value ?? string.Empty);
			xmlWriter.WriteAttributeString("ActiveAttribute", active.ToDatabaseXMLParameter() ?? string.Empty);
			xmlWriter.WriteStartElement("OversubscriptionCriteria");
			foreach (AbstractCriterion criterion in oversubscriptionCriteria)
			{
				criterion.GenerateXml(xmlWriter, "Criterion");
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("TieBreakCriteria");
			foreach (AbstractCriterion criterion in tieBreakCriteria)
			{
				criterion.GenerateXml(xmlWriter, "Criterion");
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Bands");
			foreach (Band band in bands)
			{
				band.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>The policies found by a search, or offered for an intake group.</summary>
	public class AdmissionsPolicyCollection : AdmissionsLookupCollection
	{
		public AdmissionsPolicyCollection()
		{
		}

		/// <summary>
		/// Builds each policy from its row alone, so its criteria and bands stay empty until it is
		/// loaded with Populate(DataSet).
		/// </summary>
		public AdmissionsPolicyCollection(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				AdmissionsPolicy policy = new AdmissionsPolicy();
				policy.Populate(row);
				Add(policy);
			}
		}

		public AdmissionsPolicy this[int index]
		{
			get { return (AdmissionsPolicy)Item(index); }
		}
	}

	/// <summary>
	/// A band of a policy: the applications that meet all its filter rules compete for its
	/// places; with fair bands, they are first ordered by the fair banding criterion and shared
	/// out between the fair bands by percentage.
	/// </summary>
	public class Band : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute name = new StringAttribute(1, 50, InformationDomainEnum.INVALID);
		private IntegerAttribute fairBandCriterionID = new IntegerAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Set by AdmissionsPolicy.Populate(DataSet) or AssociateBandWithPolicy.
		/// </summary>
		private AdmissionsPolicy policy;
		/// <summary>
		/// The resolved object for fairBandCriterionID. The setter keeps the two in step, but
		/// Populate binds only the ID, and this stays null until InitialiseFairBandingCriterion
		/// runs.
		/// </summary>
		private AbstractCriterion fairBandCriterion;
		private FilterRules filterRules = new FilterRules();
		private FairBands fairBands = new FairBands();

		public Band()
		{
			name.Required = true;
			name.Description = "Band name";
			// A new band takes its ID from IDFactory and the new state; Populate overwrites both
			// with the stored ID and the persisted state.
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>Binds band_id, name and fair_band_criterion_id.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "band_id", id);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "fair_band_criterion_id", fairBandCriterionID);
			SetPersisted();
			AbstractAttribute.ClearChangeFlags(this);
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute NameAttribute { get { return name; } }
		public IntegerAttribute FairBandCriterionIDAttribute { get { return fairBandCriterionID; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public string Code
		{
			get { return name.Value; }
		}

		public string Description
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public AdmissionsPolicy Policy
		{
			get { return policy; }
			set { policy = value; }
		}

		public FilterRules FilterRules
		{
			get { return filterRules; }
		}

		public FairBands FairBands
		{
			get { return fairBands; }
		}

		/// <summary>The criterion the fair bands order applications by, or null.</summary>
		public AbstractCriterion FairBandCriterion
		{
			get { return fairBandCriterion; }
			set
			{
				fairBandCriterion = value;
				if (value == null)
				{
					fairBandCriterionID.IsNull = true;
				}
				else
				{
					fairBandCriterionID.Value = value.ID;
				}
			}
		}

		/// <summary>Finds the fair banding criterion this band names among the criteria given.</summary>
		public void InitialiseFairBandingCriterion(Criteria criteria)
		{
			// Does nothing when there is no list or the stored ID is null, so a band without fair
			// banding keeps a null criterion.
			if (criteria != null && !fairBandCriterionID.IsNull)
			{
				fairBandCriterion = criteria.ItemByID(fairBandCriterionID.Value);
			}
		}

		/// <summary>Adds a rule unless it is incomplete or the band already has a rule on its criterion; returns why not.</summary>
		public ValidationError AssociateFilterRule(FilterRule rule)
		{
			if (!rule.Valid())
			{
				return new ValidationError("The filter rule is not complete.", "Band", rule);
			}
			// A second rule on the same criterion is rejected unless the earlier one is Deleted.
			// Comparing by reference skips the rule itself, so passing a rule that is already in
			// the list again succeeds. Example: with "distance <= 2" already on criterion 5, a new
			// rule on criterion 5 gets the error and is not added.
			foreach (FilterRule existing in filterRules)
			{
				if (existing != rule && existing.State != enumEntityState.Deleted && existing.CriterionID == rule.CriterionID)
				{
					return new ValidationError("The band already has a filter rule for this criterion.", "Band", rule);
				}
			}
			// Keeps the same rule object from being listed twice when it is passed in again.
			if (!filterRules.Contains(rule))
			{
				filterRules.Add(rule);
			}
			rule.Band = this;
			return null;
		}

		public override bool Changed()
		{
			return base.Changed() || filterRules.Changed() || fairBands.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			filterRules.ClearChangeFlags();
			fairBands.ClearChangeFlags();
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			filterRules.UndoChanges();
			fairBands.UndoChanges();
		}

		/// <summary>The band's values; its fair bands may not share out more than all its places.</summary>
		public override void ValidationErrors(ValidationErrors validationErrors)
		{
			base.ValidationErrors(validationErrors);
			filterRules.ValidationErrors(validationErrors);
			fairBands.ValidationErrors(validationErrors);
			// Adds up the percentages of the fair bands that are not Deleted; the limit itself is
			// allowed. Example: 60 + 40 = 100 passes, while 60 + 50 = 110 adds the error.
			double total = 0;
			foreach (FairBand fairBand in fairBands)
			{
				if (fairBand.State != enumEntityState.Deleted)
				{
					total += fairBand.PercentagePlaces;
				}
			}
			if (total > 100)
			{
				validationErrors.Add(new ValidationError("The fair bands of band '" + Name + "' share out more than 100% of its places.", "Band", this));
			}
		}

		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Band");
			xmlWriter.WriteAttributeString("IDAttribute", id.ToDatabaseXMLParameter() ?? string.Empty);
			xmlWriter.WriteAttributeString("NameAttribute", name.Value ?? string.Empty);
			// The fair banding criterion is written only when one is set. The state is written as
			// its integer enum value, and then come the rules and fair bands of every state.
			if (!fairBandCriterionID.IsNull)
			{
				xmlWriter.WriteAttributeString("FairBandCriterionIDAttribute", fairBandCriterionID.ToDatabaseXMLParameter());
			}
			xmlWriter.WriteAttributeString("State", ((int)State).ToString());
			foreach (FilterRule rule in filterRules)
			{
				rule.GenerateXml(xmlWriter, "FilterRule");
			}
			foreach (FairBand fairBand in fairBands)
			{
				fairBand.GenerateXml(xmlWriter, "FairBand");
			}
			xmlWriter.WriteEndElement();
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class Bands : AdmissionsEntityCollection
	{
		public int Add(Band band)
		{
			return List.Add(band);
		}

		public Band this[int index]
		{
			get { return (Band)List[index]; }
		}

		/// <summary>
		/// A linear search in list order that returns the first band with the ID, or null.
		/// Populate(DataSet) uses the null to skip rows that name an unknown band.
		/// </summary>
		public Band ItemByID(int id)
		{
			foreach (Band band in InnerList)
			{
				if (band.ID == id)
				{
					return band;
				}
			}
			return null;
		}
	}

	/// <summary>A share (percentage) of a band's places.</summary>
	public class FairBand : AdmissionsEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute name = new StringAttribute(0, 50, InformationDomainEnum.INVALID);
		private DoubleAttribute percentagePlaces = new DoubleAttribute(InformationDomainEnum.INVALID);
		private Band band;

		/// <summary>
		/// A new fair band takes its ID from IDFactory and needs a percentage; Populate replaces
		/// the ID with the stored one.
		/// </summary>
		public FairBand()
		{
			percentagePlaces.Required = true;
			percentagePlaces.Description = "Percentage of places";
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>Binds fair_band_id, name and percentage_places.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "fair_band_id", id);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "percentage_places", percentagePlaces);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute NameAttribute { get { return name; } }
		public DoubleAttribute PercentagePlacesAttribute { get { return percentagePlaces; } }

		public int ID
		{
			get { return id.Value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public double PercentagePlaces
		{
			get { return percentagePlaces.Value; }
			set { percentagePlaces.Value = value; }
		}

		public Band Band
		{
			get { return band; }
			set { band = value; }
		}

		public override string ToString()
		{
			// An unnamed fair band shows its band's name; with no band set it returns its own
			// name, which may be null or empty.
			return string.IsNullOrEmpty(Name) && band != null ? band.Name : Name;
		}
	}

	public class FairBands : AdmissionsEntityCollection
	{
		public int Add(FairBand fairBand)
		{
			return List.Add(fairBand);
		}

		public FairBand this[int index]
		{
			get { return (FairBand)List[index]; }
		}
	}

	/// <summary>
	/// A rule an application's answer to one criterion must meet to be in a band, such as
	/// "distance &lt;= 2".
	/// </summary>
	public class FilterRule : AdmissionsEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute criterion = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute filterOperator = new EntityAttribute(InformationDomainEnum.INVALID);
		private StringAttribute ruleValue = new StringAttribute(0, 50, InformationDomainEnum.INVALID);
		private Criteria criteria;
		private FilterRuleOperators operators;
		private Band band;

		public FilterRule()
		{
			criterion.Required = true;
			criterion.Description = "Criterion";
			filterOperator.Required = true;
			filterOperator.Description = "Operator";
			ruleValue.Required = true;
			ruleValue.Description = "Value";
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>
		/// The valid-value delegates call the private getters each time, so they see the lists
		/// passed in here, and null where a list is null.
		/// </summary>
		public FilterRule(Criteria criteria, FilterRuleOperators operators) : this()
		{
			this.criteria = criteria;
			this.operators = operators;
			criterion.ValidValuesDelegate = new AbstractCollectionReference(getCriteria);
			filterOperator.ValidValuesDelegate = new AbstractCollectionReference(getOperators);
		}

		private AbstractCollection getCriteria()
		{
			// Criteria is wrapped so that it can serve as an AbstractCollection; a null list gives
			// null.
			return criteria == null ? null : new CollectionBaseWrapper(criteria);
		}

		private AbstractCollection getOperators()
		{
			return operators;
		}

		/// <summary>Binds filter_rule_id, criterion_id, operator_id and value.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "filter_rule_id", id);
			SqlBinding.BindAttribute(dataRow, "criterion_id", criterion);
			SqlBinding.BindAttribute(dataRow, "operator_id", filterOperator);
			SqlBinding.BindAttribute(dataRow, "value", ruleValue);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public EntityAttribute CriterionAttribute { get { return criterion; } }
		public EntityAttribute OperatorAttribute { get { return filterOperator; } }
		public StringAttribute ValueAttribute { get { return ruleValue; } }

		public AbstractCriterion Criterion
		{
			get { return criterion.Value as AbstractCriterion; }
			set { criterion.Value = value; }
		}

		public int CriterionID
		{
			// Gives 0 when no criterion is set; Band.AssociateFilterRule compares rules by this
			// value.
			get { return criterion.IsNull ? 0 : criterion.Value.ID; }
		}

		/// <summary>The operator's code (=, &lt;&gt;, &lt;, &lt;=, &gt;, &gt;=).</summary>
		public string OperatorCode
		{
			// The code is trimmed, so a padded code such as "<= " still matches a case in IsMetBy.
			get { return filterOperator.IsNull ? string.Empty : filterOperator.Value.Code.Trim(); }
		}

		public IIDCodeDescriptionEntity Operator
		{
			get { return filterOperator.Value; }
			set { filterOperator.Value = value; }
		}

		public string Value
		{
			get { return ruleValue.Value; }
			set { ruleValue.Value = value; }
		}

		public Band Band
		{
			get { return band; }
			set { band = value; }
		}

		/// <summary>Whether an answer meets the rule; answers and values compare as numbers.</summary>
		public bool IsMetBy(double answer)
		{
			double target;
			// The value is parsed with the invariant culture, so "2.5" parses and "2,5" does not.
			// A value that is empty or cannot be parsed means the rule is never met. Example:
			// value "2" with "<=" gives true for an answer of 1.5 and false for 2.5.
			if (!double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out target))
			{
				return false;
			}
			switch (OperatorCode)
			{
				case "=":
					// This is an exact double comparison, so the answer must equal the parsed
					// value bit for bit.
					return answer == target;
				// "<>" and "!=" both mean not equal; any code not listed here makes the rule fail.
				case "<>":
				case "!=":
					return answer != target;
				case "<":
					return answer < target;
				case "<=":
					return answer <= target;
				case ">":
					return answer > target;
				case ">=":
					return answer >= target;
				default:
					return false;
			}
		}
	}

	public class FilterRules : AdmissionsEntityCollection
	{
		public int Add(FilterRule rule)
		{
			return List.Add(rule);
		}

		public bool Contains(FilterRule rule)
		{
			return List.Contains(rule);
		}

		public FilterRule this[int index]
		{
			get { return (FilterRule)List[index]; }
		}
	}

	/// <summary>The operators a filter rule can compare with.</summary>
	public class FilterRuleOperators : AdmissionsDataLookups
	{
		/// <summary>
		/// Filled through AdmissionsDataLookups.Populate, so each entry is an AdmissionsDataLookup
		/// built from an operator row, and its code is the one OperatorCode reads.
		/// </summary>
		public FilterRuleOperators(DataTable table) : base(table)
		{
		}
	}
}
