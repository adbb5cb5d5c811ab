using System;
using System.Xml;
using System.Collections;

namespace SYMETRO.Utilities.XmlValidator
{
	/// <summary>
	/// A colletion of validation errors.
	/// </summary>
	public class ErrorCollection : CollectionBase
	{
		public ErrorCollection()
		{
		}
	
		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public Error this[int iIndex]
		{
			get
			{
				return ( (Error)List[iIndex] );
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
		public int Add( Error value )
		{
			return List.Add(value) ;
		}
		
		/// <summary>
		/// Removes a specific item from the collection.
		/// </summary>
		public void Remove( Error value )
		{
			List.Remove(value) ;
		}
		
		/// <summary>
		/// Inserts an item to the collection at the specified position.
		/// </summary>
		public void Insert( int iIndex , Error value )
		{
			List.Insert(iIndex , value) ;
		}
		
		/// <summary>
		/// Runs before Add, Insert, Remove and the indexer setter change the list, so a wrong type
		/// is never stored; the base call rejects null first with ArgumentNullException.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			base.OnValidate(value);
			if( !(value is Error))
				throw new ArgumentException("Collection only supports objects of type Error.");
		}


		/// <summary>
		/// Copies all the elements of the specified collection to the end of the current collection. 
		/// </summary>
		/// <param name="source">The collection whose elements should be addede to the end of the current collection</param>
		public void Append(ErrorCollection source)
		{
			// Appending a collection to itself throws InvalidOperationException, because each Add
			// changes the list being enumerated.
			foreach (Error error in source)
			{
				this.Add(error);
			}
		}

		/// <summary>
		/// Returns a collection of all errors resulting from a breach of the specified rule
		/// </summary>
		public ErrorCollection FindErrorsForRule(Rule rule)
		{
			ErrorCollection filteredErrors = new ErrorCollection();

			foreach (Error error in this)
			{
				// Matches only the very same Rule instance, not an equal copy; with no match an
				// empty collection is returned, never null.
				if (object.ReferenceEquals(error.BrokenRule, rule))
				{
					filteredErrors.Add(error);
				}
			}
			return filteredErrors;
		}




		/// <summary>
		/// Converts an instance of this class to an XML node.
		/// </summary>
		/// <param name="xmlDoc">The XMLDocument to which this node will belong.  The XMLDocument is required to build the XML node.  This XML node should never be part of a different XMLDocument than the one specified here.</param>
		/// <returns>An Xml Node whose structure and content represents the instance of this class</returns>
		public XmlElement ToXml(XmlDocument xmlDoc)
		{
			// The returned element is not attached to xmlDoc, so the caller must append it; an
			// empty collection gives an empty errors element.
			XmlElement errorsElement = xmlDoc.CreateElement("errors");
            XmlElement errorElement;
			foreach (Error error in this)
			{
				errorElement = error.ToXml(xmlDoc);
				errorsElement.AppendChild(errorElement);
			}
			return errorsElement;
		}
	}
}
