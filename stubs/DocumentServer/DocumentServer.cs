// STAND-IN: this replaces the SYMETRO Document Server, another program that can't be had here. It
// is not the product's server: it keeps the files it is sent in a folder and hands them back,
// nothing more. It serves IDocumentServer (SYMETRO.DocumentServer) through .NET Remoting over HTTP
// at http://127.0.0.1:{port}/DocumentServer.rem, on loopback only; a document server definition
// with protocol "http", server "127.0.0.1", that port and no path chooses it.
// Run as a program: SYMETRO.StandIn.DocumentServer.exe PORT FOLDER (stops on Enter). A test starts
// it in its own process with DocumentServerStandIn.Start(port, folder) and disposes what that returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using SYMETRO.DocumentServer;

namespace SYMETRO.StandIn
{
    /// <summary>
    /// A stand-in document server. Files are kept under FOLDER/{server machine}/{database}/{stored
    /// name}, as the clients keep the databases' files apart; the bytes are stored as sent.
    /// </summary>
    public sealed class DocumentServerStandIn : MarshalByRefObject, IDocumentServer, IDisposable
    {
        public const string ObjectUri = "DocumentServer.rem";

        private readonly string folder;
        private HttpChannel channel;

        private DocumentServerStandIn(string folder)
        {
            this.folder = folder;
        }

        public static int Main(string[] args)
        {
            using (Start(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Document server stand-in on http://127.0.0.1:" + args[0] + "/" + ObjectUri + "; Enter stops it.");
                Console.ReadLine();
            }
            return 0;
        }

        /// <summary>Serves the folder on the port until the result is disposed.</summary>
        public static IDisposable Start(int port, string folder)
        {
            Directory.CreateDirectory(folder);
            DocumentServerStandIn server = new DocumentServerStandIn(folder);
            IDictionary properties = new Hashtable();
            properties["name"] = "DocumentServerStandIn" + port;
            properties["port"] = port;
            properties["bindTo"] = "127.0.0.1";
            server.channel = new HttpChannel(properties, null, null);
            ChannelServices.RegisterChannel(server.channel, false);
            RemotingServices.Marshal(server, ObjectUri, typeof(IDocumentServer));
            return server;
        }

        public void Dispose()
        {
            RemotingServices.Disconnect(this);
            channel.StopListening(null);
            ChannelServices.UnregisterChannel(channel);
        }

        /// <summary>Served for as long as the program runs.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        private string databaseFolder(string serverMachineName, string databaseName)
        {
            return Path.Combine(folder, serverMachineName, databaseName);
        }

        private string file(string serverMachineName, string databaseName, string storedFilename)
        {
            return Path.Combine(databaseFolder(serverMachineName, databaseName), storedFilename);
        }

        public bool Ping()
        {
            return true;
        }

        /// <summary>The stand-in keeps no quota: there is always room.</summary>
        public bool Reserve(string serverMachineName, string databaseName, string storedFilename, int fileSize)
        {
            return true;
        }

        public bool Exists(string serverMachineName, string databaseName, string storedFilename)
        {
            return File.Exists(file(serverMachineName, databaseName, storedFilename));
        }

        public bool Upload(string serverMachineName, string databaseName, string storedFilename, byte[] data)
        {
            Directory.CreateDirectory(databaseFolder(serverMachineName, databaseName));
            File.WriteAllBytes(file(serverMachineName, databaseName, storedFilename), data);
            return true;
        }

        public byte[] Download(string serverMachineName, string databaseName, string storedFilename)
        {
            string path = file(serverMachineName, databaseName, storedFilename);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public bool Delete(string serverMachineName, string databaseName, string storedFilename)
        {
            string path = file(serverMachineName, databaseName, storedFilename);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        public string[] GetOrphanedDocuments(string serverMachineName, string databaseName, string[] links, string[] ignoredFiles)
        {
            List<string> orphans = new List<string>();
            string path = databaseFolder(serverMachineName, databaseName);
            if (Directory.Exists(path))
            {
                foreach (FileInfo stored in new DirectoryInfo(path).GetFiles())
                {
                    if (Array.IndexOf(links, stored.Name) < 0 && Array.IndexOf(ignoredFiles, stored.Name) < 0)
                    {
                        orphans.Add(stored.Name + "*" + stored.CreationTime.ToString("s") + "*" + stored.LastWriteTime.ToString("s"));
                    }
                }
            }
            return orphans.ToArray();
        }

        public string[] GetVersionInformation()
        {
            return new string[] { "SYMETRO Document Server stand-in" };
        }
    }
}
