/*
 * Holds Transaction objects and offers two XML forms of them. One is a full XmlSerializer dump of
 * the collection. The other is a Transactions element with header attributes, whose children come
 * from each transaction's own ToXml. Rows load from a whole table or one at a time, and the
 * collection can be searched by batch id or transaction id.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.IO;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Holds a set of Transaction objects.
	/// </summary>
    [Serializable()]
    public class Transactions : AbstractCollectionBase
	{
	
		public Transactions(){}

        #region "Properties"
        public override InformationDomainEnum InformationDomain { get { return InformationDomainEnum.Database; } }

        #endregion

        #region "Methods"

        protected override Type MemberEntityType
		{
			get{return typeof(Transaction);}
		}

		/// <summary>
		/// Each row goes through Transaction.Populate with false. The single-row overload below
		/// passes true instead, so the two paths can fill a transaction differently.
		/// </summary>
		public override void Populate(DataTable dataTable)
		{
			Transaction t;
			foreach (DataRow row in dataTable.Rows)
			{
				t = new Transaction();
				t.Populate(row, false);
				Add(t);
			}
		}

		//populates a row with data from a db record
        public void Populate(DataRow drow)
        {
            Transaction t = new Transaction();
            t.Populate(drow, true);
            Add(t);
        }

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement el = document.CreateElement("Rows");
			el.SetAttribute("Name", "TransactionsData");
			//Loop through the contents of the collection
			foreach (Transaction t in this)
			{
				//Get the transaction to add itself
				el.AppendChild(t.ToXml(document));
			}
			return el;
		}

		public void Add(Transaction transaction)
		{
			List.Add(transaction);
		}

		public void Remove(Transaction transaction)
		{
			List.Remove(transaction);
		}

		public CollectionBase GetList()
		{
			return List as CollectionBase;
		}

		//indicates if the transactions object contains a certain batch id
        public bool ContainsBatchId(int batchId)
        {
            // A linear scan that stops at the first transaction with that BatchId. An empty
            // collection gives false.
            foreach (Transaction t in this)
            {
                if (t.BatchId == batchId)
                    return true;
            }
            return false;
        }

        public bool ContainsTransaction(int transactionId)
        {
            // Compares against PayerTransactionId, so the id passed in must be a payer transaction
            // id.
            foreach (Transaction t in this)
            {
                if (t.PayerTransactionId == transactionId)
                    return true;
            }
            return false;
        }

		public int IndexOf(object obj)
		{
			return List.IndexOf(obj);
		}

        #region Indexer

        public Transaction this[int index]
        {
            get { return List[index] as Transaction; }
            set { List[index] = value; }
        }

        #endregion

        #region "Generate xml for save / saveas"

        /// <summary>
        /// Serializes the whole collection with XmlSerializer into a UTF-16 memory stream. It then
        /// reads the bytes back, decodes them and loads the text into a new XmlDocument.
        /// </summary>
        public System.Xml.XmlDocument ObjectToXml() 
        { 
            MemoryStream stream = null; 
            TextWriter writer = null;
            XmlDocument document = new XmlDocument();
            string xml = "";
            try {
                stream = new MemoryStream(); 
                writer = new StreamWriter(stream, System.Text.Encoding.Unicode); 

                Type t = this.GetType();
                XmlSerializer x = new XmlSerializer(t);
                x.Serialize(writer, this);
                
                Int32 length;
                length = (Int32)stream.Length;
                byte[] b = new byte[length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(b, 0, length);

                // StreamWriter writes the Unicode byte-order mark first, so the decoded text
                // begins with that mark and the XML declaration. Everything up to and including
                // the first ?> is cut before LoadXml.
                xml = System.Text.Encoding.Unicode.GetString(b);
                // If "?>" is missing, IndexOf returns -1 and Substring throws; the exception is
                // passed on to the caller.
                Int32 index = xml.Substring(0, xml.IndexOf("?>")).Length;
                // index is simply the position of ?>, so removing index + 2 characters also drops
                // those two characters.
                xml = xml.Remove(0, index + 2);
                document.LoadXml(xml);
                return document; 
            } 
            catch { 
                throw; 
            } 
            finally { 
                // The stream and writer are closed in finally on both success and failure. The
                // returned document holds its own parsed content by then.
                if (stream != null) 
                    stream.Close(); 
                if (writer != null) 
                    writer.Close(); 
            } 
        } 

        /// <summary>
        /// Wraps each transaction's transfer form in a Transactions element. That element is
        /// stamped with the schema version, today's short date in the current culture and the
        /// current user's short name. It is then appended as the document root, which fails if the
        /// document already has one.
        /// </summary>
        public XmlDocument ToXml(XmlDocument document, bool forTransfer)
        {
            XmlElement el = document.CreateElement("Transactions");
            el.SetAttribute("schemaversion", "1.0");
            el.SetAttribute("creationdate", System.DateTime.Today.ToShortDateString());
            el.SetAttribute("user", Cache.CurrentUser.ShortName);

            foreach (Transaction t in this)
            {
                el.AppendChild(t.ToXml(document, true));
            }

            document.AppendChild(el);

            return document;
        }
        #endregion
        
        #endregion
    }
}
