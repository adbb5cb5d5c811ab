using System;
using System.Collections;
using System.IO;

using SYMETRO.Entities;
using SYMETRO.Utilities;

namespace SYMETRO.Processes
{
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// A static class that contains methods used to manipulate attachments to Sevices and Contacts.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.DirectoryOnly)]
    sealed public class DocumentManagement : ProcessBase
    {
        private static DocumentServers documentServers = new DocumentServers();
        private static string offlineDB_DocPath = "";

        /// <summary>
        /// The static constructor fills DocManagementCache before any member of this class is used,
        /// so the watched, viewed and offline lists are ready before the first upload or launch.
        /// </summary>
        static DocumentManagement()
        {
            DocManagementCache.Populate();
        }

       

        #region Public Methods

        /// <summary>
        /// Reads the whole encrypted file into memory and passes it to the server under its local
        /// path. Opening it with FileMode.Open throws if the file is not there, so callers must
        /// make sure it exists first.
        /// </summary>
        public static bool UploadExistingEncryptedDocument(Document doc)
        {
            bool retVal = true;
            byte[] file = null;
            
            string filename = doc.EncryptedFileName;
            using (FileStream streamMsg = new FileStream(filename, FileMode.Open))
            {
                file = new byte[streamMsg.Length];
                // One Read call is expected to fill the buffer. The return value is not checked,
                // so a short read would upload zero bytes at the end.
                streamMsg.Read(file, 0, file.Length);
            }

            retVal = documentServers.UploadEncrypted(filename, file);
           
            return retVal;
        }

