using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Xml;
using SYMETRO.XMLServices;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// Base of the admissions entities: an entity of attributes that keeps its state against the
	/// database and writes itself as one XML element whose XML attributes are its attribute
	/// properties followed by its state.
	/// </summary>
	public abstract class AdmissionsEntity : AbstractEntity
	{
		public enumEntityState State
		{
			get { return m_state; }
		}

		/// <summary>Marks the entity for deletion when it is next saved.</summary>
		public virtual void SetDeleted()
		{
			m_state = enumEntityState.Deleted;
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			GenerateXml(xmlWriter, GetType().Name);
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
			xmlWriter.WriteAttributeString("State", ((int)State).ToString());
			xmlWriter.WriteEndElement();
		}

		/// <summary>Writes one attribute property as an XML attribute; null values are left out.</summary>
		protected void SetXmlContent(XmlTextWriter xmlWriter, PropertyInfo property)
		{
			if (property == null)
			{
				return;
			}
			string text = XmlSupport.XmlDatabaseParameter(property.GetValue(this, null));
			if (text != null)
			{
				xmlWriter.WriteAttributeString(property.Name, text);
			}
		}

		/// <summary>The text of a column, empty when the row has no such column or it is null.</summary>
		protected static string Text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : string.Empty;
		}

		/// <summary>Writes an attribute's database value as an XML attribute of the name given; a null value is left out.</summary>
		protected static void writeAttribute(XmlTextWriter xmlWriter, string name, AbstractAttribute attribute)
		{
			if (!attribute.IsNull)
			{
				xmlWriter.WriteAttributeString(name, attribute.ToDatabaseXMLParameter());
			}
		}
	}

	/// <summary>
	/// What the admissions collections do over their members: check, clear, undo and write them.
	/// </summary>
	internal static class AdmissionsMembers
	{
		public static bool Changed(IEnumerable members)
		{
			foreach (object member in members)
			{
				AdmissionsEntity entity = member as AdmissionsEntity;
				if (entity != null && (entity.Changed() || entity.State != enumEntityState.Persisted))
				{
					return true;
				}
			}
			return false;
		}

		public static void ClearChangeFlags(IEnumerable members)
		{
			foreach (object member in members)
			{
				AbstractEntity entity = member as AbstractEntity;
				if (entity != null)
				{
					entity.ClearChangeFlags();
				}
			}
		}

		public static void UndoChanges(IEnumerable members)
		{
			foreach (object member in members)
			{
				AbstractEntity entity = member as AbstractEntity;
				if (entity != null)
				{
					entity.UndoChanges();
				}
			}
		}

		public static bool Valid(IEnumerable members)
		{
			bool valid = true;
			foreach (object member in members)
			{
				AbstractEntity entity = member as AbstractEntity;
				if (entity != null)
				{
					valid &= entity.Valid();
				}
			}
			return valid;
		}

		public static void ValidationErrors(IEnumerable members, ValidationErrors errors)
		{
			foreach (object member in members)
			{
				AbstractEntity entity = member as AbstractEntity;
				if (entity != null)
				{
					entity.ValidationErrors(errors);
				}
			}
		}

		public static void GenerateXml(IEnumerable members, XmlTextWriter xmlWriter, string elementTag)
		{
			xmlWriter.WriteStartElement(elementTag);
			foreach (object member in members)
			{
				AdmissionsEntity entity = member as AdmissionsEntity;
				if (entity != null)
				{
					entity.GenerateXml(xmlWriter);
				}
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>
	/// A list of admissions entities that are not looked up by code: it reports, clears and
	/// undoes the changes of its members and writes them inside one element named after the list.
	/// </summary>
	public class AdmissionsEntityCollection : CollectionBase
	{
		public virtual bool Changed()
		{
			return AdmissionsMembers.Changed(InnerList);
		}

		public virtual void ClearChangeFlags()
		{
			AdmissionsMembers.ClearChangeFlags(InnerList);
		}

		public virtual void UndoChanges()
		{
			AdmissionsMembers.UndoChanges(InnerList);
		}

		public virtual bool Valid()
		{
			return AdmissionsMembers.Valid(InnerList);
		}

		public virtual void ValidationErrors(ValidationErrors errors)
		{
			AdmissionsMembers.ValidationErrors(InnerList, errors);
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			AdmissionsMembers.GenerateXml(InnerList, xmlWriter, GetType().Name);
		}

		public void Sort()
		{
			InnerList.Sort();
		}

		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
	}

	/// <summary>
	/// A collection of admissions entities known by ID, code and description, with the same
	/// change handling as AdmissionsEntityCollection.
	/// </summary>
	public class AdmissionsLookupCollection : AbstractCollection
	{
		public virtual bool Changed()
		{
			return AdmissionsMembers.Changed(InnerList);
		}

		public virtual void ClearChangeFlags()
		{
			AdmissionsMembers.ClearChangeFlags(InnerList);
		}

		public virtual void UndoChanges()
		{
			AdmissionsMembers.UndoChanges(InnerList);
		}

		public virtual bool Valid()
		{
			return AdmissionsMembers.Valid(InnerList);
		}

		public virtual void ValidationErrors(ValidationErrors errors)
		{
			AdmissionsMembers.ValidationErrors(InnerList, errors);
		}

		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			AdmissionsMembers.GenerateXml(InnerList, xmlWriter, GetType().Name);
		}

		public void Sort()
		{
			InnerList.Sort();
		}

		/// <summary>The same members in a plain collection, for valid-value delegates.</summary>
		public AbstractCollection AsAbstractCollection()
		{
			AbstractCollection collection = new AbstractCollection();
			foreach (IIDCodeDescriptionEntity member in InnerList)
			{
				collection.Add(member);
			}
			return collection;
		}
	}
}
