/*
 * Holds one editable address-tidy rule. Populate reads id, code, description, active, applied and
 * report from a DataRow and then marks everything unchanged, after which the setters and the
 * public Status field record edits. Changed combines Status with the attributes' own change flags.
 * BuildSelectedGroupXML uses that result so that only edited rules add a row of id, active, report
 * and status, in the column order GetSaveXMLColumnNames gives. UndoChanges reverts values and
 * ClearChangeFlags accepts them, and both return Status to Unchanged.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Data;
using SYMETRO.XMLServices;
using StringEnum = System.String;

namespace SYMETRO.Entities
{
	public class TidyAddressRule : IEntity, IValidateable, EntityDataSetMapper.IGetAttributes
	{
		#region Attribute Properties
		public enum TidyAddressRuleStatus
		{
			/// <summary>
			/// Status is the fourth value of each saved row, so these are the values the save
			/// parameter carries for it.
			/// </summary>
			Unchanged = -1,
			Updated = 0,
			New = 1,
			Deleted = 2 
		}

		/// <summary>
		/// Being a field and not a property, it is never picked up by the reflection in
		/// SetXmlContents, so Status is absent from GenerateXml output. Within this class it is
		/// only ever set to Unchanged.
		/// </summary>
		public TidyAddressRuleStatus Status;

		private AttributesCollection attributes;

		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}

		public StringAttribute CodeAttribute
		{
			get { return code; }
		}

		public IntegerAttribute IDAttribute
		{
			get { return id; }
		}

		public BoolAttribute ActiveAttribute
		{
			get { return active; }
		}

		public IntegerAttribute AppliedAttribute
		{
			get { return applied; }
		}

		public BoolAttribute ReportAttribute
		{
			get { return report; }
		}
		
		public string Description
		{
			get { return description.Value; }
			set { description.Value = value; }
		}

		public string Code
		{
			get { return code.Value; }
		}

		public int ID
		{
			get { return id.Value; }
		}
		public bool Active
		{
			get { return active.Value; }
			set { active.Value = value; }
		}

		public bool Report
		{
			get { return report.Value; }
			set { report.Value = value; }
		}

		public int Applied
		{
			get { return applied.Value; }
			set { applied.Value = value; }
		}
		#endregion

		#region Attributes
		TidyAddressRules tidyRules = new TidyAddressRules();

		protected StringAttribute description = new StringAttribute(1, 300, InformationDomainEnum.INFORMATION);

		/// <summary>
		/// Code and ID have only getters here; Description, Active, Report and Applied can be
		/// edited through their properties.
		/// </summary>
		protected StringAttribute code = new StringAttribute(1, 2, InformationDomainEnum.INFORMATION);

		protected IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INFORMATION);

		protected BoolAttribute active = new BoolAttribute(InformationDomainEnum.INFORMATION);

		protected IntegerAttribute applied = new IntegerAttribute(InformationDomainEnum.INFORMATION);

		protected BoolAttribute report = new BoolAttribute(InformationDomainEnum.INFORMATION);
		#endregion

		#region constructor
		
		
		public TidyAddressRule()
		{
			attributes = new AttributesCollection(this);
			setDescriptions();
		}
		
		public TidyAddressRule(DataRow row)
		{
			// setDescriptions runs after Populate, giving every attribute except id its display
			// label.
			Populate(row);
			setDescriptions();
		}
		#endregion
		
		#region Entity methods

		/// <summary>
		/// The column collection is not used; binding relies on fixed column names.
		/// </summary>
		public void Populate(DataRow thisRow, DataColumnCollection dataColumns)
		{
			this.Populate(thisRow);
		}

		#endregion

		#region Basic Properties and Methods

		/// <summary>
		/// ClearChangeFlags after binding makes the loaded values the baseline, so a rule fresh
		/// from a row reports Changed() false until something is edited.
		/// </summary>
		protected void Populate(DataRow row)
		{	
			SqlBinding.BindAttribute(row, "add_tidy_rule_id", id);
			SqlBinding.BindAttribute(row, "code", code);
			SqlBinding.BindAttribute(row, "description", description);
			SqlBinding.BindAttribute(row, "active", active);
			SqlBinding.BindAttribute(row, "applied", applied);
			SqlBinding.BindAttribute(row, "report", report);
			Status = TidyAddressRuleStatus.Unchanged;
			this.ClearChangeFlags();
		}

		/// <summary>
		/// Reverts attribute values, then resets Status, so a rule flagged Deleted or New no longer
		/// counts as changed.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
			Status = TidyAddressRuleStatus.Unchanged;
		}

		private void setDescriptions()
		{
			code.Description = "Code";
			description.Description = "Decsription";
			report.Description = "Report";
			active.Description = "Active";
			applied.Description = "Applied";
		}

		/// <summary>
		/// Unchanged rules add nothing. Values go in the same order as GetSaveXMLColumnNames. For
		/// example, a rule whose only edit is its description still adds id, active, report and
		/// Status, but the new description is not among them.
		/// </summary>
		public void BuildSelectedGroupXML(DatabaseXMLParameter xmlParameter)
		{
			if (!Changed())
			{
				return;
			}
			xmlParameter.AppendData(new object[]{id, active, report, Status});
		}

		/// <summary>
		/// Must match the array in BuildSelectedGroupXML position by position: id, active, report,
		/// status.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new StringEnum[]{"add_tidy_rule_id", "active", "report", "status"};
		}
		#endregion

		#region Generate XML

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			ConstructXmlElement(xmlWriter, this.GetType().Name);
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			ConstructXmlElement(xmlWriter, elementTag);
		}

		private void ConstructXmlElement(XmlTextWriter xmlWriter, string elementTag)
		{
			Type entityType = this.GetType();
			PropertyInfo[] properties = entityType.GetProperties();

			xmlWriter.WriteStartElement(elementTag);
			SetXmlContents(xmlWriter, properties);
			xmlWriter.WriteEndElement();
		}

		protected virtual void SetXmlContents(XmlTextWriter xmlWriter, PropertyInfo[] properties)
		{
			Type abstractAttributeType = typeof(AbstractAttribute);
			foreach (PropertyInfo property in properties)
			{
				if (property.PropertyType.IsSubclassOf(abstractAttributeType))
				{
					SetXmlContent(xmlWriter, property);
				}
			}
		}

		protected virtual void SetXmlContent(XmlTextWriter xmlWriter, PropertyInfo property)
		{
			object attribute = property.GetValue(this, null);
			if (attribute != null) 
			{
				string xmlString =  XmlDatabaseParameter(attribute);
				if (xmlString != null)
				{
					xmlWriter.WriteAttributeString(property.Name, xmlString);
				}
			}
		}

		#endregion

		#region AbstractAttribute methods

		/// <summary>
		/// Accepts the current values as the new baseline and resets Status.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			Status = TidyAddressRuleStatus.Unchanged;
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		/// <summary>
		/// True if Status is not Unchanged or any attribute changed. For example, Status Deleted
		/// with untouched values gives true, and Status Unchanged with Active toggled also gives
		/// true.
		/// </summary>
		public bool Changed()
		{
			bool entityChanged = false;
			if (Status != TidyAddressRuleStatus.Unchanged)
			{
				entityChanged = true;
			}
			if (AbstractAttribute.Changed(this))
			{
				return true;
			}
			return entityChanged;
		}

		private string XmlDatabaseParameter(object attribute)
		{
			return XmlSupport.XmlDatabaseParameter(attribute);
		}

		#endregion

		/// <summary>
		/// Returns the attributes in a fixed order: code, description, report, active, applied, id.
		/// </summary>
		public AbstractAttribute[] Attributes()
		{
			return (new AbstractAttribute[]{CodeAttribute, DescriptionAttribute, ReportAttribute, ActiveAttribute, AppliedAttribute, IDAttribute});
		}
	}
}