        /// <summary>
        /// Takes a document entity containing a reference to the local file path and uploads that file to the document server. 
        /// If the upload is successful it will update the entity with the locations on the server and the user that uploaded it.
        /// 
        /// If this file is no longer required can optionally delete it.
        /// </summary>
        /// <param name="d">The document entity to upload.</param>
        /// <param name="deleteLocalFile">True if to delete the local copy of the file, false otherwise.</param>
        /// <returns>True if the upload is successful, fals otherwise.</returns>
        public static bool UploadDocument(Document d, bool deleteLocalFile)
        {
            bool retVal = false;
            string filepath = d.LocalFilename;

            if (filepath.Length > 0 && File.Exists(filepath))
            {
                string storedFilename = d.AttachmentName;
                // A document that already has a server name overwrites that stored file. Otherwise
                // the server picks a new name, which comes back through storedFilename.
                if (d.AttachmentName.Length > 0)
                {
                    retVal = documentServers.UploadFileExplicit(filepath, d.AttachmentName);
                }
                else
                {
                    retVal = documentServers.UploadFile(filepath, out storedFilename);
                }

                if (retVal == true)
                {
                    d.LastModificationDate = System.DateTime.Now;
                    d.LastModifiedByID = Cache.CurrentUser.UserID;
                    // storedFilename starts as the current AttachmentName, so on the explicit path
                    // this assignment writes back the same value.
                    d.AttachmentName = storedFilename;

                    if (d.LocalFilename.Length > 0)
                    {
                        if (deleteLocalFile)
                        {
                            FileAttributes att;
                            // Only files inside the per-user My SYMETRO Documents folder are deleted.
                            // A file the user attached from somewhere else is left on disk, but
                            // its path is still cleared below.
                            if (Path.GetDirectoryName(d.LocalFilename) == MySYMETRODocumentsFolder)
                            {
                                // remove read only
                                att = File.GetAttributes(d.LocalFilename);
                                // File.Delete fails on a read-only file, so the flag is cleared
                                // first. Read-only is set on copies that were opened for viewing.
                                if ((att & FileAttributes.ReadOnly) != 0)
                                    File.SetAttributes(d.LocalFilename, att & ~FileAttributes.ReadOnly);

                                try
                                {
                                    File.Delete(d.LocalFilename);
                                }
                                catch (System.IO.IOException)
                                {
                                    MessageBox.Show(
                                        string.Format(
                                            "Cannot upload the file \"{0}\" as it is being used by another process.",
                                            d.AttachmentName),
                                        "Cannot upload the file",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Stop);

                                    // Returns false even though the server upload has already
                                    // succeeded and the entity has been updated. The local path
                                    // and the watched entry are kept in this case.
                                    return false;
                                }
                            }

                            // clear the local path
                            d.LocalFilename = "";

                            // remove the document from the watched documents collection
                            Document doc = SYMETRO.Entities.DocManagementCache.WatchedDocuments.ByAttachmentName(d.AttachmentName);
                            if (doc != null)
                            {
                                SYMETRO.Entities.DocManagementCache.WatchedDocuments.Remove(doc);
                                SavePendingDocuments();
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        public static string OfflineDB_DocPath
        {
            get
            {
                return offlineDB_DocPath;
            }
            set
            {
                offlineDB_DocPath = value;
            }
        }

        /// <summary>
        /// Deletes the document attachment from the document server if one exists.
        /// </summary>
        /// <param name="d">The document with the reference to the document server locations.</param>
        /// <returns>True if the attachment was deleted or there was none, false otherwise.</returns>
        public static bool DeleteDocument(Document d)
        {
            bool retVal = true;
            if (d.AttachmentName.Length > 0)
            {
                string attachmentName = d.AttachmentName;
                retVal = documentServers.Delete(attachmentName);
                if (retVal == true)
                {
                    d.LocalFilename = "";
                }
            }

            return retVal;
        }

        /// <summary>
        /// Takes a documents collection containing references to the local file paths and uploads those files to the document server. 
        /// If the upload is successful it will update the entity with the locations on the server and the user that uploaded it.
        /// </summary>
        /// <param name="docs">The documents to upload.</param>
        /// <returns>True if the upload is successful, fals otherwise.</returns>
        static public bool UploadDocuments(Documents docs)
        {
            bool success = true;
            // While offline, each document is encrypted beside the database instead of being
            // uploaded. This path always reports success.
            if (Cache.CurrentDatabase.IsOffline)
            {
                UpdateEntitiesDocuments_CacheCurrentDatabaseIsOffline(docs);
                
                // No server to upload to while offline.
                // The new document file will be uploaded when the database is next open in full mode for this user.
                return success;
            }
            if (docs != null)
            {
                foreach (Document d in docs)
                {
                    bool docSuccess = true;
                    switch (d.State)
                    {
                        case DocumentState.Deleted:
                            Document doc = SYMETRO.Entities.DocManagementCache.WatchedDocuments.ByAttachmentName(d.AttachmentName);
                            if (doc != null)
                            {
                                SYMETRO.Entities.DocManagementCache.WatchedDocuments.Remove(doc);
                                SavePendingDocuments();
                                // File.Delete does not throw when the file is missing, so the loop
                                // ends once the file is gone. If the file stays locked, Delete
                                // throws instead of looping.
                                while (File.Exists(doc.LocalFilename))
                                {
                                    File.Delete(doc.LocalFilename);
                                }
                            }
                            // A document with no positive ID has never been saved, so there is
                            // nothing on the server to delete.
                            if (d.ID > 0)
                            {
                                docSuccess = DeleteDocument(d);
                            }
                            break;
                        case DocumentState.New:
                            // The local copy is kept when the document itself is offline and
                            // deleted otherwise. Both branches upload.
                            if (d.LocalFilename.Length > 0 && d.IsOffline())
                            {
                                docSuccess = UploadDocument(d, false);
                            }
                            else if (d.LocalFilename.Length > 0)
                            {
                                docSuccess = UploadDocument(d, true);
                            }
                            break;
                        case DocumentState.Updated:
                            // Offline documents that were edited are not uploaded here. Their
                            // changes go through the encrypted offline path instead.
                            if (!d.IsOffline() && d.LocalFilename.Length > 0)
                            {
                                docSuccess = UploadDocument(d, true);
                            }
                            break;
                        default:
                            break;
                    }

                    // All documents are processed even after a failure, and any single failure
                    // makes the overall result false.
                    success = success && docSuccess;
                }
            }

            return success;
        }

        /// <summary>
        /// Downloads a copy of the file from the document server and launches it from a temporary directory.
        /// </summary>
        /// <param name="document">The document with a reference to the locations on the document server.</param>
        /// <param name="readOnly">True if to launch the file as read only, false if the user can edit the attachment.</param>
        /// <returns>True if the file was successfully launched, false otherwise.</returns>
        static public bool LaunchAttachment(Document document, bool readOnly)
        {
            bool result = false;
            string sFilePath = "";

            // first check to see if we have a local file, is so launch that.

            if (document.LocalFilename.Length > 0)
                sFilePath = Path.Combine(MySYMETRODocumentsFolder, document.LocalFilename);
            else if (document.AttachmentName.Length > 0)
            {
                string filename = Path.GetFileName(document.AttachmentName);

                // otherwise download the file to a temp location
                if (filename.Length > 0)
                {
                    try
                    {
                        // GetTempFileName returns an empty string when all 9999 candidate names
                        // are taken. Combining with an empty string gives the folder itself, and
                        // the download then fails.
                        string tempPath = Path.Combine(MySYMETRODocumentsFolder, GetTempFileName(document,readOnly));

                        if (documentServers.DownloadFile(document.AttachmentName, tempPath))
                        {
                            sFilePath = tempPath;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch(IOException)
                    {
                        MessageBox.Show(
                            string.Format("Cannot open the file \"{0}\" as it is being used by another process.",
                                          filename),
                            "Cannot open the file",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Stop);

                        return false;
                    }
                }
            }

            // if we have a path then launch it.
            if (sFilePath.Length > 0)
            {
                // LocalFilename is assigned more than once in this method, so the document keeps
                // the path even if Process.Start throws.
                document.LocalFilename = sFilePath;

                try
                {
                    FileInfo fi = new FileInfo(sFilePath);

                    if (readOnly)
                    {
                        fi.Attributes |= FileAttributes.ReadOnly;

                        // Add document to ViewedDocuments to watch for changes to user profile (checkForSettingChanges)
                        Document userSetting = SYMETRO.Entities.DocManagementCache.ViewedDocuments.ByAttachmentName(document.AttachmentName);
                        // A viewed entry with the same attachment name is replaced, so each
                        // attachment appears only once in ViewedDocuments.
                        if (userSetting != null) SYMETRO.Entities.DocManagementCache.ViewedDocuments.Remove(userSetting);
                        SYMETRO.Entities.DocManagementCache.ViewedDocuments.Add(document);
                    }
                    else
                    {
                        // Watched entries are replaced by ID here, but other code looks them up by
                        // attachment name. New documents may share the same ID.
                        Document watchDoc = SYMETRO.Entities.DocManagementCache.WatchedDocuments.ById(document.ID);
                        if (watchDoc != null) SYMETRO.Entities.DocManagementCache.WatchedDocuments.Remove(watchDoc);
                        SYMETRO.Entities.DocManagementCache.WatchedDocuments.Add(document);
                        // New is kept so that the later save uploads the document as new
                        // rather than as an edit.
                        if (document.State != DocumentState.New) document.State = DocumentState.Updated;
                        fi.Attributes &= ~FileAttributes.ReadOnly;
                        document.LocalFilename = sFilePath;
                        // The watched list is written to disk before launching, so the edited copy
                        // can be found again after a restart.
                        SavePendingDocuments();
                    }
                    document.LocalFilename = sFilePath;
                    System.Diagnostics.Process.Start(sFilePath);

                    result = true;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    result = false;
                }
                catch (System.ObjectDisposedException)
                {
                    result = false;
                }

            }

            return result;
        }

        /// <summary>
        /// Downloads an copy of the file from the document server and saves it to the specified location.
        /// </summary>
        /// <param name="document">The document containing a reference to the document server locations.</param>
        /// <param name="path">The file path to save the locally file to.</param>
        /// <param name="readOnly">True if to make the file read only, false if the user can edit the attachment.</param>
        /// <returns>True if the file was successfully saved, false otherwise.</returns>
        static public bool DownloadAttachment(Document document, String path, bool readOnly)
        {
            return DownloadAttachment(document, path, readOnly, false);
        }

        public static bool UpdateEncryptedAttachment(Document document, string encryptedFileName)
        {
            // Encrypt is given the target file name along with the source file. When Encrypt
            // returns null, no encrypted copy is written and the existing one is kept. The plain
            // local copy is then deleted, and the method always returns true.
            byte[] encrypted = documentServers.Encrypt(document.LocalFilename, encryptedFileName);
            if (encrypted != null)
            {
                using (FileStream streamEncryptedFile = new FileStream(encryptedFileName, FileMode.Create))
                {
                    streamEncryptedFile.Write(encrypted, 0, encrypted.Length);
                    streamEncryptedFile.Close();
                }
            }
            File.Delete(document.LocalFilename);
            document.LocalFilename = "";
            return true;
        }
        
        private static string createUnencryptedFile(Document document, string encryptedFileName, bool readOnly)
        {
            // The decrypted copy goes into the per-user documents folder under a temp-style name.
            // An empty name means Decrypt failed and no file was written.
            string localFileName = GetTempFileName(document, readOnly);
            byte[] decryptedArray = documentServers.Decrypt(encryptedFileName);
            if (decryptedArray == null)
            {
                Cache.StatusMessage("Unable to access file.", UserMessageEventEnum.Critical);

                return "";
            }

            using (FileStream streamMsg = new FileStream(localFileName, FileMode.Create))
            {
                streamMsg.Write(decryptedArray, 0, decryptedArray.Length);
            }

            return localFileName;
        }

        public static bool OpenEncryptedAttachment(Document document, string encryptedFileName, bool readOnly)
        {
            bool result = true;

            // first make a local copy of the file
            if (document.LocalFilename == "")
            {
                // If decryption fails, LocalFilename becomes an empty string, and the launch below
                // is skipped.
                document.LocalFilename = createUnencryptedFile(document, encryptedFileName, readOnly);
                // add unencrypted localfile location to encrypted version in local documents list
                SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments.ByAttachmentName(document.AttachmentName).LocalFilename = document.LocalFilename;
            }

            string localFileName = document.LocalFilename;

            // if we have a path then launch it.
            if (localFileName != "")
            {
                try
                {
                    FileInfo fi = new FileInfo(localFileName);

                    if (readOnly)
                    {
                        fi.Attributes |= FileAttributes.ReadOnly;
                    }
                    else
                    {
                        document.LastModifiedByID = Cache.CurrentUser.UserID;
                        fi.Attributes &= ~FileAttributes.ReadOnly;
                        // The offline list is saved so that the now-editable plain copy is
                        // recorded against its encrypted file.
                        SaveDocListOfflineDB();
                    }

                    System.Diagnostics.Process.Start(localFileName);

                    result = true;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    result = false;
                }
                catch (System.ObjectDisposedException)
                {
                    result = false;
                }
            }
            else
            {
                // No reference to file data.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds a counter in front of the extension until the name is free. Example: report.doc,
        /// then report_(0).doc, then report_(1).doc. The counter starts at 0, not 1.
        /// </summary>
        public static string GetUniqueFileName(string currentFileName)
        {
            int incr = 0;

            string final = currentFileName;

            while (File.Exists(final))
            {
                string name = Path.GetFileNameWithoutExtension(currentFileName);
                string extension = Path.GetExtension(currentFileName);
                final = Path.Combine(Path.GetDirectoryName(currentFileName), name + "_(" + incr.ToString() + ")" + extension);
                incr++;
            }

            return final;
        }

        /// <summary>
        /// Downloads an copy of the file from the document server and saves it to the specified location.
        /// </summary>
        /// <param name="document">The document containing a reference to the document server locations.</param>
        /// <param name="path">The file path to save the locally file to.</param>
        /// <param name="readOnly">True if to make the file read only, false if the user can edit the attachment.</param>
        /// <returns>True if the file was successfully saved, false otherwise.</returns>
        static public bool DownloadAttachment(Document document, String path, bool readOnly, bool keepEncrypted)
        {
            bool result = false;
            if (document.AttachmentName.Length > 0)
            {
                // keepEncrypted is passed to the server download. Editable copies kept encrypted
                // are then recorded in the offline database list rather than the pending list.
                result = documentServers.DownloadFile(document.AttachmentName, path, keepEncrypted);
            }

            if (result)
            {
                // if desired make saved file read only
                if (readOnly)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);

                        // Attributes are set only after a successful download. An invalid path is
                        // ignored and the method still returns true.
                        fi.Attributes |= FileAttributes.ReadOnly;
                    }
                    catch (System.ArgumentException)
                    {
                        // let's catch the error. 
                    }
                }
                else
                {
                    // otherwise add the file to the collection of watched documents.
                    document.LocalFilename = path;
                    // The document is added without checking for an existing entry, so repeated
                    // downloads can leave duplicates in WatchedDocuments.
                    SYMETRO.Entities.DocManagementCache.WatchedDocuments.Add(document);
                    if(keepEncrypted)
                    {
                        SaveDocListOfflineDB();
                    }
                    else
                    {
                        SavePendingDocuments();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Downloads a copy of the file from the document server.
        /// </summary>
        /// <param name="document">The document containing a reference to the document server locations.</param>
        /// <returns>The file data, or null if the document has no attachment.</returns>
        static public byte[] Attachment(Document document)
        {
            byte[] data = null;

            if (document.AttachmentName.Length > 0)
                data = documentServers.Download(document.AttachmentName);

            return data;
        }

        /// <summary>
        /// Gets a tempoary file name for the given document in the current directory.
        /// </summary>
        /// <param name="document">Document to go the name for</param>
        /// <returns>a path to use for the document</returns>
        static public string GetTempFileName(Document document, bool readOnly)
        {
            // Get a unique file name for this document
            for (int ix = 0; ix < 9999; ix++)
            {
                // Drops everything up to the first underscore, which is the unique prefix the
                // server adds when it stores a file. Example: "1a2b3c4d_plan.doc" gives
                // "plan.doc". A name with no underscore is used whole, because IndexOf returns -1
                // and -1 + 1 is 0.
                string localOutputFilename = document.AttachmentName.Substring(document.AttachmentName.IndexOf("_") + 1);

                if (ix > 0)
                {
                    string ext = Path.GetExtension(localOutputFilename);
                    // Candidates after the first get an index before the extension, such as
                    // plan(1).doc, plan(2).doc and so on, up to 9998.
                    localOutputFilename = Path.GetFileNameWithoutExtension(localOutputFilename) + "(" + ix + ")" + ext;
                }

                localOutputFilename = Path.Combine(MySYMETRODocumentsFolder, localOutputFilename);

                // An existing file that no watched document uses is treated as a leftover and is
                // deleted so its name can be reused. A file that belongs to a watched document is
                // never overwritten.
                if (File.Exists(localOutputFilename) && DocumentNameUsedByWatchedDocuments(localOutputFilename)==false)
                {
                    // if it does check it is not readonly, and try to delete it.
                    try
                    {
                        // The file is read-only when removing the ReadOnly bit changes its
                        // attributes.
                        if ((File.GetAttributes(localOutputFilename) & ~FileAttributes.ReadOnly) !=
                            File.GetAttributes(localOutputFilename))
                        {
                            // readonly, clear 
                            try
                            {
                                File.SetAttributes(localOutputFilename,
                                                   File.GetAttributes(localOutputFilename) & ~FileAttributes.ReadOnly);

                                while (File.Exists(localOutputFilename))
                                {
                                    File.Delete(localOutputFilename);
                                }

                                // if delete successful we use it!
                                return localOutputFilename;
                            }
                            catch (IOException)
                            {
                                // cannot remove readonly, try next
                                File.SetAttributes(localOutputFilename,
                                                   File.GetAttributes(localOutputFilename) | FileAttributes.ReadOnly);
                            }
                        }
                        else
                        {
                            // not readonly, try and delete
                            while (File.Exists(localOutputFilename))
                            {
                                File.Delete(localOutputFilename);
                            }

                            // if delete successful we use it!
                            return localOutputFilename;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Access being denied skips this name and the loop moves on to the next
                        // index.
                        Cache.StatusMessage(localOutputFilename + " is being used by another process.", UserMessageEventEnum.Critical);
                    }
                }
                else
                {
                    // if it doesn't exist we can use it
                    if (DocumentNameUsedByWatchedDocuments(localOutputFilename) == false)
                    return localOutputFilename;
                }

            }

            // An empty result means no usable name was found in 9999 tries.
            return "";
        }

        /// <summary>
        /// Copies the passed file to the My SYMETRO Documents folder using the temp file naming convention.
        /// </summary>
        /// <param name="originalDocument">The document whose local file is copied.</param>
        /// <returns>The path to the file copied to the My SYMETRO Documents folder, with temp file naming.</returns>
        static public string CopyToMySYMETRODocuments(Document originalDocument)
        {
            string localTempFileName = GetTempFileName(originalDocument, false);

            // GetTempFileName deletes the file it picks, so the copy is made when a name was found
            // and the original's local file exists.
            if (localTempFileName.Length > 0 && File.Exists(originalDocument.LocalFilename))
            {
                using (FileStream streamLocalTemp = File.Open(localTempFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (FileStream originalFile = File.Open(originalDocument.LocalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] bytes = new byte[originalFile.Length];

                        originalFile.Read(bytes, 0, bytes.Length);

                        if (bytes != null)
                        {
                            streamLocalTemp.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                return localTempFileName;
            }
            else
            {
                return string.Empty;
            }
        }

        public static void SaveDocListOfflineDB()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement elDoc = xmlDocument.CreateElement("Documents");
            xmlDocument.AppendChild(elDoc);
            XmlNode version = xmlDocument.CreateElement("Version");
            version.InnerXml = "7.10";
            elDoc.AppendChild(version);

            foreach (Document doc in SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments)
            {
                XmlElement emNode = doc.ToXml(xmlDocument);
                elDoc.AppendChild(emNode);
            }

            // The list file is kept hidden and read-only between saves. The flags are cleared so
            // Save can overwrite it, then set again afterwards.
            File.SetAttributes(MyOfflineDBDocs, FileAttributes.Normal);

            xmlDocument.Save(MyOfflineDBDocs);

            File.SetAttributes(MyOfflineDBDocs, FileAttributes.ReadOnly | FileAttributes.Hidden);
        }

        public static void SavePendingDocuments()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement elDoc = xmlDocument.CreateElement("Documents");
            xmlDocument.AppendChild(elDoc);
            XmlNode version = xmlDocument.CreateElement("Version");
            // The version string is written into every list file. The load methods here only read
            // Document elements.
            version.InnerXml = "7.10";
            elDoc.AppendChild(version);

            foreach (Document doc in SYMETRO.Entities.DocManagementCache.WatchedDocuments)
            {
                XmlElement emNode = doc.ToXml(xmlDocument);
                elDoc.AppendChild(emNode);
            }

            File.SetAttributes(MyOfflineDocs, FileAttributes.Normal);

            xmlDocument.Save(MyOfflineDocs);

            File.SetAttributes(MyOfflineDocs, FileAttributes.ReadOnly | FileAttributes.Hidden);
        }

        public static void LoadPendingDocuments()
        {
            string docs = "";
            using (StreamReader sr = File.OpenText(MyOfflineDocs))
            {
                docs = sr.ReadToEnd();
            }

            // An empty file, which is how MyOfflineDocs creates it, leaves the in-memory list
            // unchanged instead of clearing it.
            if (docs.Length > 0)
            {
                SYMETRO.Entities.DocManagementCache.WatchedDocuments.Clear();

                // read all the docs from the backup file
                XmlDocument xmlDocument = new XmlDocument();
                // Setting XmlResolver to null stops the parser from fetching external entities or
                // DTDs named in the file.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(docs);

                // Only Document children are loaded. The Version element and any other nodes are
                // skipped.
                foreach (XmlElement xmlDoc in xmlDocument.GetElementsByTagName("Documents").Item(0).ChildNodes)
                {
                    if (xmlDoc.Name == "Document")
                        SYMETRO.Entities.DocManagementCache.WatchedDocuments.Add(new Document(xmlDoc));
                }
            }
        }

        public static void LoadDocumentsOfflineDB()
        {
            string docs = "";
            using (StreamReader sr = File.OpenText(MyOfflineDBDocs))
            {
                docs = sr.ReadToEnd();
            }

            if (docs.Length > 0)
            {
                SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments.Clear();

                // read all the docs from the backup file
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(docs);

                foreach (XmlElement xmlDoc in xmlDocument.GetElementsByTagName("Documents").Item(0).ChildNodes)
                {
                    if (xmlDoc.Name == "Document")
                        SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments.Add(new Document(xmlDoc));
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the path of the My SYMETRO Documents folder, ensuring the folder exists.
        /// </summary>
        public static string MySYMETRODocumentsFolder
        {
            get
            {
                // This throws outside Standalone mode. Every path property and most methods here
                // go through this property.
                if (Cache.CurrentEnvironmentMode != Cache.EnvironmentMode.Standalone)
                    throw new Exception(Cache.UnrecognisedModeExceptionMessage);

                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My SYMETRO Documents");
                
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // The folder is per user: Documents\My SYMETRO Documents\<ShortName>. Both levels are
                // created when missing.
                dir = Path.Combine(dir, Cache.CurrentUser.ShortName);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir;
            }
        }

        public static string MyOfflineDocs
        {
            get
            {
                string MyDocumentsPathName = Path.Combine(MySYMETRODocumentsFolder, StringUtils.Replace(Cache.CurrentUser.Login, "\\", "_"));
                MyDocumentsPathName += ".xml";

                if (!File.Exists(MyDocumentsPathName))
                {
                    // The file is created empty when missing, which is why the load methods must
                    // treat an empty file as "no data".
                    File.Create(MyDocumentsPathName).Close();
                }

                return MyDocumentsPathName;
            }
        }

        public static string MyOfflineDBDocs
        {
            get
            {
                string MyDocumentsPathName = Path.Combine(MySYMETRODocumentsFolder, StringUtils.Replace(Cache.CurrentUser.Login, "\\", "_"));
                MyDocumentsPathName += "_Offline.xml";

                if (!File.Exists(MyDocumentsPathName))
                {
                    File.Create(MyDocumentsPathName).Close();
                }

                return MyDocumentsPathName;
            }
        }

        #endregion

        #region Extra Methods

        public static bool DocumentNameUsedByWatchedDocuments(string localfilename)
        {
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.WatchedDocuments)
            {
                if (doc.LocalFilename == localfilename)
                    return true;
            }
            // Also check pending documents file:
            if(MyOfflineDocs == localfilename)
                    return true;

            return false;
        }

        public static bool LaunchWatchedAttachment(Document watchedDocument, bool readOnly)
        {
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.WatchedDocuments)
            {
                if (doc.AttachmentName == watchedDocument.AttachmentName)
                {
                    if (doc.LocalFilename == "")
                    {
                        // what to do if we are trying to launch an offline document that has no local FILE reference!
                        if (watchedDocument.LocalFilename != "")
                        {
                            doc.LocalFilename = watchedDocument.LocalFilename;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (readOnly)
                    {
                        // SetAttributes with a single value replaces all other attributes, such as
                        // Hidden or Archive, rather than adding to them.
                        System.IO.File.SetAttributes(doc.LocalFilename, FileAttributes.ReadOnly);
                    }
                    else
                    {
                        System.IO.File.SetAttributes(doc.LocalFilename, FileAttributes.Normal);
                    }
                    System.Diagnostics.Process.Start(doc.LocalFilename);
                    watchedDocument.LocalFilename = doc.LocalFilename;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a matching document from the watched documents collection for the given attachment name
        /// </summary>
        /// <param name="watchedDocumentAttachment">the name of the attachment to retrieve</param>
        /// <returns>The matched document, or an empty document if one cannot be found.</returns>
        public static Document GetWatchedDocument(string watchedDocumentAttachment)
        {
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.WatchedDocuments)
            {
                if (doc.AttachmentName == watchedDocumentAttachment)
                {
                    return doc;
                }
            }
            // Returns a new empty Document rather than null, so callers cannot tell "not found" by
            // a null check.
            return new Document();
        }

        public static bool HasSYMETROLocation(Document CurrentDocument)
        {
            if (CurrentDocument.LocalFilename.Length > 0)
            {
                // Compares only the directory part, so this is true only for files directly inside
                // the per-user documents folder.
                if (Path.GetDirectoryName(CurrentDocument.LocalFilename) != Path.GetDirectoryName(MyOfflineDocs))
                    return false;
                else
                    return true;
            }
            else
                return false;
        }

        public static void ClearMYSIMSDocuments()
        {
            ArrayList toremove = new ArrayList();
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.WatchedDocuments)
            {
                if (doc.LocalFilename.Length > 0)
                {
                    if (File.Exists(doc.LocalFilename))
                    {
                        try
                        {
                            File.Delete(doc.LocalFilename);
                            toremove.Add(doc);
                        }
                        catch (SystemException)
                        {
                            // if we cannot remove the file we cannot remove it!
                        }
                    }
                    else
                    {
                        // remove it from docs since it doesnt exist anyway
                        toremove.Add(doc);
                    }
                }
                else
                {
                    toremove.Add(doc);
                }
            }
            // Documents are removed in a second pass because the collection cannot be changed
            // while foreach is enumerating it. A file that could not be deleted stays watched.
            foreach (Document doc in toremove)
            {
                SYMETRO.Entities.DocManagementCache.WatchedDocuments.Remove(doc);
            }

            SavePendingDocuments();
        }

        public static void RemoveViewedFiles()
        {
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.ViewedDocuments)
            {
                // The non-short-circuit & means every test runs, so HasSYMETROLocation is evaluated
                // even when the file does not exist. Only viewed copies in the per-user folder
                // that are not also being edited are deleted.
                if (File.Exists(doc.LocalFilename) & (SYMETRO.Entities.DocManagementCache.WatchedDocuments.ByFileName(doc.LocalFilename) == null) & HasSYMETROLocation(doc))
                {
                    try
                    {
                        File.SetAttributes(doc.LocalFilename, File.GetAttributes(doc.LocalFilename) & ~FileAttributes.ReadOnly);

                        while (File.Exists(doc.LocalFilename))
                        {
                            File.Delete(doc.LocalFilename);
                        }
                    }
                    catch (IOException)
                    {
                        // Can't clear this file because it is open.
                        // Ignore error.
                    }
                }
            }
        }

        public static void UploadAll_CacheCurrentDatabaseIsOffline()
        {
            string FilePath;
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments)
            {
                FilePath = doc.LocalFilename;
                if (File.Exists(FilePath))
                {
                    // The read-only flag is cleared first, because UpdateEncryptedAttachment
                    // deletes the plain file and clears LocalFilename. The loop then works on the
                    // saved FilePath and ends once Exists returns false.
                    System.IO.File.SetAttributes(FilePath, File.GetAttributes(FilePath) & ~FileAttributes.ReadOnly);
                    UpdateEncryptedAttachment(doc, doc.EncryptedFileName);
                    while (System.IO.File.Exists(FilePath))
                    {
                        System.IO.File.Delete(FilePath);
                    }
                }
            }
        }

        public static void DeleteEncryptedFile(Document document)
        {
            string encFileName = document.EncryptedFileName;

            if (File.Exists(encFileName))
            {
                try
                {
                    while (System.IO.File.Exists(encFileName))
                    {
                        System.IO.File.Delete(encFileName);
                    }
                }
                catch (IOException)
                {
                    // Can't delete this file because it is open.
                    // Ignore error.
                }
            }
            // The name is cleared even when the file was locked and could not be deleted.
            document.EncryptedFileName = "";
        }

        public static void DeleteEncryptedFiles()
        {
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments)
            {
                DeleteEncryptedFile(doc);
            }
            SaveDocListOfflineDB();
        }
        
        public static void RemoveFiles_CacheCurrentDatabaseIsOffline()
        {
            // The list is saved before and after the loop, so the on-disk list reflects both the
            // loaded state and the cleared local paths.
            SaveDocListOfflineDB();
            string FilePath;
            byte[] encrypted;
            FileStream streamEncryptedFile;
            foreach (Document doc in SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments)
            {
                FilePath = doc.LocalFilename;
                if (File.Exists(FilePath))
                {
                    encrypted = documentServers.Encrypt(FilePath, doc.EncryptedFileName);
                    // When Encrypt returns null, the plain file is still deleted below, and no
                    // encrypted copy is written.
                    if (encrypted != null)
                    {
                        using (streamEncryptedFile = new FileStream(doc.EncryptedFileName, FileMode.Create))
                        {
                            streamEncryptedFile.Write(encrypted, 0, encrypted.Length);
                        }
                    }
                    try
                    {
                        File.SetAttributes(FilePath, File.GetAttributes(FilePath) & ~FileAttributes.ReadOnly);
                        while (File.Exists(FilePath))
                        {
                            File.Delete(FilePath);
                        }
                    }
                    catch (IOException)
                    {
                        // Can't delete this file because it is open.
                        // Ignore error and let user attempt to keep file,
                        // or attempt to detele after closing all files.
                    }
                    // Save: file was successfully removed or did not exist
                    // Don't save: File is still open
                    if (!File.Exists(FilePath))
                    {
                        doc.LocalFilename = "";
                    }
                }
                else
                {
                    doc.LocalFilename = "";
                }
            }
            SaveDocListOfflineDB();
        }

        public static void UpdateEntitiesDocuments_CacheCurrentDatabaseIsOffline(Documents docs)
        {
            string FilePath;
            string NewEncryptedFileName;
            byte[] encrypted;
            FileStream streamEncryptedFile;

            foreach (Document doc in docs)
            {
                if (doc.State == DocumentState.Deleted)
                {
                    // Set document State.Deleted in Offline DB Cache documents list
                    SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments.ByAttachmentName(doc.AttachmentName).State = DocumentState.Deleted;

                    // Remove both unencrypted and encrypted files.
                    if (doc.LocalFilename != "")
                    {
                        try
                        {
                            if (File.Exists(doc.LocalFilename)) File.Delete(doc.LocalFilename);
                        }
                        catch (IOException)
                        {
                            // Can't clear this file because it is open.
                            // Ignore error.
                        }
                    }
                    if (doc.EncryptedFileName != "")
                    {
                        try
                        {
                            if (File.Exists(doc.EncryptedFileName)) File.Delete(doc.EncryptedFileName);
                        }
                        catch (IOException)
                        {
                            // Can't clear this file because it was open.
                            // Ignore error.
                        }
                    }
                    doc.LocalFilename = "";
                }
                else
                {
                    FilePath = doc.LocalFilename;
                    if (File.Exists(FilePath))
                    {

                        // If document does not exist, add to Offline DB Cache documents to get REF name of .simsenc file.
                        if (doc.EncryptedFileName == "" | !File.Exists(doc.EncryptedFileName))
                        {
                            SYMETRO.Entities.DocManagementCache.OfflineDesktopDocuments.Add(doc);
                            NewEncryptedFileName = System.IO.Path.Combine(OfflineDB_DocPath, doc.AttachmentName);
                            NewEncryptedFileName = DocumentManagement.GetUniqueFileName(NewEncryptedFileName);
                            doc.EncryptedFileName = NewEncryptedFileName;
                        }

                        encrypted = documentServers.Encrypt(FilePath, doc.EncryptedFileName);
                        if (encrypted != null)
                        {
                            using (streamEncryptedFile = new FileStream(doc.EncryptedFileName, FileMode.Create))
                            {
                                streamEncryptedFile.Write(encrypted, 0, encrypted.Length);
                            }
                        }

                        // Only plain copies inside the per-user folder are deleted. User files
                        // attached from other folders stay where they are.
                        if (DocumentManagement.HasSYMETROLocation(doc))
                        {
                            System.IO.File.SetAttributes(FilePath, File.GetAttributes(FilePath) & ~FileAttributes.ReadOnly);
                            try
                            {
                                while (System.IO.File.Exists(FilePath))
                                {
                                    System.IO.File.Delete(FilePath);
                                }
                            }
                            catch (IOException)
                            {
                                // Can't clear this file because it is open.
                                // Ignore error.
                            }
                        }
                    }
                    // The local path is cleared for every document that is not deleted, even one
                    // whose file did not exist.
                    doc.LocalFilename = "";
                }
            }
        }

        public static void InflateOfflineDocsCollection()
        {
            // Loads the list first so that any plain copies left from the last session are
            // encrypted and removed.
            LoadDocumentsOfflineDB();
            RemoveFiles_CacheCurrentDatabaseIsOffline();
        }
        #endregion

    }
}
