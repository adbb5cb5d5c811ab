/*
 * Abstract base for document server proxies. GetServer builds the concrete proxy from a server
 * definition. Ping stores the subclass's doPing result in the Available flag. Upload gives the
 * file a random stored name and then hands it to UploadExplicit. Subclasses supply the storage,
 * encryption, download and delete operations.
 */
using System;
using System.Runtime.Remoting.Messaging;

using SYMETRO.Entities;
using SYMETRO.Utilities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Summary description for DocumentServerProxy.
    /// Does not have implementation as this is created in Adapter structure
    /// For example SYMETRODocumentServerProxy
    /// </summary>
    public abstract class DocumentServerProxy : DatabaseCommandCreator
    {
        protected System.Runtime.Remoting.Messaging.AsyncResult ar;
        protected EncryptionManager encryptor;

        #region Server Info
        protected abstract DocumentServerDefinition Definition
        {
            get;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Starts as true, so a proxy counts as available until Ping's doPing result or the
        /// Available setter replaces the value.
        /// </summary>
        protected bool available = true;

        protected DocumentServerProxy()
        {
            
        }

        public bool Available
        {
            get { return available; }
            set { available = value; }
        }

        public AsyncResult AR
        {
            get { return ar; }
            set { ar = value; }
        }

        public bool InUse
        {
            get
            {
                return Definition.InUse;
            }
        }

        protected EncryptionManager Encryption
        {
            get
            {
                // The EncryptionManager is created on first read and then reused for every later
                // call on this proxy.
                if (encryptor == null)
                    encryptor = new EncryptionManager();

                return encryptor;
            }
        }

        #endregion

        #region Implementation (pass through) functions

         public bool Ping()
        {
            available = doPing();
            return available;
        }
        #endregion

       
        #region Helper methods

        /// <summary>
        /// The first 8 characters of a GUID string are hex digits, so "report.doc" becomes
        /// something like "1a2b3c4d_report.doc". DocumentManagement.GetTempFileName drops
        /// everything up to the first underscore to get the plain name back.
        /// </summary>
        public static string GenerateUniqueFilename(string filename)
        {
            string guid = System.Guid.NewGuid().ToString().Substring(0, 8);
            string storedFilename = string.Format("{0}_{1}", guid, filename);
            return storedFilename;
        }
        #endregion

        #region Server drivers

        public static DocumentServerProxy GetServer(DocumentServerDefinition definition)
        {
            DocumentServerProxy result = null;

            // Only SYMETRODocumentServerDefinition is recognised. Any other definition gives null, so
            // callers must check the result.
            if (definition is SYMETRODocumentServerDefinition)
                result = new SYMETRODocumentServerProxy(definition as SYMETRODocumentServerDefinition);


            return result;
        }

        #endregion

        #region Implementation
        protected abstract bool doPing();
        #endregion

        #region Protocol Methods
        public virtual bool Upload(string fileName, Byte[] data, out string storedFilename)
        {

            // The out value is set before the upload runs, so the caller receives the generated
            // name even when UploadExplicit returns false.
            storedFilename = GenerateUniqueFilename(fileName);
            return UploadExplicit(storedFilename, data);
        }

        public abstract bool FileExists(string storedFilename);

        public abstract bool UploadExplicit(string storedFilename, Byte[] data);

        public abstract bool UploadExplicitEncrypted(string storedFilename, Byte[] data);

        public abstract Byte[] Download(string storedFilename);

        public abstract Byte[] DownloadEncrypted(string storedFilename);

        public abstract Byte[] Decrypt(byte[] data);

        public abstract Byte[] Encrypt(byte[] data);

         public abstract bool Delete(string storedFilename);

         public abstract string[] GetOrphanedDocuments(string[] links, string[] ignoredFiles);

         public abstract string[] GetVersionInformation();

      
#endregion
    }
}
