using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Messaging;
using SYMETRO.Entities;
using SYMETRO.Utilities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Process class to manage a series of Document Managment Servers.
	/// </summary>
	public class DocumentServers
	{

		/// <summary>
		/// A file retrieved via the Doc Mgt server will be returned in a file with this name, having been
		/// unzipped.
		/// </summary>
		private static readonly string ZIPPED_FILE = "file";

		/// <summary>
		/// This single collection is used to hold one instance of each Document Management server and maintain the availability status
		/// of each such machine.
		/// </summary>
		private static ArrayList serverCollection = new ArrayList();

		// object to handle encryption of documents when Doc Mgt is unavailable.
		private EncryptionManager encryptionManager;


		private bool async = true;

		/// <summary>
		/// Whether methods should asynchronously try requests on all DMS
		/// </summary>
		public bool Asynchronous
		{
			get{return async;}
			set{async=value;}
		}


		/// <summary>
		/// Static constructor to discover available Document Management servers.
		/// </summary>
		static DocumentServers()
		{
            // The cache must be populated before RefreshServerList reads its ServerDefinitions, so
            // the order of these two calls matters.
            DocManagementCache.Populate();
            // Runs once per AppDomain; later changes to server definitions are only seen after
            // RefreshServerList is called again.
            RefreshServerList();
		}




		/// <summary>
		/// Initializes a new instance of <see cref="DocumentServers"/> and  sets this instance to request data asynchonously or synchronously from the Document Manager server
		/// </summary>
		/// <param name="asynchronousCalls">Whether this instance is to request data asynchonously or synchronously</param>
		public DocumentServers(bool asynchronousCalls)
		{
			async = asynchronousCalls;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DocumentServers"/> and  sets this instance to request data asynchonously
		/// </summary>
		public DocumentServers()
		{
		}

        /// <summary>
        /// Gets the number of Document Management servers that this service is proxying to.
        /// </summary>
        public int ServerCount
        {
            get{return serverCollection.Count;}
        }

		/// <summary>
		/// Checks whether any one of the list of servers is available
		/// </summary>
		/// <returns>True if at least one server is available</returns>
		public bool Ping()
		{
			bool isAvailable = false;

			// Returns on the first server that answers, so with many servers the cost is one ping
			// when the first is up and one per server when all are down.
			foreach (DocumentServerProxy proxy in serverCollection)
			{
				if( proxy.Ping() ) 
				{
					isAvailable = true;
					break;
				}
			}

            return isAvailable;
		}

		/// <summary>
		/// Resync the server list based on the entities held in the Doc Mgt table
		/// A refresh must be called after any server amendments are made
		/// </summary>
		public static void RefreshServerList()
        {
            DocManagementCache.Refresh();
            // The list is static and shared by every instance, so clearing it here affects any
            // other instance that is iterating it at the same time.
            serverCollection.Clear();
            foreach (DocumentServerDefinition ds in SYMETRO.Entities.DocManagementCache.ServerDefinitions)
            {
                // One proxy per stored definition, in the order the cache returns them; the
                // synchronous search and the uploads try servers in this order.
                serverCollection.Add(DocumentServerProxy.GetServer(ds));
            }

        }

        /// <summary>
        /// Switch point to get one server available to perform a task, find that a files exists on a DMS or to execute encrypting/decrypting on a DMS
        /// </summary>
        /// <param name="filename">The filename used in FileExists call</param>
        /// <returns>A server that is available</returns>
        protected DocumentServerProxy getProxy(string filename)
        {
            DocumentServerProxy serverToReturn = null;

            if (serverCollection.Count > 0)
            {
                // With a single server there is nothing to race, so the synchronous path avoids
                // the delegate overhead.
                if (async == false || serverCollection.Count == 1)
                {
                    serverToReturn = getSyncProxy(filename);
                }
                else
                {
                    serverToReturn = getAsyncProxy(filename);
                }
            }


            // Null when there are no servers, or when no in-use, available server reports the
            // file.
            return serverToReturn;
        }

		/// <summary>
		/// Queries the servers one after another for the file
		/// </summary>
		/// <param name="filename"></param>
		/// <returns>A server available on which the file can be found</returns>
		protected DocumentServerProxy getSyncProxy(string filename)
		{
			DocumentServerProxy serverToReturn = null;

			foreach (DocumentServerProxy proxy in serverCollection)
			{
				// The first matching server in list order wins; servers marked unavailable are
				// skipped and stay skipped until the list is refreshed.
				if( proxy.InUse && proxy.Available && proxy.FileExists(filename) ) 
				{
					serverToReturn = proxy;
					break;
				}
			}

			return serverToReturn;
		}

        /// <summary>
        /// Queries all servers for the file at the same time
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>A server available on which the file can be found</returns>
		protected DocumentServerProxy getAsyncProxy(string fileName)
		{
			DocumentServerProxy serverToReturn = null;
			FileExistsDelegate feDelegate;

			lock (serverCollection)
			{

            // Begin to invoke FileExists on every document server with a delegate (on a new thread)
			foreach (DocumentServerProxy proxy in serverCollection)
			{
				if( proxy.InUse && proxy.Available ) 
				{
					// The delegate is effectively a new channel, so each thread has its own channel of communication with the document server
					// when this is used with a "proper" delegate (one passed around using events rather than one that directly calls the remote method)
					// performance is usually lower as more layers of abstraction need to be messed through than when just direct using the remote method
					feDelegate = new FileExistsDelegate(proxy.FileExists);
					// Every in-use, available server is queried at once; the pending result is
					// kept on the proxy so the polling loop below can find it.
					proxy.AR = (AsyncResult)feDelegate.BeginInvoke(fileName, null, null);					
				}
			}
			
			{// brackets to contain t variable declaration & make vars visible only within the method
				int t=0;
				{
					// poll the delegates to find a successful query
					bool found = false;
					// This is a busy poll with a zero timeout, so it spins a thread until either
					// one server reports the file or every started call has completed.
					while(!found)
					{
						foreach (DocumentServerProxy proxy in serverCollection)
						{
							// WaitOne(0) only tests whether the call has finished; it never
							// blocks.
							if( proxy.InUse && proxy.Available && proxy.AR != null && proxy.AR.AsyncWaitHandle.WaitOne(0, false) ) 
							{
								try
                                {
									// check if the current proxy has returned with a positive result
                                    // if so return the proxy to be used by the calling method
									if( ((FileExistsDelegate)proxy.AR.AsyncDelegate).EndInvoke(proxy.AR) )
									{
										serverToReturn = proxy;
										found = true;
										// Calls still pending on other servers are left running,
										// and their AR stays set on the proxy until a later search
										// overwrites it.
										break;
                                    }
									else 
									{
										// Clearing AR marks this server as answered so it is
										// neither polled again nor counted as outstanding.
										proxy.AR=null;
										t++;
									}
								}
								catch (WebException ex)
                                {
									if(WebExceptionStatus.ConnectFailure == ex.Status)
									{
										// A refused connection takes the server out of the pool
										// for later calls as well, until the list is refreshed.
										proxy.Available = false;
										proxy.AR = null;
									}
									else 
									{
										// Any other web failure aborts the whole search and leaves
										// the remaining calls unobserved.
										throw;
									}
								}
							}
						}

                        // if server to return reference is still not set
                        // start checking to see if all threads have completed and return null from calling method (in doubt)
						if(!found)
						{
							// The loop ends only when no in-use, available proxy still holds a pending result, so
							// null is returned after every server has answered no or failed.
							found=true; // Optimism!!!
							foreach (DocumentServerProxy proxy in serverCollection)
							{
								// if there remains a thread with an allocated async result (not NULL)
                                // set this method to return
                                // null and repeat the checking loop from the beginning.
								if( proxy.InUse && proxy.Available && proxy.AR != null)
								{
									found=false;
									break;
								}
							}
						}//if(!found) - Optimism!!!
					}//while(!found)
        
					return serverToReturn;
				}// bracket end of check loop
			}// bracket end of "t" variable scope block
			}
		}

		/// <summary>
		/// Check existence of a Document on one of the available servers.
		/// </summary>
		/// <param name="storedFilename">Filename with which document is stored (provided by upload method).</param>
		/// <returns>True if document exists on any server.</returns>
		public bool FileExists(string storedFilename)
		{
			// A server is reported only if it is in use, available and answers true, so a file on
			// an unreachable server counts as missing.
			return !(getProxy(storedFilename) == null);
		}

		/// <summary>
		/// Upload a document to server(s).
		/// </summary>
		/// <param name="fileName">Original name of the file to be uploaded (and suffixed with a guid to avoid clashes).</param>
		/// <param name="data">Document in byte form to be uploaded.</param>
		/// <param name="storedFilename">Filename document is stored under.</param>
		/// <returns>True if successful.</returns>
		public bool Upload(string fileName, byte[] data, out string storedFilename)
		{
            // The stored name is generated here and handed back even when the upload fails, so
            // callers must check the return value before using it.
            storedFilename = DocumentServerProxy.GenerateUniqueFilename(fileName);
            return UploadExplicit(storedFilename, data);
		}

        /// <summary>
        /// Explicitly upload a document into the Document Manager store using the user provided storage filename.
        /// This will overwrite any existing document with the same file name!
        /// </summary>
        /// <param name="storageFilename">Storage filename.</param>
        /// <param name="data">File in byte form.</param>
        /// <returns>True if successful.</returns>
        public bool UploadExplicit(string storageFilename, byte[] data)
        {
            // With no servers defined there is nothing to try, so the upload fails without
            // raising.
            if (serverCollection.Count == 0)
            {
                return false;
            }
            else
            {
                bool done = false;
                int t=0;

                foreach (DocumentServerProxy proxy in serverCollection)
				{
					if( proxy.InUse && proxy.Available ) 
					{
						try
						{
                            // The document goes to the first server that accepts it, not to every
                            // server; later servers are only tried when an earlier one returns
                            // false or refuses the connection.
                            if (proxy.UploadExplicit(storageFilename, data) == true)
                            {
                                done = true;
                                break;
                            }
							t++;
						}
						catch (WebException ex)
						{
							// Only a refused connection moves on to the next server; every other
							// web failure propagates to the caller.
							if (ex.Status != WebExceptionStatus.ConnectFailure)
							{
								throw ex;
							}
							else 
							{
								proxy.Available = false;
							}
						}
					}
				}

                return done;
            }
        }



        /// <summary>
        /// Upload an encrypted document to server(s).
        /// </summary>
        /// <param name="storageFilename">Storage filename.</param>
        /// <param name="data">Document in byte form to be uploaded.</param>
        /// <returns>True if successful.</returns>
        public bool UploadEncrypted(string storageFilename, byte[] data)
        {
            if (serverCollection.Count == 0)
            {
                return false;
            }
            else
            {
                bool done = false;
                int t = 0;

                foreach (DocumentServerProxy proxy in serverCollection)
                {
                    if (proxy.InUse && proxy.Available)
                    {
                        try
                        {
                            // Same first-accepting-server rule as UploadExplicit, but stored
                            // through the encrypted upload call.
                            if (proxy.UploadExplicitEncrypted(storageFilename, data) == true)
                            {
                                done = true;
                                break;
                            }
                            t++;
                        }
                        catch (WebException ex)
                        {
                            if (ex.Status != WebExceptionStatus.ConnectFailure)
                            {
                                throw ex;
                            }
                            else
                            {
                                proxy.Available = false;
                            }
                        }
                    }
                }

                return done;
            }
        }

		/// <summary>
		/// Download a Document.
		/// </summary>
		/// <param name="storedFilename">Filename of a file to download.</param>
		/// <returns>Array of bytes if file returned, otherwise null.</returns>
		public byte[] Download(string storedFilename)
		{
            return Download(storedFilename, false);
		}

        /// <summary>
        /// Download a Document.
        /// </summary>
        /// <param name="storedFilename">Filename of a file to download.</param>
        /// <param name="keepEncrypted">Keep the file encrypted or not</param>
        /// <returns>Array of bytes if file returned, otherwise null.</returns>
        public byte[] Download(string storedFilename, bool keepEncrypted)
        {
            byte[] bytesToReturn = null;
            // Only the server found holding the file is asked for it, so null covers both a
            // missing file and no reachable server.
            DocumentServerProxy proxy = getProxy(storedFilename);

            if (proxy != null)
            {
                if (keepEncrypted == true)
                {
                    bytesToReturn = proxy.DownloadEncrypted(storedFilename);
                }
                else
                {
                    bytesToReturn = proxy.Download(storedFilename);
                }
            }
            
            return bytesToReturn;
        }

        /// <summary>
        /// Reads the local file named storedFilename and decrypts it through a server that reports
        /// holding that same name.
        /// </summary>
        public byte[] Decrypt(string storedFilename)
        {
            byte[] bytes = null;
            byte[] bytesToReturn = null;
            DocumentServerProxy proxy = getProxy(storedFilename);

            // OpenOrCreate makes a missing local file come out as an empty file, so an empty array
            // is passed on rather than an exception being raised.
            using (FileStream fs = new FileStream(storedFilename, FileMode.OpenOrCreate))
            {
                bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
            }

            if (proxy != null)
            {
                bytesToReturn = proxy.Decrypt(bytes);
            }
            // there is no doc mgt or it is not available
            // HACK ALERT!! not clean implementation of Offline
            else if(Entities.Cache.CurrentDatabase.IsOffline)
            {
                if (encryptionManager == null)
                {
                    encryptionManager = new EncryptionManager();
                }
                // The offline path reverses Encrypt: decrypt first, then unzip the single entry
                // named ZIPPED_FILE.
                bytesToReturn = CESZip.ExtractZip(encryptionManager.Decrypt(bytes), ZIPPED_FILE);
            }
            return bytesToReturn;
        }

        /// <summary>
        /// The server is chosen by encryptedFilename, while the bytes to encrypt are read from the
        /// local file storedFilename.
        /// </summary>
        public byte[] Encrypt(string storedFilename, string encryptedFilename)
        {
            byte[] bytes = null;
            byte[] bytesToReturn = null;
            DocumentServerProxy proxy = getProxy(encryptedFilename);

            try
            {
                using (FileStream fs = new FileStream(storedFilename, FileMode.OpenOrCreate))
                {
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    fs.Close();
                }

                if (proxy != null)
                {
                    bytesToReturn = proxy.Encrypt(bytes);
                }
                // there is no doc mgt or it is not available
                // HACK ALERT!! not clean implementation of Offline
                else if(Entities.Cache.CurrentDatabase.IsOffline)
                {
                    if (encryptionManager == null)
                    {
                        encryptionManager = new EncryptionManager();
                    }
                    // The offline path zips first under the entry name ZIPPED_FILE and then
                    // encrypts, which is the order Decrypt undoes.
                    bytesToReturn = encryptionManager.Encrypt(CESZip.CreateZip(bytes, ZIPPED_FILE));
                }
            }
            catch (System.IO.IOException)
            {
                // A local read failure is reported as null, the same result as having no server
                // and not being offline.
                return null;
            }

            return bytesToReturn;
        }

		/// <summary>
		/// Delete a document.
		/// </summary>
		/// <param name="storedFilename">Name of a file to delete.</param>
		/// <returns>True if document suceeded in being deleted.</returns>
		public bool Delete(string storedFilename)
		{
			bool deleted = false;
			DocumentServerProxy proxy = getProxy(storedFilename);

			if (proxy != null)
			{
				// Only the first server found holding the file deletes it, so copies on other
				// servers are left.
				deleted = proxy.Delete(storedFilename);
			}

			return deleted;
		}


		/// <summary>
		/// Automatically Unique filenamed Upload from a driver.
		/// </summary>
		/// <param name="sourceFile">Name of file to upload.</param>
		/// <param name="storedFilename">Out parameter filename that this is being uploaded as; used to retrieve the file again.</param>
		/// <returns>True if file uploaded and filename valid against storedFilename parameter.</returns>
		public bool UploadFile(string sourceFile, out string storedFilename)
		{
            bool uploaded = false;
            // Empty rather than null on every failure path, so callers can test the return value
            // and still read the out value.
            storedFilename = "";

            if (File.Exists(sourceFile))
            {
                try
                {
                    // FileShare.Read lets other readers open the file but fails while another
                    // process has it open for writing, which lands in the IOException catch.
                    using (FileStream fsIn = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] bytesIn = new byte[fsIn.Length];
                        fsIn.Read(bytesIn, 0, bytesIn.Length);
                        string fileName = Path.GetFileName(sourceFile);
                        // Only the bare file name is sent, so the server-side name never carries
                        // the local folder.
                        uploaded = Upload(fileName, bytesIn, out storedFilename);
                    }
                }
                
                catch (FileNotFoundException) { } //very unlikely
                catch (IOException) { } // file in use
                catch (UnauthorizedAccessException) { } // file in use or access privilege issue
            }
            return uploaded;
		}


        /// <summary>
        /// Explicit filenamed Upload from a driver, allows user to specify the name on the servers
        /// Not normally used!
        /// </summary>
        /// <param name="sourceFile">Name of file to upload.</param>
        /// <param name="storageFilename">What should the file be named on the servers?</param>
        /// <returns>True if file uploaded and filename valid against storedFilename parameter.</returns>
        public bool UploadFileExplicit(string sourceFile, string storageFilename)
        {
            bool uploaded = false;

            if (File.Exists(sourceFile))
            {
                try
                {
                    // Unlike UploadFile this tolerates the source being open for writing
                    // elsewhere, so the bytes may be a snapshot of a file still changing.
                    using (FileStream fsIn = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] bytesIn = new byte[fsIn.Length];
                        fsIn.Read(bytesIn, 0, bytesIn.Length);
                        uploaded = this.UploadExplicit(storageFilename, bytesIn);
                    }
                }
                
                catch (FileNotFoundException) { } //very unlikely
                catch (IOException) { } // file in use
                catch (UnauthorizedAccessException) { } // file in use or access privilege issue
            }
            return uploaded;
        }

		/// <summary>
		/// Download file to current drive from document server(s).
		/// </summary>
		/// <param name="storedFilename">Name of file to download.</param>
		/// <param name="destinationFile">Filename intended to save as on current drive.</param>
		/// <returns>Boolean whether operation has been successful.</returns>
		public bool DownloadFile(string storedFilename, string destinationFile)
		{
            return DownloadFile(storedFilename, destinationFile, false);
		}

        /// <summary>
        /// Download file to current drive from document server(s).
        /// </summary>
        /// <param name="storedFilename">Name of file to download.</param>
        /// <param name="destinationFile">Filename intended to save as on current drive.</param>
        /// <param name="keepEncrypted">Should the file be kept encrypted?</param>
        /// <returns>Boolean whether operation has been successful.</returns>
        public bool DownloadFile(string storedFilename, string destinationFile, bool keepEncrypted)
        {
            bool downloaded = false;
            // The destination is opened before the download, so it is created or truncated even
            // when the download then returns null.
            if (storedFilename.Length > 0 && destinationFile.Length > 0)
            {
                try
                {
                    using (FileStream fsOut = File.Open(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        byte[] bytesOut = Download(storedFilename, keepEncrypted);
                        if (bytesOut != null)
                        {
                            fsOut.Write(bytesOut, 0, bytesOut.Length);
                            downloaded = true;
                        }
                    }
                }
                catch (FileNotFoundException) { } //very unlikely
                catch (IOException) { } // file in use
                catch (UnauthorizedAccessException) { } // file in use or access privilege issue
            }
            return downloaded;
        }

		/// <summary>
		/// Asks the document service for documents which have no associated document link (ie orphaned on the document server).
		/// </summary>
		/// <remarks>
        /// This is done by passing it a list of filenames to ignore
        /// (this is to save on database queries to find known old orphaned and new document links).
		/// </remarks>
		/// <param name="links">The known links in the database.</param>
        /// <param name="ignoredFiles">A list of files which are known not to be links in the database and should be ignored.</param>
		/// <returns>A list of orphaned documents on the doc mgt servers which meet the nominated filter.</returns>
		public string[] GetOrphanedDocuments(string[] links, string[] ignoredFiles)
        {
            StringCollection orphanedDocs = new StringCollection();
            // Every server is asked, in use or not, and the lists are concatenated, so a file held
            // on two servers appears twice.
            foreach (DocumentServerProxy ds in serverCollection)
            {
                string[] orphans = ds.GetOrphanedDocuments(links, ignoredFiles);
                orphanedDocs.AddRange(orphans);
            }
            
            string[] returnedResult = new string[orphanedDocs.Count];
            orphanedDocs.CopyTo(returnedResult, 0);
            return returnedResult;
        }
	}
}
