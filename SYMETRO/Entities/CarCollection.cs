using System;
using System.Data;
using System.Xml;
using System.Collections;


namespace SYMETRO.Entities
{
	/// <summary>
	/// A collection attribuet for cars.
	/// </summary>
	public class CarCollection : ListAttribute
	{
		/// <summary>
		/// Creates an ArrayList
		/// </summary>
		/// <returns>an instance of ArrayList</returns>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		public CarCollection(InformationDomainEnum domain) : base(domain)
		{
		}

		#region Additional methods

		public int Add(Car item)
		{
			return base.Value.Add(item);
		}

		public void Remove(Car item)
		{
			base.Value.Remove(item);
		}

		public int IndexOf(Car item)
		{
			return base.Value.IndexOf(item);
		}

		/// <summary>
		/// Uses the first car with a matching ID; returns -1 when none matches.
		/// </summary>
		public int IndexOf(int carID)
		{
			foreach (Car c in Value)
			{
				if (carID == c.ID)
					return IndexOf(c);
			}
			return -1;
		}

		public bool Contains(Car item)
		{
			return base.Value.Contains( item );
		}

		public void CopyTo(Car[] array, int index)
		{
			base.Value.CopyTo(array, index);
		}

		/// <summary>
		/// Load cars from a data set.
		/// </summary>
		/// <param name="table">Provides zero or more rows of cars.</param>
		public void Load(DataTable table)
		{
			// Replaces the whole contents, and every loaded car starts as Unchanged.
			Value.Clear();
			foreach (DataRow  row in table.Rows)
			{
				this.Add(new Car(row));
			}

		}

		/// <summary>
		/// Delete given car. If New or Attached then remove from collection, otherwise
		/// mark as deleted.
		/// </summary>
		/// <param name="car">A car object to delete.</param>
		public void Delete(Car car)
		{
			// Cars that were never saved are simply dropped, so no delete is sent for them. Saved
			// cars stay in the list marked Deleted so the XML export includes them.
			if ( CarState.New == car.State || CarState.Attached == car.State)
				Remove(car);
			else
				car.Delete();
		}

		/// <summary>
		/// Gets the state of all the cars in the colleciton.
		/// </summary>
		public CarState State
		{
			get
			{
				// Any car that is not Unchanged makes the whole collection count as Updated.
				foreach (Car c in Value)
				{
					if (CarState.Unchanged != c.State)
						return CarState.Updated;
				}
				return CarState.Unchanged;
			}

		}

		/// <summary>
		/// Determines unique id based on existing collection.
		/// </summary>
		/// <returns> unique id</returns>
		public int GenerateUniqueID()
		{
			// Search for negative id's not in use
			for (int i = -1; i > Int32.MinValue; i--)
			{
				if (IndexOf(i) < 0)
				{
					return i;
				}
			}

			// Well, there were no unused ID's
			throw (new Exception("Unique car ID cannot be generated"));
		}

		#endregion

		#region XML export

		/// <summary>
		/// Creates an XML fragment to represent the collection of cars.
		/// </summary>
		/// <remarks>
		/// It is not appropriate for this method to be overridden, since the root tag is
		/// the same for all collections.
		/// </remarks>
		/// <returns>XML parts for the collection of cars.</returns>
		public XmlElement ToXml(XmlDocument document)
		{
			System.Xml.XmlElement carsTag = document.CreateElement("cars");
			foreach (Car car in Value)
			{
				// Only add the car if its data has changed in any way
				if (CarState.Unchanged != car.State)
				{
					carsTag.AppendChild(car.ToXml(document));
				}
			}
			return carsTag;
		}

		#endregion

		#region Validation

		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			foreach (Car car in Value)
			{
				errors.Add(car.Validate());
			}
			return errors;
		}

		#endregion
	}
}
