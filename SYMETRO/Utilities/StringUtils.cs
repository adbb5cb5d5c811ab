namespace SYMETRO.Utilities
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public sealed class StringUtils
	{
		/// <summary>
		/// The text with every occurrence of oldValue replaced by newValue.
		/// </summary>
		public static string Replace(string text, string oldValue, string newValue)
		{
			return text.Replace(oldValue, newValue);
		}
	}
}
