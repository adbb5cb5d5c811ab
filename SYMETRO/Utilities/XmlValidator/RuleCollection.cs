using System;
using System.Collections;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A colletion of validation rules.
	/// </summary>
	public class RuleCollection : CollectionBase
	{
		public RuleCollection()
		{
		}
	
		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public Rule this[int iIndex]
		{
			get
			{
				return ( (Rule)List[iIndex] );
			}
			set
			{
				List[iIndex] = value;
			}
		}

		/// <summary>
		/// Adds a value to the end of the collection.
		/// </summary>
		/// <returns>The index at which the value has been added.</returns>
		public int Add( Rule value )
		{
			return List.Add(value) ;
		}
		
		/// <summary>
		/// Removes a specific item from the collection.
		/// </summary>
		public void Remove( Rule value )
		{
			List.Remove(value) ;
		}
		
		/// <summary>
		/// Inserts an item to the collection at the specified position.
		/// </summary>
		public void Insert( int iIndex , Rule value )
		{
			List.Insert(iIndex , value) ;
		}
		
		/// <summary>
		/// CollectionBase calls this before Add, Insert, Remove and the indexer setter touch the
		/// list; null fails in the base call with ArgumentNullException, any other non-Rule with
		/// ArgumentException.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			base.OnValidate(value);
			if( !(value is Rule))
				throw new ArgumentException("Collection only supports objects of type SYMETRO.Utilities.XmlValidator.Rule.");
		}
	}
}
