using System.Collections;
using System.Reflection;

namespace SYMETRO.Utilities.Admissions.Statutory {

    /// <summary>Represents a strongly typed collection of properties.</summary>
    public class PropertyCollection : CollectionBase {

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyCollection() {
        }

        /// <summary>Gets or sets the value at the specified index.</summary>        
        public PropertyInfo this[int iIndex] {

            // The cast throws if a non-PropertyInfo was put into the list through the base class.
            get { return (PropertyInfo) List[iIndex]; }

            set { List[iIndex] = value; }
        }

    #region Collection methods

    /// <summary>Adds a property.</summary>
    public int Add(PropertyInfo value) { return List.Add(value); }

        /// <summary>Removes a specified property.</summary> 
        public void Remove(PropertyInfo value) { List.Remove(value); }

        /// <summary>Inserts a property at the specified index.</summary> 
        public void Insert(int iIndex, PropertyInfo value) { List.Insert(iIndex, value); }

    #endregion
    }
}
