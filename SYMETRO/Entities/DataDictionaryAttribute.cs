using System;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Marks a class or member that the data dictionary describes, with its description. It
	/// carries the mark only.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class DataDictionaryAttribute : Attribute
	{
		private readonly string description;

		public DataDictionaryAttribute(string description)
		{
			this.description = description;
		}

		public string Description
		{
			get { return description; }
		}
	}
}
