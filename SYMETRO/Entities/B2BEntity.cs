using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A kind of B2B record (bb_per_entity_id, description) and the rule the exchange processes it
	/// by (processing_rule_id), chosen from the processing rules.
	/// </summary>
	public class B2BEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INSTITUTION);
		private StringAttribute description = new StringAttribute(InformationDomainEnum.INSTITUTION);
		private EntityAttribute processingRule;
		private AbstractCollection processingRules = new AbstractCollection();

		/// <param name="row">The kind of record.</param>
		/// <param name="processingRulesTable">The processing rules (processing_rule_id, code, description).</param>
		public B2BEntity(DataRow row, DataTable processingRulesTable)
		{
			foreach (DataRow rule in processingRulesTable.Rows)
			{
				processingRules.Add(new CodeDescriptionEntity(System.Convert.ToInt32(rule["processing_rule_id"]), rule["code"] as string, rule["description"] as string));
			}
			processingRule = new EntityAttribute(InformationDomainEnum.INSTITUTION, new AbstractCollectionReference(getProcessingRules), true);
			processingRule.Description = "Processing rule";
			SqlBinding.BindAttribute(row, "bb_per_entity_id", id);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "processing_rule_id", processingRule);
			AbstractAttribute.ClearChangeFlags(this);
		}

		public int ID
		{
			get { return id.Value; }
		}

		public string Description
		{
			get { return description.Value; }
		}

		/// <summary>The rule the kind of record is processed by, one of its ValidValues().</summary>
		public EntityAttribute ProcessingRuleAttribute
		{
			get { return processingRule; }
		}

		public int GetProcessingRuleId()
		{
			return processingRule.Value.ID;
		}

		/// <summary>Updated once its processing rule has been changed, else UNCHANGED.</summary>
		public B2BEntityStateEnum State
		{
			get { return processingRule.Changed() ? B2BEntityStateEnum.Updated : B2BEntityStateEnum.UNCHANGED; }
		}

		private AbstractCollection getProcessingRules()
		{
			return processingRules;
		}
	}

	/// <summary>
	/// The kinds of B2B record with their processing rules, and the errors found checking them.
	/// </summary>
	public class B2BEntitys : CollectionBase
	{
		private ValidationErrors validationErrors = new ValidationErrors();

		public int Add(B2BEntity entity)
		{
			return List.Add(entity);
		}

		public B2BEntity this[int index]
		{
			get { return (B2BEntity)List[index]; }
		}

		public ValidationErrors ValidationErrors
		{
			get { return validationErrors; }
		}

		/// <summary>Checks every kind of record, the errors found replacing those of the last check.</summary>
		public bool IsValid()
		{
			validationErrors.Clear();
			bool valid = true;
			foreach (B2BEntity entity in List)
			{
				valid &= AbstractAttribute.Valid(entity, validationErrors);
			}
			return valid;
		}

		/// <summary>Whether the processing rule of any kind of record has been changed.</summary>
		public bool IsChanged()
		{
			foreach (B2BEntity entity in List)
			{
				if (entity.State != B2BEntityStateEnum.UNCHANGED)
				{
					return true;
				}
			}
			return false;
		}
	}
}
