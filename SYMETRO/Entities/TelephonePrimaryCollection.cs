using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Collection class encapsulting a codedescription explaning a array primary and non primary types
	/// </summary>
	public class TelephonePrimaryCollection : AbstractCollection
	{
		/// <summary>
		/// The private constructor plus a static instance give one shared Yes/No list.
		/// </summary>
		private TelephonePrimaryCollection() : base()
		{
			this.Add(new CodeDescriptionEntity(1,"T", "Yes"));
			this.Add(new CodeDescriptionEntity(2,"F", "No"));
		}
		public static AbstractCollection GetValues(){ return values; }

		public static IIDCodeDescriptionEntity GetPrimary() 
		{ 
			// Index 0 is "T"/"Yes" and index 1 is "F"/"No"; the constructor's add order fixes
			// these.
			return values.ItemByIndex(0); 
		}
		public static IIDCodeDescriptionEntity GetNonPrimary() 
		{ 
			return values.ItemByIndex(1); 
		}

		/// <summary>
		/// Built once on first use of the class.
		/// </summary>
		private static TelephonePrimaryCollection values = new TelephonePrimaryCollection();
	}

	/// <summary>
	/// Collection class encapsulting a codedescription explaning a array primary and non primary types
	/// </summary>
	public class EMailPrimaryCollection : AbstractCollection
	{
		private EMailPrimaryCollection() : base()
		{
			this.Add(new CodeDescriptionEntity(1,"T", "Yes"));
			this.Add(new CodeDescriptionEntity(2,"F", "No"));
		}
		public static AbstractCollection GetValues(){ return values; }

		public static IIDCodeDescriptionEntity GetPrimary() 
		{ 
			return values.ItemByIndex(0); 
		}
		public static IIDCodeDescriptionEntity GetNonPrimary() 
		{ 
			return values.ItemByIndex(1); 
		}

		private static EMailPrimaryCollection values = new EMailPrimaryCollection();
	}
}
