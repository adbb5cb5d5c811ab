namespace SYMETRO.Entities
{
	using System;
	using System.Collections;
	using System.Xml;
	using SYMETRO.Entities;

	/// <summary>
	///		Base class for fees entity collections.
	/// </summary>
	public abstract class AbstractCollectionBase : CollectionBase
	{
		public AbstractCollectionBase()
			: base()
		{
		}

		/// <summary>
		/// The domain that this collection represents e.g. rest of application, administrator only.
		/// </summary>
		public abstract InformationDomainEnum InformationDomain{get;}
		protected abstract Type MemberEntityType{get;}

		/// <summary>
		/// Fill the collection from the rows of dataTable.
		/// </summary>
		/// <param name="dataTable"></param>
		public abstract void Populate(System.Data.DataTable dataTable);

		/// <summary>
		/// Pass any validation errors to validationErrors.
		/// </summary>
		/// <param name="validationErrors"></param>
		public virtual void ValidationErrors(ValidationErrors validationErrors)
		{
			foreach ( AbstractEntity e in this.List )
			{
				e.ValidationErrors( validationErrors );
			}
		}
		
		public bool Valid()
		{
			ValidationErrors validationErrors = new ValidationErrors();
			this.ValidationErrors(validationErrors);
			return validationErrors.Count==0;
		}

		/// <summary>
		/// Clears the change flag for each entity in the collection.
		/// </summary>
		public virtual void ClearChangeFlags()
		{
			foreach ( AbstractEntity e in this.List )
			{
				e.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Undo changes made to entities in the collection
		/// since being retrieved from the data store.
		/// </summary>
		public virtual void UndoChanges()
		{
			// Remove new members.
			int index = 0;
			// lastIndex is reduced on each removal, and index does not advance, so the next item
			// is not skipped when the list shifts down.
			int lastIndex = List.Count-1;
			while ( index <= lastIndex )
			{
				// Members that are still awaiting insert are removed outright; all other members
				// have their own changes undone.
				if ( ((ExtendedAbstractEntity)List[index]).State == enumEntityState.InsertRequired )
				{
					List.RemoveAt( index );
					lastIndex--;
				}
				else
				{
					index++;
				}
			}

			// Undo changes to members.
			foreach ( AbstractEntity entity in List )
			{
				entity.UndoChanges();
			}
		}

		/// <summary>
		/// Check for changes made to the collection or entities in the collection since it was loaded from the database
		/// </summary>
		/// <returns>True if changed</returns>
		public virtual bool Changed()
		{
			bool result = false;
			for ( int index = 0; index < List.Count; index++ )
			{
				ExtendedAbstractEntity e = (ExtendedAbstractEntity)List[index];
				// A member marked for delete counts as a change even if its values are unchanged.
				result = e.Changed() || e.State == enumEntityState.DeleteRequired;
				// Setting index past the end stops the loop at the first change found.
				if ( result ) index = List.Count;
			}
			
			return result;
		}

		#region Overrides
		protected override void OnValidate(Object value)
		{
			base.OnValidate(value);
			// Rejects, on insert or set, any object that is not of the member type the subclass
			// declares.
			if (! MemberEntityType.IsInstanceOfType(value) )
			{
				string errorMessage = "Collection only supports objects of type " + MemberEntityType.Name;
				throw new Exception(errorMessage); 
			}
		}
		#endregion Overrides

		#region Methods
		protected int GetNextUniqueTemporaryID()
		{
			return IDFactory.GetID();
		}

		/// <summary>
		/// Generates the XML for the current data set.
		///  Default XML for the database to treat as a standard statement.
		/// </summary>
		/// <param name="xmlWriter"></param>
		public virtual void GenerateXml(XmlTextWriter xmlWriter)
		{
			// The collection's class name is used as the wrapping element name.
			xmlWriter.WriteStartElement(GetType().Name);
			foreach ( ExtendedAbstractEntity e in this.List )
			{
				e.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}

		public virtual void CloneTo(AbstractCollectionBase cloneTo)
		{
			// Clears the target first, then adds a clone of each member, so the target holds no
			// references to this collection's members.
			cloneTo.Clear();
			foreach(ExtendedAbstractEntity entity in this.List)
			{
				cloneTo.List.Add(entity.Clone());
			}
		}
		#endregion
	}
}
