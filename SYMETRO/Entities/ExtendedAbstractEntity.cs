using System;
using System.Reflection;
using System.Xml;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Extending the abstract entity with support for deleting entities as well as administering the reformating
	/// of the properties of an entity to an xml format. 
	/// Standard support for cloning is also implemented here.
	/// 
	/// Undoing changes on a deleted entity returns it to the persisted state.
	/// </summary>
	public abstract class ExtendedAbstractEntity : AbstractEntity
	{
		public ExtendedAbstractEntity()
		{
			// New entities start as Created, and that state is kept until SetPersisted or
			// SetDeleted is called.
			m_state = enumEntityState.Created;
		}

		public enumEntityState State
		{
			get
			{
				// Deleted and Created states are sticky; any other state is worked out from the
				// attribute change flags each time it is read.
				if(!(m_state == enumEntityState.Deleted || m_state == enumEntityState.Created))
                    m_state = base.Changed() ? enumEntityState.Changed : enumEntityState.Persisted;

				return m_state;
			}
		}

		public bool IsDeleted
		{
			get
			{
				return (State == enumEntityState.Deleted);
			}
		}

		public void SetDeleted()
		{
			m_state = enumEntityState.Deleted;
		}
		public void SetPersisted()
		{
			m_state = enumEntityState.Persisted;
		}
		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{			
			ConstructXmlElement(xmlWriter,GetType().Name);
		}
		public virtual void GenerateXml(XmlTextWriter xmlWriter,string elementTag)
		{			
			ConstructXmlElement(xmlWriter,elementTag);
		}
		private void ConstructXmlElement(XmlTextWriter xmlWriter,string elementTag)
		{
			Type type = GetType();
			
			PropertyInfo[] properties = type.GetProperties();
			
			xmlWriter.WriteStartElement(elementTag);
			SetXmlContents( xmlWriter, properties );
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Only public properties whose type derives from AbstractAttribute become XML attributes,
		/// named after the property; the State attribute is written after them as the integer value
		/// of the enum.
		/// </summary>
		protected virtual void SetXmlContents(XmlTextWriter xmlWriter, PropertyInfo[] properties)
		{			
			Type attributeType = typeof( AbstractAttribute );
			
			foreach(PropertyInfo property in properties)
			{			
				if(property.PropertyType.IsSubclassOf(attributeType))
				{
					SetXmlContent( xmlWriter, property ); 					
				}
			}
			xmlWriter.WriteAttributeString( "State", ((int)State).ToString() );
		}

		protected virtual void SetXmlContent(XmlTextWriter xmlWriter, PropertyInfo property)
		{
			object value = property.GetValue(this, null);
			// Null properties, and values for which the XML parameter conversion gives null, are
			// left out of the element instead of being written empty.
			if(value != null)
			{
				string xmlDatabaseParameter = XmlDatabaseParameter( value );

				if(xmlDatabaseParameter != null)
				{
					xmlWriter.WriteAttributeString(property.Name, xmlDatabaseParameter); 				
				}
			}
		}

		private string XmlDatabaseParameter( object attribute )
		{			
			return SYMETRO.XMLServices.XmlSupport.XmlDatabaseParameter(attribute);
		}
		
		
		public override void UndoChanges()
		{
			// After undoing a delete, the entity falls back to Persisted, because State would
			// otherwise stay Deleted.
			base.UndoChanges();
			if ( State == enumEntityState.Deleted )
				SetPersisted();
		}

		/// <summary>
		/// Clones this entity to the specified entity assigning the values as they are kept in this
		/// instance.  This method will evaluate the public properties of the entity and traverse the
		/// class hierarchy to clone at the lowest level of the class hierarchy .    
		/// </summary>
		public virtual void CloneTo(ExtendedAbstractEntity assignTo)
		{
			CloneTo(assignTo, GetType(), true);
		}

		/// <summary>
		/// Clones this entity to the specified entity assigning the values as they are kept in this
		/// instance.  This method will evaluate the public properties of the specified type and
		/// clone them.  Cloning will only take place in the abstract entity sense.  
		/// </summary>
		public virtual void CloneTo(ExtendedAbstractEntity assignTo, Type cloneAtTypeLevel) 
		{
			CloneTo(assignTo, cloneAtTypeLevel, true);		
		}

		/// <summary>
		/// Clones this entity to the specified entity assigning the values as they are kept in this
		/// instance.  This method will evaluate the public properties of the specified type and
		/// clone them.  Cloning will only take place in the abstract entity sense.  
		/// The state is copied as well when requested.
		/// </summary>
		public virtual void CloneTo(ExtendedAbstractEntity assignTo, Type cloneAtTypeLevel, bool bCloneState) 
		{
			PropertyInfo[] properties = cloneAtTypeLevel.GetProperties();			
		
			for (int index = 0 ; index < properties.Length ; index++)
			{
				PropertyInfo property = properties[index];
			
				// The target attributes are read from assignTo and the source attributes from this
				// entity; values always flow from this entity into assignTo.
				if(property.PropertyType.IsSubclassOf(typeof(AbstractAttribute)) || property.PropertyType == typeof(AbstractAttribute))
				{				
					object targetAttribute = property.GetValue(assignTo, null);
					object sourceAttribute = property.GetValue(this, null);
					
					// The is-checks are tried in order, so if one attribute type derives from
					// another, the more derived type must be tested first or it will take the
					// wrong branch.
					if(sourceAttribute is IntegerAttribute)
					{
						IntegerAttribute sourceAttr = (IntegerAttribute)sourceAttribute;
						IntegerAttribute targetAttr = (IntegerAttribute)targetAttribute;			

						targetAttr.Assign(sourceAttr);
					}
					else if(sourceAttribute is BoolAttribute)
					{
						BoolAttribute sourceAttr = (BoolAttribute)sourceAttribute;
						BoolAttribute targetAttr = (BoolAttribute)targetAttribute;
					
						targetAttr.Assign(sourceAttr);
					}
					else if(sourceAttribute is DateAttribute)
					{
						DateAttribute sourceAttr = (DateAttribute)sourceAttribute;
						DateAttribute targetAttr = (DateAttribute)targetAttribute;
					
						targetAttr.Assign(sourceAttr);
						// A null source date is set to null again on the target explicitly, after
						// Assign has run.
						if(sourceAttr.IsNull)
							targetAttr.FromString(null);
					}
					else if(sourceAttribute is DateTimeAttribute)
					{
						DateTimeAttribute sourceAttr = (DateTimeAttribute)sourceAttribute;
						DateTimeAttribute targetAttr = (DateTimeAttribute)targetAttribute;

						targetAttr.Assign(sourceAttr);
						if(sourceAttr.IsNull)
							targetAttr.FromString(null);
					}
					else if(sourceAttribute is DoubleAttribute)
					{
						DoubleAttribute sourceAttr = (DoubleAttribute)sourceAttribute;
						DoubleAttribute targetAttr = (DoubleAttribute)targetAttribute;

						targetAttr.Assign(sourceAttr);
					}
					else if(sourceAttribute is EntityAttribute)
					{
						EntityAttribute sourceAttr = (EntityAttribute)sourceAttribute;
						EntityAttribute targetAttr = (EntityAttribute)targetAttribute;

						targetAttr.Assign(sourceAttr);

						// The valid-values delegate is shared, not copied, so the clone lists the
						// same choices the source does.
						targetAttr.ValidValuesDelegate = sourceAttr.ValidValuesDelegate;
					}
					else if(sourceAttribute is StringAttribute)
					{
						StringAttribute sourceAttr = (StringAttribute)sourceAttribute;
						StringAttribute targetAttr = (StringAttribute)targetAttribute;

						targetAttr.Assign(sourceAttr);
					}
					
				}
				else if(property.PropertyType.IsSubclassOf(typeof(AbstractCollectionBase)))
				{
					object collection1 = property.GetValue(assignTo, null);
					object collection2 = property.GetValue(this, null);
								
					AbstractCollectionBase assignToClone = (AbstractCollectionBase)collection1;
					AbstractCollectionBase thisCollection = (AbstractCollectionBase)collection2;
					
					// Collection properties are cloned by the collection itself, not attribute by
					// attribute.
					thisCollection.CloneTo( assignToClone );
				}	
			}
			if (bCloneState)
				assignTo.m_state = m_state;
		}

		/// <summary>
		/// Instantiates an instance (left to the implementing class) and clones this 
		/// instance to the new instance.  This method will evaluate the public properties of the entity and traverse the
		/// class hierarchy to clone at the lowest level of the class hierarchy .    
		/// </summary>
		public virtual ExtendedAbstractEntity Clone()
		{
			// Needs a public parameterless constructor on the runtime type, because Activator
			// creates the instance through it.
			ExtendedAbstractEntity assignTo = (ExtendedAbstractEntity)Activator.CreateInstance(GetType());
			
			CloneTo(assignTo);
			
			return assignTo;
		}

		private enumEntityState m_state;
	}
}
