/*
 * Adds a selection flag and a file size in kilobytes to the document entity.
 * WriteXMLSelectedDocumentsSaveParameter writes the attachment name into an XML save parameter.
 * Its single column name, attachment_name, is returned by GetXMLSelectedDocumentsColumnNames.
 */
using System;
using System.Data;
using System.IO;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDocument.
	/// </summary>
	public class FeesDocument	: Document
	{
		private static readonly string[] selectedDocumentsparamNames = new string[] { "attachment_name" };

		private bool selected = false;
		private double size = 0;

		public double SizeOfFile
		{
			get{return size;}
			set{size=value;}
		}
		
		public bool Selected
		{
			get{return selected;}
			set{selected = value;}
		}
		
		
		public FeesDocument() : base()
		{
		}

		public FeesDocument(DataRow r) : base(r)
		{
		}

		public FeesDocument(DocumentLinkedEntitys links, InformationDomainEnum dom) : base(links,dom)
		{
			
		}

		public FeesDocument( Document doc )
		{
			base.Assign(doc);
		}

		public void CalculateSize()
		{
			// When LocalFilename is empty nothing is read, so SizeOfFile keeps its earlier value,
			// which is 0 on a new instance.
			if(LocalFilename != "")
			{			
				double fileSize=Convert.ToDouble(new System.IO.FileInfo(LocalFilename).Length);
				// Kilobytes are rounded up. For example, 1536 bytes gives 1536 / 1024 = 1.5, so
				// the size becomes 2; a 1-byte file gives 1.
				double kb = (double)fileSize/1024;
				SizeOfFile = Math.Ceiling(kb);
			}
		}
	
		public void WriteXMLSelectedDocumentsSaveParameter(DatabaseXMLParameter parm)
		{
			// Documents with an empty attachment name add no value to the parameter.
			if(AttachmentName != "")
			{
				parm.AppendData(AttachmentName);
			}
		}

		public static string[] GetXMLSelectedDocumentsColumnNames()
		{
			return selectedDocumentsparamNames;
		}
	}
}
