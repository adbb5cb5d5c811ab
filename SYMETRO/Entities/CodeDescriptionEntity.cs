namespace SYMETRO.Entities
{
    /// <summary>
    ///	Generic domain object providing a code and a description.
    /// </summary>
    public class CodeDescriptionEntity:IIDCodeDescriptionEntity
    {
		/// <summary>
		/// Code, ID and description are set only through the constructor, and Description alone may
		/// be changed afterwards.
		/// </summary>
		private int id;
		private string description;
		private string code = "";
		/// <summary>
		/// A null code passed here replaces the empty-string default.
		/// </summary>
		public CodeDescriptionEntity(int id, string code, string description)
		{
			this.id = id;
			this.code = code;
			this.description = description;
		}

        #region IIDCodeDescriptionEntity

		public int ID { get { return id; } }
		public string Code { get { return code; } }
		public string Description
		{
			get { return description; }
            set { description = value; } 
		}

        #endregion

        #region Abstract
        /// <summary>
        /// Overrides the ToString method so the Description property becomes the
        /// default value to render in a string context.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
		{
			// Returns null when the description was built or set as null.
			return Description;
		}
		#endregion
	}
}
