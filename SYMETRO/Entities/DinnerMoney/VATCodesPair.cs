namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Holds a pair of VATCodeSummary objects, one imported through a csv file and one is the existing 
	/// as found in the database.</summary>	
	public class VATCodesPair
	{
		/// <summary>
		/// Either value may be null; the constructor does not check its arguments.
		/// </summary>
		private readonly VATCodeSummary importedVATCode;
		private readonly VATCodeSummary existingVATCode;

		/// <summary>Gets the imported VATCode</summary>
		public VATCodeSummary ImportedVATCode
		{
			get { return importedVATCode; }
		}

		/// <summary>Gets the existing VATCode</summary>
		public VATCodeSummary ExistingVATCode
		{
			get { return existingVATCode; }
		}

		/// <summary>Initalises a new instance of the VATCodesPair</summary>
		public VATCodesPair(VATCodeSummary importedVATCode, VATCodeSummary existingVATCode)
		{
			this.importedVATCode = importedVATCode;
			this.existingVATCode = existingVATCode;
		}
	}
}
