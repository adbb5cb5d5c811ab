namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for IDocumentLinkedEntityAttribute.
	/// </summary>
	public sealed class IDocumentLinkedEntityAttribute:AbstractAttribute
	{
        // Member Variables
		private IDocumentLinkedEntity currentValue;
		private IDocumentLinkedEntity previousValue;

        public IDocumentLinkedEntityAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {}

        /// <summary>
        /// Construction sets the value and then marks it unchanged, so a new attribute does not
        /// report a change.
        /// </summary>
        public IDocumentLinkedEntityAttribute(IDocumentLinkedEntity entity) : base(InformationDomainEnum.INFODOM_CURRENT_DATA)
        {
            Value = entity;
            ClearChangeFlag();
		}

		public IDocumentLinkedEntity Value
		{
            set
            {
                currentValue = value;
				SetValue(value);
            }
            get
            {
                return currentValue;
            }
        }

		public IDocumentLinkedEntity PreviousValue
		{
			get
			{
				return previousValue;
         }
		}

		// test that the attribute has a valid value
		public override bool Valid()
		{
			return true;
		}

		// An entity has no default and no text form to be read from.
		protected override object DefaultValue()
		{
			return null;
		}

		protected override object Parse(string text)
		{
			return null;
		}

		protected override bool isChanged()
		{
			// Compares references, so replacing the value with an equal but distinct object still
			// counts as a change.
			return base.isChanged() || currentValue != previousValue;
		}

		// Required when implementing abstract ClearChangeFlags
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			previousValue = currentValue;
		}

		/// <summary>
		/// Restores the previous value of this attribute.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			currentValue = previousValue;
		}

		//Override the standard ToString method to return the attribute value as a string
		public override string ToString()
		{
			// Returns an empty string when the value is null.
			if (IsNull)
				return "";

			else
				return currentValue.ToString();				
		}

        /// <summary>
        /// The decoder is not used. Throws if no entity is set; the result is the save XML of the
        /// entity's documents.
        /// </summary>
        public string ToDatabaseXMLParameter(IProtectedValueDecoder protectedValueDecoder)
        {
            return this.currentValue.Documents.GetSaveXMLContent();
        }
    }
}
