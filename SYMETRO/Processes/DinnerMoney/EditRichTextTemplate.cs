using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Provide all processing for EditRichTextTemplate
	/// </summary>
	/// <LastUpdated>29 January 2007</LastUpdated>
	/// <RevisionHistoryLastUpdated>29 January 2007</RevisionHistoryLastUpdated>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Publish)]
	public sealed class EditRichTextTemplate : AbstractProcess
	{
		#region Public constants

		/// <summary>
		/// The name of the process - to be used when registering with the <see cref="Cache"/>.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditRichTextTemplate";

		#endregion

		#region Private fields

		/// <summary>
		/// Holds the current selected detail
		/// </summary>
		private AbstractRichTextTemplate richTextTemplate;

		/// <summary>
		/// Holds a collection of the available details
		/// </summary>
		private AbstractRichTextTemplates richTextTemplates;

		#endregion

		#region Public properties

		/// <summary>
		/// Read only container for templates available
		/// </summary>
		public AbstractRichTextTemplates RichTextTemplates
		{
			get
			{
				return richTextTemplates;
			}
		}

		/// <summary>
		/// Read only container for current template selected
		/// </summary>
		public AbstractRichTextTemplate RichTextTemplate
		{
			get
			{
				return richTextTemplate;
			}
		}

		/// <summary>
		/// Get the EntityName for the current process, used in messages
		/// </summary>
		/// <returns> string EntityName </returns>
		public string EntityName
		{
			get
			{
				// Falls back to the cache's unknown text when no template is selected or the
				// template is not one of the five types below.
				string entityName = Entities.Cache.UnknownText;

				// The type tests are checked in order and the first match wins. A new template
				// type needs its own branch here, or its messages will show the unknown text.
				if (richTextTemplate is FreeSchoolMealLetterTemplate)
				{
					entityName = FreeSchoolMealLetterTemplate.ENTITY_NAME;
				}
				else if (richTextTemplate is DebtorLetterTemplate)
				{
					entityName = DebtorLetterTemplate.ENTITY_NAME;
				}
				else if (richTextTemplate is CreditorLetterTemplate)
				{
					entityName = CreditorLetterTemplate.ENTITY_NAME;
				}
				else if (richTextTemplate is SummaryStatementLetterTemplate)
				{
					entityName = SummaryStatementLetterTemplate.ENTITY_NAME;
				}
				else if (richTextTemplate is ChargeForecastLetterTemplate)
				{
					entityName = ChargeForecastLetterTemplate.ENTITY_NAME;
				}
				return entityName;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="richTextTemplates">A collection of available rich text templates</param>
		/// <param name="richTextTemplate">Selected rich text template</param>
		public EditRichTextTemplate( AbstractRichTextTemplate richTextTemplate, AbstractRichTextTemplates richTextTemplates )
		{
			// The cache is populated before the template and collection are stored.
			Cache.Populate();
			this.richTextTemplate = richTextTemplate;
			this.richTextTemplates = richTextTemplates;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Method to Validate the <see cref="EditRichTextTemplate"/> process.
		/// </summary>
		/// <returns>true, if the template is valid</returns>
		/// <LastUpdated>29 January 2007</LastUpdated>
		public bool Valid()
		{
			// With no template selected this is false rather than a null reference failure.
			return ( richTextTemplate != null ) && ( richTextTemplate.Valid() );
		}

		/// <summary>
		/// Method to do a check for changes made to fields in <see cref="EditRichTextTemplate"/> process.
		/// </summary>
		/// <returns>true, if there any fields have been changed</returns>
		/// <LastUpdated>29 January 2007</LastUpdated>
		public bool Changed()
		{
			// With no template selected there is never anything changed.
			return ( richTextTemplate != null ) && ( richTextTemplate.Changed() );
		}

		#endregion
	}
}
