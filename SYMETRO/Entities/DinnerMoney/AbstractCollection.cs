using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerTypeProxy(typeof(AbstractCollection.AbstractCollectionDebugView))]
	[DebuggerDisplay("Count = {Count}")]
	public abstract class AbstractCollection : Entities.AbstractCollection
	{
		[CoverageExclude]
		private class AbstractCollectionDebugView
		{
			private readonly AbstractCollection abstractCollection;

			public AbstractCollectionDebugView(AbstractCollection abstractCollection)
			{
				if (null == abstractCollection)
					throw new ArgumentNullException("abstractCollection");
				this.abstractCollection = abstractCollection;
			}

			[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
			public IIDCodeDescriptionEntity[] Items
			{
				get 
				{
					return (IIDCodeDescriptionEntity[])this.abstractCollection.InnerList.ToArray(typeof(IIDCodeDescriptionEntity));
				}
			}
		}

		/// <summary>
		/// Updates an entity, keeping the ID sorted collection in sync.
		/// </summary>
		/// <param name="existingEntity">The existing entity we are replacing</param>
		/// <param name="newEntity">The new entity which we are replacing with</param>
		public void Update(IIDCodeDescriptionEntity existingEntity, IIDCodeDescriptionEntity newEntity)
		{
			if (null == existingEntity)
			{
				throw new ArgumentNullException("existingEntity");
			}
			else if (null == newEntity)
			{
				throw new ArgumentNullException("newEntity");
			}
			else if (!this.List.Contains(existingEntity))
			{
				throw new ArgumentException("Entity not contained in collection", "existingEntity");
			}

			// Now get reference to the underlying hashtables and remove them directly from there.
			// Accessing them through the list classes makes things more complicated as the make assumptions 
			// about the list being empty and causes exceptions to be raised...
			Type abstractCollectionType = typeof (Entities.AbstractCollection);
			// Reaches the base class's private id, code and description hashtables by name through
			// reflection, so renaming those fields breaks this at run time rather than at compile
			// time.
			FieldInfo fieldInfo = abstractCollectionType.GetField ("idHashTable", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
			Hashtable idHashTable = (Hashtable) fieldInfo.GetValue (this);
			fieldInfo = abstractCollectionType.GetField ("codeHashTable", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
			Hashtable codeHashTable = (Hashtable) fieldInfo.GetValue (this);
			fieldInfo = abstractCollectionType.GetField ("descriptionHashTable", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
			Hashtable descriptionHashTable = (Hashtable) fieldInfo.GetValue (this);

			// Need to use trim codes before removing and adding to the hash tables, because this is the way classes that require
			// lookups performe the operation. The classes are not consistent if they trim the descriptions too... !!! Also need to be broadly consistent
			// elsewhere in the system. The problem is caused by the Char[] data type loaded from databases with trailing whitespace...
			idHashTable.Remove (existingEntity.ID);
			// The code and description keys are trimmed of trailing spaces before removal,
			// matching how they were added, otherwise the old keys would stay in the tables.
			codeHashTable.Remove (existingEntity.Code.TrimEnd(new char[]{}));
			descriptionHashTable.Remove (existingEntity.Description.TrimEnd(new char[]{}));

			// make sure there is not already a lookup record with the same description name
			string description = newEntity.Description.TrimEnd(new char[]{});		// remove trailing spaces
			// A clashing description gets a numeric suffix until it is unique, e.g. "Lunch"
			// becomes "Lunch [1]", and on a second clash "Lunch [1] [2]" because each suffix is
			// appended to the last.
			int counter = 0;
			while (descriptionHashTable.ContainsKey(description))
			{
				counter ++;
				description += " [" + counter + ']';
			}
			// The entity's description is overwritten with the suffixed value so that the entity
			// and its hashtable key stay the same.
			newEntity.Description = description;		// reset the entity's description name to the modified version

			// now add the new entity into the indexer hashtables
			idHashTable.Add (newEntity.ID, existingEntity);
			codeHashTable.Add (newEntity.Code.TrimEnd(new char[]{}), existingEntity);
			descriptionHashTable.Add (description, existingEntity);

			// Don't want to call the base class's Update, because this would cause the individual item to be updated within the lists.
			// But it would fail because at this time we've already updated it and will now have its new values...
		}

		/// <summary>
		/// Returns the first entity whose code matches, ignoring case and trailing spaces, across
		/// every entity in the collection, or null when none match.
		/// </summary>
		protected IIDCodeDescriptionEntity findItemByCode(string code)
		{
			// The base class only supports finding across entities where the code is distinct, such as in a single lookup type collection.
			// This method allows matching across entities with a common base class that have 2 custom attributes, i.e. classes derriving from
			// AbstractMealDefinition, where we want to see if a code has been used in both a created and deleted mealdefinition, which is 2 seperate classes...

			// Ignore trailing spaces in the code values when searching for the match
			code = code.TrimEnd(new char[]{});

			foreach (IIDCodeDescriptionEntity entity in this)
			{
				if (string.Compare(entity.Code.TrimEnd(new char[]{}), code, true) == 0)
				{
					return entity;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first entity whose description matches, ignoring case and trailing spaces,
		/// or null when none match.
		/// </summary>
		protected IIDCodeDescriptionEntity findItemByDescription(string description)
		{
			// Ignore trailing spaces in the code values when searching for the match
			description = description.TrimEnd(new char[]{});

			foreach (IIDCodeDescriptionEntity entity in this)
			{
				if (string.Compare(entity.Description.TrimEnd(new char[]{}), description, true) == 0)
				{
					return entity;
				}
			}
			return null;
		}
	}
}
