/*
 * Splits a '*'-separated string into an attachment name, a derived local file name and two
 * timestamps, all of them read-only.
 */
using System;

namespace SYMETRO.Entities
{
	public class OrphanedDocumentInformation
	{
		readonly string attachmentName;
		readonly string localFileName;
		readonly DateTime creationTime;
		readonly DateTime lastWriteTime;

		public string AttachmentName
		{
			get { return attachmentName; }
		}

		public string LocalFileName
		{
			get { return localFileName; }
		}

		public DateTime CreationTime
		{
			get { return creationTime; }
		}

		public DateTime LastWriteTime
		{
			get { return lastWriteTime; }
		}

		public OrphanedDocumentInformation(string docInfo)
		{
			//attachmentName*creationTime*lastWriteTime
			string[] splitDocInfo = docInfo.Split('*');
			attachmentName = splitDocInfo[0];
			// Keeps the part after the first underscore, so "12_report.pdf" gives "report.pdf".
			// With no underscore, IndexOf returns -1 and the whole name is kept.
			localFileName = attachmentName.Substring(attachmentName.IndexOf("_")+1);
			// Both times must be in the "s" sortable pattern, or ParseExact throws
			// FormatException. Fewer than three parts throws IndexOutOfRangeException.
			creationTime = DateTime.ParseExact(splitDocInfo[1], "s",null);
			lastWriteTime = DateTime.ParseExact(splitDocInfo[2], "s",null);
		}
	}
}
