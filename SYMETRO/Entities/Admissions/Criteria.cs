using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A criterion applications are measured against when places are allocated (a yes/no answer,
	/// a number, a value from a list or an aspect grade), and, once it is part of a policy, its
	/// priority and weighting there.
	/// </summary>
	/// <remarks>
	/// A criterion is read from a row with the columns criterion_id, name, description,
	/// criterion_type (B, D, N, L or A), active, is_distance_to_school, max_negative_mark and,
	/// for a policy, policy_criterion_id, priority, weighting. Deleting marks it
	/// PersistedForDeleting, so that lists of a policy's criteria pass over it until it is saved.
	/// </remarks>
	public abstract class AbstractCriterion : AdmissionsEntity, IIDCodeDescriptionEntity, IComparable
	{
		public const string BooleanType = "B";
		public const string DecimalType = "D";
		public const string NegativeType = "N";
		public const string LookupType = "L";
		public const string AspectType = "A";

		protected IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		protected StringAttribute name = new StringAttribute(1, 50, InformationDomainEnum.INVALID);
		protected StringAttribute description = new StringAttribute(0, 255, InformationDomainEnum.INVALID);
		protected BoolAttribute active = new BoolAttribute(InformationDomainEnum.INVALID);
		protected BoolAttribute isDistanceToSchool = new BoolAttribute(InformationDomainEnum.INVALID);
		protected IntegerAttribute policyCriterionID = new IntegerAttribute(InformationDomainEnum.INVALID);
		protected IntegerAttribute priority = new IntegerAttribute(1, 999, InformationDomainEnum.INVALID);
		protected DoubleAttribute weighting = new DoubleAttribute(InformationDomainEnum.INVALID);
		private CriterionTypes types;

		protected AbstractCriterion()
		{
			name.Required = true;
			name.Description = "Name";
			active.Value = true;
			isDistanceToSchool.Value = false;
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "criterion_id", id);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "active", active);
			SqlBinding.BindAttribute(dataRow, "is_distance_to_school", isDistanceToSchool);
			SqlBinding.BindAttribute(dataRow, "policy_criterion_id", policyCriterionID);
			SqlBinding.BindAttribute(dataRow, "priority", priority);
			SqlBinding.BindAttribute(dataRow, "weighting", weighting);
			SetPersisted();
			ClearChangeFlags();
		}

		/// <summary>The code of this kind of criterion, as criterion_type holds it (empty for a criterion of no kind yet).</summary>
		public virtual string TypeCode
		{
			get { return string.Empty; }
		}

		/// <summary>An empty attribute of the kind that holds an application's answer to this criterion.</summary>
		public virtual AbstractAttribute CreateResultAttribute()
		{
			return new StringAttribute(InformationDomainEnum.INVALID);
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute NameAttribute { get { return name; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public BoolAttribute ActiveAttribute { get { return active; } }
		public BoolAttribute IsDistanceToSchoolAttribute { get { return isDistanceToSchool; } }
		public IntegerAttribute PolicyCriterionIDAttribute { get { return policyCriterionID; } }
		public IntegerAttribute PriorityAttribute { get { return priority; } }
		public DoubleAttribute WeightingAttribute { get { return weighting; } }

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
			get { return description.Value; }
			set { description.Value = value; }
		}

		public bool IsDistanceToSchool
		{
			get { return isDistanceToSchool.Value; }
		}

		public int Priority
		{
			get { return priority.Value; }
			set { priority.Value = value; }
		}

		/// <summary>The weighting, 1 when none is set.</summary>
		public double Weighting
		{
			get { return weighting.IsNull ? 1d : weighting.Value; }
			set { weighting.Value = value; }
		}

		public CriterionTypes Types
		{
			get { return types; }
			set { types = value; }
		}

		public override void SetDeleted()
		{
			m_state = enumEntityState.PersistedForDeleting;
		}

		/// <summary>
		/// Makes this copy of a criterion a new association of the criterion with a policy:
		/// its own details are then only looked at, never changed.
		/// </summary>
		public void SetForLookupUseOnly()
		{
			name.ReadOnly = true;
			description.ReadOnly = true;
			isDistanceToSchool.ReadOnly = true;
			policyCriterionID.IsNull = true;
			SetNew();
		}

		/// <summary>A copy with attributes of its own.</summary>
		public override object Clone()
		{
			return base.Clone();
		}

		public override void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			xmlWriter.WriteStartElement(elementTag);
			foreach (PropertyInfo property in GetType().GetProperties())
			{
				if (typeof(AbstractAttribute).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
				{
					SetXmlContent(xmlWriter, property);
				}
			}
			xmlWriter.WriteAttributeString("TypeCode", TypeCode);
			xmlWriter.WriteAttributeString("State", ((int)State).ToString());
			GenerateChildXml(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		protected virtual void GenerateChildXml(XmlTextWriter xmlWriter)
		{
		}

		/// <summary>Criteria sort by priority.</summary>
		public int CompareTo(object obj)
		{
			return Priority.CompareTo(((AbstractCriterion)obj).Priority);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>A criterion answered yes or no.</summary>
	public class BooleanCriterion : AbstractCriterion
	{
		public override string TypeCode
		{
			get { return BooleanType; }
		}

		public override AbstractAttribute CreateResultAttribute()
		{
			return new BoolAttribute(InformationDomainEnum.INVALID);
		}
	}

	/// <summary>A criterion answered with a number.</summary>
	public class DecimalCriterion : AbstractCriterion
	{
		public override string TypeCode
		{
			get { return DecimalType; }
		}

		public override AbstractAttribute CreateResultAttribute()
		{
			return new DoubleAttribute(InformationDomainEnum.INVALID);
		}
	}

	/// <summary>
	/// A criterion answered with a number where lower is better (such as a distance): the lowest
	/// answer of the intake earns the full negative mark and each higher answer a smaller share.
	/// </summary>
	public class NegativeCriterion : AbstractCriterion
	{
		private DoubleAttribute maxNegativeMark = new DoubleAttribute(InformationDomainEnum.INVALID);

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "max_negative_mark", maxNegativeMark);
			base.Populate(dataRow);
		}

		public override string TypeCode
		{
			get { return NegativeType; }
		}

		public DoubleAttribute MaxNegativeMarkAttribute { get { return maxNegativeMark; } }

		public double MaxNegativeMark
		{
			get { return maxNegativeMark.Value; }
			set { maxNegativeMark.Value = value; }
		}

		public override AbstractAttribute CreateResultAttribute()
		{
			return new DoubleAttribute(InformationDomainEnum.INVALID);
		}
	}

	/// <summary>A criterion answered with one of its list of values, each worth a number of marks.</summary>
	public class LookupCriterion : AbstractCriterion
	{
		private LookupItems lookupItems = new LookupItems();

		public override string TypeCode
		{
			get { return LookupType; }
		}

		public LookupItems LookupItems
		{
			get { return lookupItems; }
		}

		public override AbstractAttribute CreateResultAttribute()
		{
			return new EntityAttribute(InformationDomainEnum.INVALID, new AbstractCollectionReference(getLookupItems));
		}

		private AbstractCollection getLookupItems()
		{
			return lookupItems;
		}

		public override object Clone()
		{
			LookupCriterion copy = (LookupCriterion)base.Clone();
			copy.lookupItems = new LookupItems();
			foreach (LookupItem item in lookupItems)
			{
				copy.lookupItems.Add((LookupItem)item.Clone());
			}
			return copy;
		}

		public override bool Changed()
		{
			return base.Changed() || lookupItems.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			lookupItems.ClearChangeFlags();
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			lookupItems.UndoChanges();
		}

		public override bool Valid()
		{
			return base.Valid() && lookupItems.Valid();
		}

		protected override void GenerateChildXml(XmlTextWriter xmlWriter)
		{
			foreach (LookupItem item in lookupItems)
			{
				item.GenerateXml(xmlWriter, "LookupItem");
			}
		}
	}

	/// <summary>A criterion answered with a grade of an assessment aspect.</summary>
	public class AspectCriterion : AbstractCriterion
	{
		private IntegerAttribute aspectID = new IntegerAttribute(InformationDomainEnum.INVALID);

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "aspect_id", aspectID);
			base.Populate(dataRow);
		}

		public override string TypeCode
		{
			get { return AspectType; }
		}

		public IntegerAttribute AspectIDAttribute { get { return aspectID; } }

		public override AbstractAttribute CreateResultAttribute()
		{
			return new StringAttribute(InformationDomainEnum.INVALID);
		}
	}

	/// <summary>One value of a lookup criterion and the marks it is worth.</summary>
	public class LookupItem : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute description = new StringAttribute(1, 100, InformationDomainEnum.INVALID);
		private DoubleAttribute itemValue = new DoubleAttribute(InformationDomainEnum.INVALID);

		public LookupItem()
		{
			description.Required = true;
			description.Description = "Description";
			itemValue.Required = true;
			itemValue.Description = "Value";
			SetNew();
		}

		/// <summary>Binds lookup_item_id, lookup_item_description and lookup_item_value.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "lookup_item_id", id);
			SqlBinding.BindAttribute(dataRow, "lookup_item_description", description);
			SqlBinding.BindAttribute(dataRow, "lookup_item_value", itemValue);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public DoubleAttribute ItemValueAttribute { get { return itemValue; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Code
		{
			get { return description.Value; }
		}

		public string Description
		{
			get { return description.Value; }
			set { description.Value = value; }
		}

		public double ItemValue
		{
			get { return itemValue.Value; }
			set { itemValue.Value = value; }
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>The values of a lookup criterion; two values may not share a description.</summary>
	public class LookupItems : AdmissionsLookupCollection
	{
		public LookupItem this[int index]
		{
			get { return (LookupItem)Item(index); }
		}

		public override void ValidationErrors(ValidationErrors errors)
		{
			base.ValidationErrors(errors);
			Hashtable descriptions = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (LookupItem item in InnerList)
			{
				if (item.State == enumEntityState.Deleted || item.DescriptionAttribute.IsNull)
				{
					continue;
				}
				if (descriptions.ContainsKey(item.Description.Trim()))
				{
					errors.Add(new ValidationError("The value '" + item.Description + "' is already in the list.", "LookupItems", item));
				}
				else
				{
					descriptions.Add(item.Description.Trim(), item);
				}
			}
		}
	}

	/// <summary>
	/// A list of criteria. Built from rows, a criterion of each criterion_id is made of the kind
	/// its criterion_type names; rows that repeat a lookup criterion add its list values.
	/// </summary>
	public class Criteria : AdmissionsEntityCollection
	{
		private bool isAssociatedWithPolicy;
		private bool isPriorityCriteria;

		public Criteria()
		{
		}

		public Criteria(DataTable table)
		{
			Populate(table);
		}

		public void Populate(DataTable table)
		{
			Hashtable byID = new Hashtable();
			foreach (DataRow row in table.Rows)
			{
				int criterionID = Convert.ToInt32(row["criterion_id"]);
				AbstractCriterion criterion = (AbstractCriterion)byID[criterionID];
				if (criterion == null)
				{
					criterion = Create(Text(row, "criterion_type"));
					criterion.Populate(row);
					byID.Add(criterionID, criterion);
					Add(criterion);
				}
				LookupCriterion lookupCriterion = criterion as LookupCriterion;
				if (lookupCriterion != null && row.Table.Columns.Contains("lookup_item_id") && !(row["lookup_item_id"] is DBNull))
				{
					LookupItem item = new LookupItem();
					item.Populate(row);
					lookupCriterion.LookupItems.Add(item);
				}
			}
			isPriorityCriteria = table.Columns.Contains("priority");
		}

		private static string Text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]).Trim() : string.Empty;
		}

		/// <summary>An empty criterion of the kind a criterion_type code names (yes/no when unknown).</summary>
		public static AbstractCriterion Create(string typeCode)
		{
			switch (typeCode)
			{
				case AbstractCriterion.DecimalType:
					return new DecimalCriterion();
				case AbstractCriterion.NegativeType:
					return new NegativeCriterion();
				case AbstractCriterion.LookupType:
					return new LookupCriterion();
				case AbstractCriterion.AspectType:
					return new AspectCriterion();
				default:
					return new BooleanCriterion();
			}
		}

		public int Add(AbstractCriterion criterion)
		{
			return List.Add(criterion);
		}

		public void Remove(AbstractCriterion criterion)
		{
			List.Remove(criterion);
		}

		public AbstractCriterion this[int index]
		{
			get { return (AbstractCriterion)List[index]; }
		}

		/// <summary>The criterion with this ID, or null.</summary>
		public AbstractCriterion ItemByID(int id)
		{
			foreach (AbstractCriterion criterion in InnerList)
			{
				if (criterion.ID == id)
				{
					return criterion;
				}
			}
			return null;
		}

		/// <summary>Whether the list has been given to a policy since it was loaded.</summary>
		public bool IsAssociatedWithPolicy
		{
			get { return isAssociatedWithPolicy; }
			set { isAssociatedWithPolicy = value; }
		}

		/// <summary>Whether the criteria are ranked by priority (the policy's oversubscription criteria).</summary>
		public bool IsPriorityCriteria
		{
			get { return isPriorityCriteria; }
			set { isPriorityCriteria = value; }
		}

		/// <summary>Gives each criterion and list value that has no ID yet a temporary (negative) one.</summary>
		public void AssignTemporaryIds()
		{
			foreach (AbstractCriterion criterion in InnerList)
			{
				if (criterion.IDAttribute.IsNull || criterion.ID == 0)
				{
					criterion.ID = IDFactory.GetID();
				}
				LookupCriterion lookupCriterion = criterion as LookupCriterion;
				if (lookupCriterion != null)
				{
					foreach (LookupItem item in lookupCriterion.LookupItems)
					{
						if (item.IDAttribute.IsNull || item.ID == 0)
						{
							item.ID = IDFactory.GetID();
						}
					}
				}
			}
		}

		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Criteria");
			foreach (AbstractCriterion criterion in InnerList)
			{
				criterion.GenerateXml(xmlWriter, "Criterion");
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>The kinds of criterion.</summary>
	public class CriterionTypes : AdmissionsDataLookups
	{
		public CriterionTypes(DataTable table) : base(table)
		{
		}
	}

	/// <summary>An aspect of an assessment template whose grades can answer a criterion.</summary>
	public class Aspect : AdmissionsDataLookup
	{
		public Aspect(DataRow row) : base(row)
		{
		}
	}

	public class Aspects : AdmissionsDataLookups
	{
		public Aspects()
		{
		}

		public Aspects(DataTable table) : base(table)
		{
		}

		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new Aspect(row);
		}
	}

	/// <summary>An assessment template and its aspects.</summary>
	public class AspectTemplate : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute description = new StringAttribute(InformationDomainEnum.INVALID);
		private Aspects aspects = new Aspects();

		public AspectTemplate()
		{
			SetNew();
		}

		public AspectTemplate(DataRow row)
		{
			Populate(row);
		}

		/// <summary>Binds id and description.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "id", id);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute DescriptionAttribute { get { return description; } }

		public int ID
		{
			get { return id.Value; }
		}

		public string Code
		{
			get { return description.Value; }
		}

		public string Description
		{
			get { return description.Value; }
			set { description.Value = value; }
		}

		public Aspects Aspects
		{
			get { return aspects; }
			set { aspects = value; }
		}

		public override string ToString()
		{
			return Description;
		}
	}

	public class AspectTemplates : AdmissionsLookupCollection
	{
		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new AspectTemplate(row));
			}
		}
	}
}
