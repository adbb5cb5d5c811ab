using System.Xml;
using SYMETRO.Utilities.XmlValidator;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Checks the admissions files exchanged with the authority (ADT and ATF files received,
	/// ASL files sent) against the rules of their codes of practice: the header a file must
	/// carry, and the details each pupil and contact must have.
	/// </summary>
	/// <remarks>
	/// A rule that fails for one pupil, contact or preference of a received file is a warning
	/// whose action (StripPupil, StripApplicant, StripContact) leaves that part out of the
	/// import; a rule that fails for the file as a whole is an error, and the file is not
	/// imported. An ATF of another version fails with the action WrongVersion.
	/// </remarks>
	public static class CodesOfPracticeFileValidation
	{
		public const string AdtVersion = "18.0";
		public const string AtfVersion = "18.0";

		public static ErrorCollection ValidateAdtFile(XmlDocument document, createErrorDelegate createError, onErrorCreatedDelegate errorCreated)
		{
			Validator validator = new Validator();
			add(validator, "ADTfile/Message/Header", "EntryYearGroup", Validator.enumSeverity.Error, "The header of the file has no entry year group.", null);
			add(validator, "ADTfile/Message/Header", "EntryYearAndMonth", Validator.enumSeverity.Error, "The header of the file has no entry year and month.", null);
			foreach (string tag in new string[] { "ApplicationReference", "Surname", "Forename", "DOB", "Gender" })
			{
				add(validator, "ADTfile/Message/Pupils/Pupil", tag, Validator.enumSeverity.Warning, "The pupil has no " + tag + ".", "StripPupil");
			}
			foreach (string tag in new string[] { "Surname", "Forename" })
			{
				add(validator, "ADTfile/Message/Pupils/Pupil/Applicant", tag, Validator.enumSeverity.Warning, "The applicant has no " + tag + ".", "StripApplicant");
			}
			return validate(validator, document, createError, errorCreated);
		}

		public static ErrorCollection ValidateAtfFile(XmlDocument document, createErrorDelegate createError, onErrorCreatedDelegate errorCreated)
		{
			Validator validator = new Validator();
			Rule version = new RegexRule("ATFversion", Validator.enumSeverity.Error, "The file is not version " + AtfVersion + ".", "^" + AtfVersion.Replace(".", "\\.") + "$", true);
			version.Action = "WrongVersion";
			validator.AddRule("ATfile/Header", version);
			foreach (string tag in new string[] { "Surname", "Forename", "DOB", "Gender" })
			{
				add(validator, "ATfile/ATFpupilData/Pupil", tag, Validator.enumSeverity.Warning, "The applicant has no " + tag + ".", "StripPupil");
			}
			add(validator, "ATfile/ATFpupilData/Pupil/Contacts/Contact", "Surname", Validator.enumSeverity.Warning, "The contact has no Surname.", "StripContact");
			return validate(validator, document, createError, errorCreated);
		}

		/// <summary>Checks an ASL file made for export: its header, and the details of each pupil.</summary>
		public static ErrorCollection ValidateAslFile(XmlDocument document)
		{
			Validator validator = new Validator();
			foreach (string tag in new string[] { "DocumentName", "ASLversion", "SourceLEA", "SourceSchool", "DestinationLEA", "DateTime", "EntryYearGroup", "EntryYearAndMonth" })
			{
				add(validator, "ASLfile/Message/Header", tag, Validator.enumSeverity.Error, "The header of the ASL file has no " + tag + ".", null);
			}
			foreach (string tag in new string[] { "ApplicationReference", "Surname", "Forename", "DOB", "Gender" })
			{
				add(validator, "ASLfile/Message/Groups/*/Pupils/Pupil", tag, Validator.enumSeverity.Error, "A pupil of the ASL file has no " + tag + ".", null);
			}
			return validate(validator, document, null, null);
		}

		private static void add(Validator validator, string parentXPath, string tag, Validator.enumSeverity severity, string message, string action)
		{
			Rule rule = new MandatoryTagContentsRule(tag, severity, message);
			rule.Action = action;
			validator.AddRule(parentXPath, rule);
		}

		private static ErrorCollection validate(Validator validator, XmlDocument document, createErrorDelegate createError, onErrorCreatedDelegate errorCreated)
		{
			foreach (Rule rule in validator.Rules)
			{
				rule.CreateError = createError;
				if (errorCreated != null)
				{
					rule.OnErrorCreated += errorCreated;
				}
			}
			return validator.Validate(document);
		}
	}
}
