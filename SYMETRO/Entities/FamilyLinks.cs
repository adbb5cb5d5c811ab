/*
 * Keeps FamilyLink entries in the list-valued attribute inherited from ListAttribute;
 * createEmptyList supplies a new ArrayList. Unless another domain is given, the collection is
 * tagged with the FamilyLink information domain. Populate rebuilds the contents from a table, one
 * entry per row, and passes the collection's own domain to each entry.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Collections;
	using System.Data;
	using SYMETRO.Entities;


	/// <summary>
	/// Collection of familylinks
	/// </summary>
	public class FamilyLinks : SYMETRO.Entities.ListAttribute
	{

		#region createEmptyList

		/// <summary>
		/// Creates an empty generic collection to use with AbstractCollection
		/// </summary>
		/// <returns></returns>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		#endregion


		#region Constructors

		public FamilyLinks() : base( InformationDomainEnum.FamilyLink)
		{
		}

		public FamilyLinks( DataTable table) : base( InformationDomainEnum.FamilyLink)
		{
			Populate(table);
		}

		public FamilyLinks(InformationDomainEnum infoDomain) : base (infoDomain)
		{
		}


		public FamilyLinks(DataTable table, InformationDomainEnum infoDomain) : base(infoDomain)
		{
			Populate(table);
		}


		public void Populate( DataTable table)
		{
			// Clearing first means a second Populate replaces the earlier rows instead of
			// appending to them.
			Value.Clear();
			foreach (DataRow row in table.Rows)
			{
				Add(new FamilyLink( row, this.InformationDomain));
			}
		}
		#endregion

		#region methods
		public void Add( FamilyLink item)
		{
			Value.Add(item);
		}

		public void Remove(int index)
		{

			// An index below zero or at or past Count is ignored without raising an error.
			if ((index >= 0) &&  ( index < Value.Count))
			{
				Value.RemoveAt(index);
			}
		}

		public void Remove( FamilyLink item)
		{
			Value.Remove(item);
		}


		public FamilyLink Item( int index)
		{
			
			// The index is not range-checked here, unlike in Remove(int). An entry that is not a
			// FamilyLink comes back as null.
			return Value[index] as FamilyLink;
		}

		#endregion
		}
}
