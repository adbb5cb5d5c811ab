/*
 * Tests document management against a scripted database and a loopback document server.
 * DatabaseServer.Answer scripts what a stored procedure returns, and CallsTo or Calls read back
 * the parameters the program sent. DocumentServerStandIn.Start serves the temp folder `store` on a
 * chosen port. SignIn is the common first step: it signs in, scripts the cache-populate answer and
 * refreshes the server list. Tests that need more servers or document types add rows to the Answer
 * it returns before the cache is loaded. The constructor records which user folders already
 * existed, and Dispose removes what the test created and clears the two static document caches.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using SYMETRO.Entities;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;
using CacheLoader = SYMETRO.Processes.DocManagementCache;
using EntityCache = SYMETRO.Entities.DocManagementCache;

namespace SYMETRO.Tests
{
    /// <summary>
    /// Document management (parts 008 and 009) on the database stand-in, with the document server
    /// stand-in (stubs/DocumentServer) serving a temporary folder on a free loopback port; the
    /// cache's server row (protocol http, server 127.0.0.1, that port) chooses it.
    /// </summary>
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// Procedure names used both to script answers and to find the calls the program made.
        /// </summary>
        const string Populate = "symetro.dm_pix_cache_populate_710";
        const string SaveDocuments = "symetro.dm_pix_save_documents_710";
        /// <summary>
        /// Column list shared by the search and profile answers, in the same order as the object
        /// arrays in their rows. Names marked ":Int32" are typed; the others carry no type suffix.
        /// </summary>
        const string DocumentColumns = "document_id:Int32,information_domain:Int32,summary,attachment_name,document_type_id:Int32,document_status_id:Int32,created_by_id:Int32,note";

        /// <summary>
        /// Chosen once per test instance. The cache's server row points at it, so a test that
        /// starts no server on this port meets a refused connection.
        /// </summary>
        readonly int port;
        /// <summary>
        /// The GUID in "N" format gives a unique folder per test instance; Dispose deletes it.
        /// </summary>
        readonly string store = Path.Combine(Path.GetTempPath(), "symetro-documents-" + Guid.NewGuid().ToString("N"));
        readonly string myDocuments = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My SYMETRO Documents");
        /// <summary>
        /// These two flags let Dispose delete only the user folders this test created.
        /// </summary>
        readonly bool hadMyDocuments;
        readonly bool hadUserFolder;

        public DocumentTests()
        {
            port = FreePort();
            hadMyDocuments = Directory.Exists(myDocuments);
            hadUserFolder = Directory.Exists(Path.Combine(myDocuments, "TST"));
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port, which is read back before the
        /// listener is stopped. The port is only known to be free at that moment.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public void Dispose()
        {
            if (Directory.Exists(store)) Directory.Delete(store, true);
            string userFolder = Path.Combine(myDocuments, "TST");
            // Cleans up only if the "TST" user folder appeared during the test.
            if (Directory.Exists(userFolder) && !hadUserFolder)
            {
                // Recursive Directory.Delete throws on read-only files, so each file's attributes
                // are reset first.
                foreach (string file in Directory.GetFiles(userFolder, "*", SearchOption.AllDirectories)) File.SetAttributes(file, FileAttributes.Normal);
                // If the documents folder itself did not exist before, the whole folder goes;
                // otherwise only the user folder.
                Directory.Delete(hadMyDocuments ? userFolder : myDocuments, true);
            }
            // These caches are static, so without clearing, one test's watched or offline
            // documents would leak into the next.
            EntityCache.WatchedDocuments.Clear();
            EntityCache.OfflineDesktopDocuments.Clear();
        }

        /// <summary>Signs in (documents in the Client domain) and loads the cache with this test's server, if any.</summary>
        Answer SignIn(bool withServer = true)
        {
            Server.SignIn(new[] { "EditDocumentServer" }, InformationDomainEnum.Client);
            // Tables in order: document types (LETTER = 1), linked entity types (PERSON = 11, PROF
            // = 12, ASSESSMENT = 13), servers (empty here), document statuses (PUBLIC = 21,
            // PRIVATE = 22, CONFIDENTIAL = 23), the signed-in user (id 7, code SchAdmin) and
            // type-to-domain defaults (LETTER defaults to Client). Later tests read their ids from
            // these rows.
            Answer cache = DatabaseServer.Answer(Populate)
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 1, "LETTER", "Letter", "T" })
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 11, "PERSON", "Person", "T" }, new object[] { 12, "PROF", "Profile", "T" }, new object[] { 13, "ASSESSMENT", "Assessment", "T" })
                .Table("server_id:Int32,description,in_use,priority:Int32,protocol,port:Int32,server_name,path")
                .Table("lookup_value_id:Int32,code,description,active", new object[] { 21, "PUBLIC", "Public", "T" }, new object[] { 22, "PRIVATE", "Private", "T" }, new object[] { 23, "CONFIDENTIAL", "Confidential", "T" })
                .Table("user_id:Int32,base_group_id:Int32,code,description,user_name", new object[] { 7, 3, "SchAdmin", "School administrators", Server.Login })
                .Table("lookup_value_id:Int32,information_domain:Int32,is_default", new object[] { 1, (int)InformationDomainEnum.Client, "True" });
            // Tables()[2] is the server table. Rows added to the returned Answer here, or by a
            // caller, still reach the cache when it loads.
            if (withServer)
            {
                // Values follow the server columns: id 1, in use, priority 1, http, this test's
                // port, loopback, empty path.
                cache.Tables()[2].Rows.Add(1, "Main server", "T", 1, "http", port, "127.0.0.1", "");
            }
            // Reloads the server list so it picks up the row just added, or finds none.
            DocumentServers.RefreshServerList();
            return cache;
        }

        /// <summary>A file in the user's My SYMETRO Documents folder, as the program makes them.</summary>
        string LocalFile(string name, string text)
        {
            // Tests that upload check afterwards that this file has been deleted.
            string path = Path.Combine(DocumentManagement.MySYMETRODocumentsFolder, name);
            File.WriteAllText(path, text);
            return path;
        }

        static Document NewLetter(string summary)
        {
            // Linked to entity 500 of type PERSON (id 11) in the Client domain. Callers set either
            // LocalFilename or AttachmentName.
            DocumentLinkedEntity person = new DocumentLinkedEntity(500, "PERSON") { InformationDomain = InformationDomainEnum.Client };
            Document document = person.CreateNewDocument();
            document.Summary = summary;
            document.AttachmentName = "";
            document.DocumentType = (DocumentType)EntityCache.DocumentTypes.ItemByCode("LETTER");
            return document;
        }

        [Fact]
        public void LoadsTheDocumentCacheForTheSignedInUser()
        {
            SignIn();
            CacheLoader.Refresh();

            // The user id comes from the user row whose user_name is the signed-in login.
            Assert.Equal("7", DatabaseServer.CallsTo(Populate).Last()["@user_id"]);
            DocumentType letter = (DocumentType)EntityCache.DocumentTypes.ItemByCode("LETTER");
            Assert.Equal((int)InformationDomainEnum.Client, letter.DefaultInformationDomain.Value);
            Assert.True(letter.Active);
            Assert.Equal("http://127.0.0.1:" + port + "/DocumentServer.rem", ((SYMETRODocumentServerDefinition)EntityCache.ServerDefinitions.Item(0)).ActivationURL);
            Assert.False(((DocumentStatus)EntityCache.DocumentStatuss.ItemByCode("CONFIDENTIAL")).Active);
            // The user row's SchAdmin code is what makes this check report a school administrator.
            ManageEntityDocuments.checkUserGroupPermission();
            Assert.True(ManageEntityDocuments.bschoolAdmin);
        }

        [Fact]
        public void LoadsAnEntitysDocumentsWithItsProfileAndSavesTheChanges()
        {
            // No server row is loaded, so Save does its database work without a reachable document
            // server. The search answer's second table is empty.
            SignIn(false);
            DatabaseServer.Answer("symetro.dm_pix_search_documents_730")
                .Table(DocumentColumns, new object[] { 101, (int)InformationDomainEnum.Client, "Referral letter", "1a2b3c4d_referral.doc", 1, 21, 9, "" })
                .Table(DocumentColumns);
            DatabaseServer.Answer("symetro.dm_pix_get_profile_entity_documents_710")
                .Table(DocumentColumns, new object[] { 102, (int)InformationDomainEnum.Client, "Photo consent", "5e6f7a8b_consent.doc", 1, 21, 9, "" });
            DatabaseServer.Answer("symetro.dm_pix_retrieve_log")
                .Table("document_log_id:Int32,document_id:Int32,owner_id:Int32,author_id:Int32,date_of_change:DateTime,owner_name,author_name", new object[] { 1, 101, 9, 7, new DateTime(2024, 3, 1), "Ann Owner", "Terry Tester" });
            DatabaseServer.Answer(SaveDocuments);
            DocumentLinkedEntity person = new DocumentLinkedEntity(500, "PERSON") { InformationDomain = InformationDomainEnum.Client };

            var process = new ManageEntityDocuments(person);
            // The search result comes first and the profile document follows it.
            Assert.Equal(new[] { "Referral letter", "Photo consent" }, person.Documents.Cast<Document>().Select(d => d.Summary));
            // The document that came from the profile answer is read-only.
            Assert.True(person.Documents[1].Readonly);
            Assert.Equal("500", DatabaseServer.CallsTo("symetro.dm_pix_search_documents_730").Single()["@context_id"]);
            process.LoadDocumetLogDetails(101);
            Assert.Equal("Terry Tester", ((DocumentLog)process.DocLogs.Value[0]).AuthorName);

            person.Documents[0].Summary = "Referral letter (signed)";
            Document consent = process.GetNewDocument();
            consent.Summary = "Consent form";
            consent.DocumentType = (DocumentType)EntityCache.DocumentTypes.ItemByCode("LETTER");
            person.Documents.Add(consent);
            process.FailedToUploadDelegate = () => false;
            process.Save();

            // Save sends all changes as one XML string, with one "row" element per changed
            // document.
            XElement[] rows = XElement.Parse(DatabaseServer.CallsTo(SaveDocuments).Single()["@documents_XML"]).Elements("row").ToArray();
            Assert.Equal(2, rows.Length);
            // The edited existing document goes as status 3 with its id, new summary and
            // audit_log_update set to 1.
            Assert.Equal(new[] { "3", "101", "Referral letter (signed)", "1" }, new[] { "status", "doc_id", "summary", "audit_log_update" }.Select(c => (string)rows[0].Attribute(c)));
            // The new document goes as status 2 with type 1 (LETTER), context 500 of type 11
            // (PERSON), created_by 7 (the signed-in user) and doc_status 21 (PUBLIC).
            Assert.Equal(new[] { "2", "Consent form", "1", "500", "11", "7", "21" }, new[] { "status", "summary", "type", "context_id", "context_type_id", "created_by_id", "doc_status" }.Select(c => (string)rows[1].Attribute(c)));
        }

        [Fact]
        public void OnlyItsCreatorSeesAPrivateDocumentAndOnlySavedDocumentsAreSentForDeletion()
        {
            SignIn(false);
            // Document 101 is PRIVATE and created by user 7, the signed-in user. Document 102 is
            // PRIVATE and created by user 9. Document 103 is CONFIDENTIAL and created by user 9.
            // Of the three, only 101 is loaded.
            DatabaseServer.Answer("symetro.dm_pix_search_documents_730")
                .Table(DocumentColumns, new object[] { 101, (int)InformationDomainEnum.Client, "Mine", "1a2b3c4d_mine.doc", 1, 22, 7, "" },
                    new object[] { 102, (int)InformationDomainEnum.Client, "Theirs", "5e6f7a8b_theirs.doc", 1, 22, 9, "" },
                    new object[] { 103, (int)InformationDomainEnum.Client, "Secret", "9f9f9f9f_secret.doc", 1, 23, 9, "" })
                .Table(DocumentColumns);
            DatabaseServer.Answer(SaveDocuments);
            DocumentLinkedEntity assessment = new DocumentLinkedEntity(600, "ASSESSMENT") { InformationDomain = InformationDomainEnum.Client };

            var process = new ManageEntityDocuments(assessment);
            Assert.Equal("Mine", assessment.Documents.Cast<Document>().Single().Summary);
            Document draft = process.GetNewDocument();
            draft.Summary = "Draft";
            assessment.Documents.Add(draft);
            // Deletes every document, including the draft that was never saved.
            foreach (Document document in assessment.Documents) document.Delete();
            process.Save(assessment.Documents);

            XElement row = XElement.Parse(DatabaseServer.CallsTo(SaveDocuments).Single()["@documents_XML"]).Elements("row").Single();
            // Only saved document 101 is sent, as status 4 carrying just its id. The unsaved draft
            // produces no row.
            Assert.Equal(new[] { "status=4", "doc_id=101" }, row.Attributes().Select(a => a.Name + "=" + a.Value));
        }

        [Fact]
        public void AnUploadGoesToTheNextServerWhenTheFirstRefusesTheConnection()
        {
            // A second free port for the standby server. The first server row keeps the test's
            // port, where nothing listens.
            int live = FreePort();
            // The standby row has priority 2, after the main server's priority 1.
            SignIn().Tables()[2].Rows.Add(2, "Standby server", "T", 2, "http", live, "127.0.0.1", "");
            DocumentServers.RefreshServerList();
            using (DocumentServerStandIn.Start(live, store))
            {
                // Succeeds even though the priority-1 server refuses the connection, because the
                // upload moves on to the standby server.
                Assert.True(new DocumentServers().UploadExplicit("1a2b3c4d_letter.txt", Encoding.UTF8.GetBytes("Dear parent")));
                // The server keeps files under store, then the database's server machine name,
                // then "Sample".
                Assert.True(File.Exists(Path.Combine(store, Cache.CurrentDatabase.ServerMachineName, "Sample", "1a2b3c4d_letter.txt")));
            }
        }

        [Fact]
        public void UploadsADocumentToTheServerAndDownloadsItAgain()
        {
            SignIn();
            using (DocumentServerStandIn.Start(port, store))
            {
                Document letter = NewLetter("Letter home");
                letter.LocalFilename = LocalFile("letter.txt", "Dear parent");

                // After upload the document carries a generated eight-hex-digit prefix before the
                // local file name. LocalFilename is cleared and the local file is removed.
                Assert.True(DocumentManagement.UploadDocument(letter, true));

                Assert.Matches("^[0-9a-f]{8}_letter.txt$", letter.AttachmentName);
                Assert.Equal("", letter.LocalFilename);
                Assert.False(File.Exists(Path.Combine(DocumentManagement.MySYMETRODocumentsFolder, "letter.txt")));
                string stored = Path.Combine(store, Cache.CurrentDatabase.ServerMachineName, "Sample", letter.AttachmentName);
                // The stored bytes differ from the plain text, while Attachment hands back the
                // decrypted content.
                Assert.NotEqual("Dear parent", File.ReadAllText(stored));
                Assert.Equal("Dear parent", Encoding.UTF8.GetString(DocumentManagement.Attachment(letter)));
                string copy = Path.Combine(store, "copy.txt");
                // DownloadAttachment writes the decrypted content to the given path.
                Assert.True(DocumentManagement.DownloadAttachment(letter, copy, true));
                Assert.Equal("Dear parent", File.ReadAllText(copy));
            }
        }

        [Fact]
        public void OfflineTheDocumentIsKeptEncryptedBesideTheDatabase()
        {
            SignIn(false);
            Directory.CreateDirectory(store);
            // Offline documents are written to this folder, named by their AttachmentName.
            DocumentManagement.OfflineDB_DocPath = store;
            Document letter = NewLetter("Letter home");
            letter.AttachmentName = "1a2b3c4d_letter.txt";
            letter.LocalFilename = LocalFile("letter.txt", "Dear parent");
            // Closing the current database makes UploadDocuments take the offline path.
            Cache.CurrentDatabase.Close();

            Assert.True(DocumentManagement.UploadDocuments(new Documents { letter }));

            // The encrypted copy is placed in the offline folder and named by the attachment name.
            // The plain local file is deleted.
            Assert.Equal(Path.Combine(store, "1a2b3c4d_letter.txt"), letter.EncryptedFileName);
            Assert.Equal("", letter.LocalFilename);
            Assert.False(File.Exists(Path.Combine(DocumentManagement.MySYMETRODocumentsFolder, "letter.txt")));
            Assert.NotEqual("Dear parent", File.ReadAllText(letter.EncryptedFileName));
            Assert.Equal("Dear parent", Encoding.UTF8.GetString(new DocumentServers().Decrypt(letter.EncryptedFileName)));
            // Saving and reloading the offline list must restore the encrypted file path, looked
            // up by attachment name.
            DocumentManagement.SaveDocListOfflineDB();
            EntityCache.OfflineDesktopDocuments.Clear();
            DocumentManagement.LoadDocumentsOfflineDB();
            Assert.Equal(letter.EncryptedFileName, EntityCache.OfflineDesktopDocuments.ByAttachmentName("1a2b3c4d_letter.txt").EncryptedFileName);
        }

        [Fact]
        public void AFeesEmailDocumentIsSetUpWithItsLinksAndTheFeesType()
        {
            // Adds document type FEES (id 2) to the first table before the cache loads.
            SignIn(false).Tables()[0].Rows.Add(2, "FEES", "Fees", "T");
            CacheLoader.Refresh();
            FeesEmailDocuments attachments = new FeesEmailDocuments { Type = "PROF" };
            FeesDocument document = new FeesDocument();

            // SetDocumentInfo fills in the passed FeesDocument. Its type comes from the FEES row,
            // and its linked entity type comes from the Type code.
            attachments.SetDocumentInfo(ref document);

            Assert.Equal("FEES", document.DocumentType.Code);
            Assert.Equal("PROF", ((DocumentLinkedEntity)document.LinkedEntities.SubEntity).LinkedEntityType.Code);
        }

        [Fact]
        public void CopiesADocumentsLocalFileToATempNameInMySYMETRODocuments()
        {
            SignIn(false);
            Document letter = NewLetter("Letter home");
            letter.AttachmentName = "1a2b3c4d_letter.txt";
            letter.LocalFilename = LocalFile("original.txt", "Dear parent");

            // The copy is named by the part of the attachment name after its prefix and
            // underscore, so "1a2b3c4d_letter.txt" becomes "letter.txt". The local file's own name
            // does not matter.
            string copy = DocumentManagement.CopyToMySYMETRODocuments(letter);

            Assert.Equal(Path.Combine(DocumentManagement.MySYMETRODocumentsFolder, "letter.txt"), copy);
            Assert.Equal("Dear parent", File.ReadAllText(copy));
        }

        [Fact]
        public void UploadingAllOfflineDocumentsEncryptsEachPlainFile()
        {
            SignIn(false);
            Directory.CreateDirectory(store);
            Document letter = NewLetter("Letter home");
            letter.LocalFilename = LocalFile("letter.txt", "Dear parent");
            // The encrypted path is already set, so UploadAll writes the encrypted content there
            // rather than choosing a name.
            letter.EncryptedFileName = Path.Combine(store, "1a2b3c4d_letter.txt");
            EntityCache.OfflineDesktopDocuments.Add(letter);
            // Offline, UploadAll encrypts each cached offline document's plain file and removes
            // the plain copy.
            Cache.CurrentDatabase.Close();

            DocumentManagement.UploadAll_CacheCurrentDatabaseIsOffline();

            Assert.False(File.Exists(Path.Combine(DocumentManagement.MySYMETRODocumentsFolder, "letter.txt")));
            Assert.Equal("Dear parent", Encoding.UTF8.GetString(new DocumentServers().Decrypt(letter.EncryptedFileName)));

            // a plain file still open in another program can't be read to encrypt: the encrypted copy is kept
            letter.LocalFilename = LocalFile("letter.txt", "Dear parents");
            // FileShare.None keeps the file locked for the call below. The file cannot be read, so
            // the earlier encrypted content must stay.
            using (new FileStream(letter.LocalFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                DocumentManagement.UploadAll_CacheCurrentDatabaseIsOffline();
            }
            Assert.Equal("Dear parent", Encoding.UTF8.GetString(new DocumentServers().Decrypt(letter.EncryptedFileName)));
        }

        [Fact]
        public void TheDocumentServiceIsAvailableOnlyWhileAServerAnswers()
        {
            SignIn();
            using (DocumentServerStandIn.Start(port, store))
            {
                // Available only while a listed server answers. Once the using block stops the
                // server, the same check fails.
                Assert.True(CheckDMSAvailability.CheckIsDMSAvailable());
            }
            Assert.False(CheckDMSAvailability.CheckIsDMSAvailable());
        }

        [Fact]
        public void SavesANewServerAndDropsADeletedOneEachInItsOwnTransaction()
        {
            // SignIn loads server 1, which this test then deletes while adding a new server.
            SignIn();
            DatabaseServer.Answer("symetro.dm_pix_drop_server");
            // The add procedure returns the new server's id through its @server_id output.
            DatabaseServer.Answer("symetro.dm_pix_add_server_710").Output("@server_id", 2);
            var edit = new EditDocumentServer();
            DocumentServerDefinition old = (DocumentServerDefinition)EntityCache.ServerDefinitions.Item(0);

            edit.CreateNew();
            var added = (SYMETRODocumentServerDefinition)edit.Definition;
            added.ServerName = "docs2";
            added.Description = "Second server";
            edit.Delete(old);
            Assert.True(edit.Valid());
            // The drop and the add each run in their own transaction, drop first, and the cache is
            // reloaded afterwards.
            Assert.True(edit.Save());

            // SkipWhile drops the calls made during SignIn, before the first transaction.
            Assert.Equal(new[] { "BEGIN TRANSACTION", "symetro.dm_pix_drop_server", "COMMIT TRANSACTION", "BEGIN TRANSACTION", "symetro.dm_pix_add_server_710", "COMMIT TRANSACTION", Populate },
                DatabaseServer.Calls.SkipWhile(c => c.Procedure != "BEGIN TRANSACTION").Select(c => c.Procedure));
            Assert.Equal("1", DatabaseServer.CallsTo("symetro.dm_pix_drop_server").Single()["@server_id"]);
            Call add = DatabaseServer.CallsTo("symetro.dm_pix_add_server_710").Single();
            // Only name and description were set. Port 8080, empty path, in_use "T" and priority 1
            // come from the new definition's defaults.
            Assert.Equal(new[] { "http", "8080", "docs2", "", "Second server", "T", "1" }, new[] { "@protocol", "@port", "@server_name", "@path", "@description", "@in_use", "@priority" }.Select(p => add[p]));
        }

        [Fact]
        public void FindsOrphanedDocumentsAndLinksAndDeletesTheSelectedOrphans()
        {
            SignIn();
            // The first table lists attachment names still linked in the database. The second
            // lists names from a "file__name" column, and files named there are not reported as
            // orphans.
            DatabaseServer.Answer("symetro.dm_pix_MaintainDocumentManagementServer_browse_document_links")
                .Table("attachment_name", new object[] { "1a2b3c4d_linked.txt" }, new object[] { "9f9f9f9f_gone.txt" })
                .Table("file__name", new object[] { "0c0c0c0c_ignored.txt" });
            using (DocumentServerStandIn.Start(port, store))
            {
                var servers = new DocumentServers();
                // Three files reach the server: one linked, one listed in the second table, and
                // one known to neither.
                foreach (string name in new[] { "1a2b3c4d_linked.txt", "0c0c0c0c_ignored.txt", "5e6f7a8b_lost.txt" })
                {
                    Assert.True(servers.UploadExplicit(name, Encoding.UTF8.GetBytes(name)));
                }
                var maintain = new MaintainDocumentManagementServer();

                maintain.ScanForOrphanedDocuments();
                maintain.ScanForOrphanedLinks();

                OrphanedDocument orphan = (OrphanedDocument)maintain.OrphanedDocuments.Cast<Document>().Single();
                // The orphan's LocalFilename is its attachment name without the prefix and
                // underscore.
                Assert.Equal(new[] { "5e6f7a8b_lost.txt", "lost.txt" }, new[] { orphan.AttachmentName, orphan.LocalFilename });
                // A link whose file is not on the server is reported as an orphaned link.
                Assert.Equal("9f9f9f9f_gone.txt", maintain.OrphanedLinks.Cast<Document>().Single().AttachmentName);
                orphan.Selected = true;
                // Selecting and deleting the orphan marks it, and DeleteOrphanedDocuments then
                // removes it from the server. The linked file is left.
                orphan.Delete();
                maintain.DeleteOrphanedDocuments();
                Assert.False(servers.FileExists("5e6f7a8b_lost.txt"));
                Assert.True(servers.FileExists("1a2b3c4d_linked.txt"));
            }
        }

        [Fact]
        public void FetchesAStoredSystemFileByItsLogicalNameAndReadsItsIndirections()
        {
            SignIn();
            // When makes the answer apply only to calls whose @filename is the logical name. The
            // lookup returns the stored internal name and fileset 5.
            DatabaseServer.Answer("symetro.db_pix_get_dms_internal_filename").When("@filename", "locator.txt")
                .Table("internal_name,fileset:Int32,install_date:DateTime", new object[] { "00000001_locator.txt", 5, new DateTime(2024, 9, 1) });
            using (DocumentServerStandIn.Start(port, store))
            {
                // Lines starting with "#" are skipped, and each key=value line becomes an entry in
                // IndirectionTable.
                new DocumentServers().UploadExplicit("00000001_locator.txt", Encoding.UTF8.GetBytes("# plans\nLearningPlan=3/1.DOC\n"));

                var handler = new DMSFileHandler("locator.txt", 4);

                Assert.Equal("3/1.DOC", handler.IndirectionTable["LearningPlan"]);
                Assert.Equal(5, handler.FilesetNumber);
                // Against stored fileset 5, asking with 4 succeeds while asking with 6 throws.
                Assert.Throws<DMSFileHandlerException>(() => new DMSFileHandler("locator.txt", 6));
                // The handler leaves the fetched file in the temp folder under its logical name,
                // so the test removes it.
                File.Delete(Path.Combine(Path.GetTempPath(), "locator.txt"));
            }
        }

        [Fact]
        public void FetchesAStoredSystemFileWhoseLookupGivesNoInstallDate()
        {
            // Same lookup without the install_date column, which the handler must cope with.
            SignIn();
            DatabaseServer.Answer("symetro.db_pix_get_dms_internal_filename").When("@filename", "locator.txt")
                .Table("internal_name,fileset:Int32", new object[] { "00000001_locator.txt", 5 });
            using (DocumentServerStandIn.Start(port, store))
            {
                new DocumentServers().UploadExplicit("00000001_locator.txt", Encoding.UTF8.GetBytes("LearningPlan=3/1.DOC\n"));

                var handler = new DMSFileHandler("locator.txt", 4);

                Assert.Equal("3/1.DOC", handler.IndirectionTable["LearningPlan"]);
                Assert.Equal(5, handler.FilesetNumber);
                File.Delete(Path.Combine(Path.GetTempPath(), "locator.txt"));
            }
        }
    }
}
