using System;
using System.Collections;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// Collection for XPaths i.e. strings, that is a subclass of CollectionBase.
	/// </summary>
	public class XPathCollection : CollectionBase
	{
		/// <summary>
		/// Creates an XPath collection (a collection of strings!)
		/// </summary>
		public XPathCollection() : base()
		{
		}

		/// <summary>
		/// Gets or Sets the string at the given index.
		/// </summary>
		public string this[int iIndex]
		{
			// The cast cannot fail because OnValidate admits only strings.
			get{return (string)List[iIndex];}
			set{List[iIndex] = value;}
		}

		/// <summary>
		/// Adds an XPath to the collection.
		/// </summary>
		public int Add(string value)
		{
			return List.Add(value);
		}


		/// <summary>
		/// Removes the given XPath from the collections.
		/// </summary>
		public void Remove(string value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Inserts the given XPath at the given index.
		/// </summary>
		public void Insert(int iIndex, string value)
		{
			List.Insert( iIndex, value );
		}

		/// <summary>
		/// Ensures that the type added to the collection is only for strings.
		/// </summary>
		protected override void OnValidate(object value) 
		{
			base.OnValidate(value);
			// CollectionBase calls this for Add, Insert, Remove and indexer sets. A null value is
			// rejected by the base call before the type test.
			if(!(value is string)) 
			{
				throw new ArgumentException("Collection only supports objects of type string.");
			}
		}
	}
}
