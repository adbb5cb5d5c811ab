using SYMETRO.DocumentServer;
using SYMETRO.Entities;
using SYMETRO.Utilities;
using System;
using System.Net;
using System.Runtime.Remoting;

namespace SYMETRO.Processes
{
  /// <summary>
  /// Proxy for the remote document server
  /// </summary>
  public sealed class SYMETRODocumentServerProxy : DocumentServerProxy
  {

    ///<summary>
    ///Constructor of our new local proxy
    ///</summary>
    public SYMETRODocumentServerProxy( SYMETRODocumentServerDefinition def )
    {
      // get the definition
      this.definition = def;
    }

    /// <summary>
    /// Document server definitin - contains details about server connection
    /// </summary>
    protected override DocumentServerDefinition Definition
    {
      get { return definition; }
    }
 

    /// <summary>
    /// Create correct activationURL
    /// </summary>
    private string ActivationURL
    {
      get
      {
        string tempURL = "";

        if ( definition.Path.Length == 0 )
        {
          tempURL = string.Format( @"{0}://{1}:{2}/{3}", definition.Protocol, definition.ServerName, definition.Port.ToString(), objectUri );
        }
        else
        {
          tempURL = string.Format( @"{0}://{1}:{2}/{3}/{4}", definition.Protocol, definition.ServerName, definition.Port.ToString(), definition.Path, objectUri );
        }

        return tempURL;
      }
    }

    /// <summary>
    /// Temp remote server, changes everytime we call this property
    /// </summary>
    private IDocumentServer Server
    {
      get
      {
        // Each use builds a new remoting proxy from ActivationURL, so changes to the definition
        // apply on the next call.
        remoteServer = (IDocumentServer)Activator.GetObject( typeof( IDocumentServer ), ActivationURL );
        return remoteServer;
      }
    }

    /// <summary>
    /// Ping the server, if the server does not exist then 
    /// exceptions will not be caught so we need to do that
    /// here.
    /// </summary>
    /// <returns></returns>
    protected override bool doPing()
    {
      bool result;
      result = false;
      // An invalid definition reports offline without calling the server.
      if ( definition.Valid() )
      {
        try
        {
            // Any exception, even after the proxy retry, means the server is taken as offline.
            ServerCall(delegate { return Server.Ping(); });
          result = true;
        }
        catch ( Exception ) // we don't really care what the exception was, 
          // it just means the document server is off-line
        {
          result = false;
        }
      }
      return result;
    } // Ping

    /// <summary>
    /// Reserves the space for the library before uploading.
    /// </summary>
    /// <param name="storedFilename">name of the file</param>
    /// <param name="fileSize">doc size in byes</param>
    /// <returns>True is successfull</returns>
    private bool Reserve(string storedFilename, int fileSize)
    {
      // Every server call passes the current database's server machine name and database name, so
      // files are kept apart per database.
      return (bool)ServerCall(delegate { return Server.Reserve(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename, fileSize); });
    } // Reserve

    public override bool FileExists(string storedFilename)
    {
      bool result = (bool)ServerCall(delegate { return Server.Exists(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename); });
      return result;
    } // FileExists

    /// <summary>
    /// Upload a CES compressed and encrypted file to the server.
    /// </summary>
    /// <param name="storedFilename">name of the file on the server</param>
    /// <param name="data">file to upload</param>
    /// <returns>true if file was uploaded successfully, false otherwise</returns>
    public override bool UploadExplicit(string storedFilename, byte[] data)
    {
      bool result;
      result = false;
      // Data is zipped under the entry name "file" and then encrypted, and space is reserved for
      // the encrypted size, not the original size.
      byte[] zipped = Encryption.Encrypt(CESZip.CreateZip(data, ZIPPED_FILE));
      // If Reserve returns false, nothing is uploaded and the result is false.
      if (Reserve(storedFilename, zipped.Length)) // reserve space
      {
          result = (bool)ServerCall(delegate { return Server.Upload(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename, zipped); });
      }
      return result;
    } // upload

    /// <summary>
    /// The data must already be zipped and encrypted; it is reserved and sent as is.
    /// </summary>
    public override bool UploadExplicitEncrypted(string storedFilename, byte[] data)
    {
      bool result;
      result = false;
      if (Reserve(storedFilename, data.Length)) // reserve space
      {
          result = (bool)ServerCall(delegate { return Server.Upload(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename, data); });
      }
      return result;
    } // UploadExplicitEncrypted

    /// <summary>
    /// Download an encrypted compressed file. The data is decompressed and decrypted before it is returned.
    /// If the file does not exist the server returns null
    /// </summary>
    /// <param name="storedFilename"></param>
    /// <returns></returns>
    public override byte[] Download(string storedFilename)
    {
        // The server is said to return null for a missing file; that null goes straight to
        // Decrypt.
        byte[] encryptedCompressedData = (byte[])ServerCall(delegate { return Server.Download(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename); });
      return CESZip.ExtractZip( Encryption.Decrypt( encryptedCompressedData ), ZIPPED_FILE );
    } // Download

    public override byte[] DownloadEncrypted(string storedFilename)
    {
        // Returns the stored bytes as they are, still zipped and encrypted.
        byte[] encryptedCompressedData = (byte[])ServerCall(delegate { return Server.Download(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename); });
      return encryptedCompressedData;
    } // DownloadEncrypted

    /// <summary>
    /// Reverses Encrypt: decrypts first, then extracts the "file" entry.
    /// </summary>
    public override byte[] Decrypt(byte[] data)
    {
      return CESZip.ExtractZip( Encryption.Decrypt( data ), ZIPPED_FILE );
    }

    public override byte[] Encrypt(byte[] data)
    {
      return Encryption.Encrypt( CESZip.CreateZip( data, ZIPPED_FILE ) );
    }

    public override bool Delete(string storedFilename)
    {
        return (bool)ServerCall(delegate { return Server.Delete(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, storedFilename); });
    }

    public override  string[] GetOrphanedDocuments( string[] links, string[] ignoredFiles )
    {
        return (string[])ServerCall(delegate { return Server.GetOrphanedDocuments(Cache.CurrentDatabase.ServerMachineName, Cache.CurrentDatabase.DatabaseName, links, ignoredFiles); });
    }

    public override string [] GetVersionInformation()
    {
        return (string[])ServerCall(delegate { return Server.GetVersionInformation(); });
    }

    /// <summary>
    /// Make a server call. If a WebException or RemotingException is thrown, bypass the default proxy
    /// and try again. If successfull, all future calls will bypass the default proxy.
    /// </summary>
    /// <param name="call"></param>
    /// <returns></returns>
    private object ServerCall(ServerCallDelegate call)
    {
        object result = null;

        // The first attempt uses the default proxy. A WebException or RemotingException switches
        // to the proxy-free path, which then runs again in this same call.
        if (!_bypassProxy)
        {
            try
            {
                result = call();
            }
            catch (WebException)
            {
                _bypassProxy = true;
            }
            catch (RemotingException)
            {
                _bypassProxy = true;
            }
        }

        // Once _bypassProxy is set, every later call goes straight here; it is static, so all
        // proxy instances share it.
        if (_bypassProxy)
        {
            // The default web proxy is process-wide, so it is cleared only for this call and
            // always put back in finally.
            IWebProxy original = WebRequest.DefaultWebProxy;
            try
            {
                WebRequest.DefaultWebProxy = null;
                result = call();
            }
            catch (Exception e)
            {
                // A failure without the proxy resets the flag, so the next call tries the default
                // proxy again before the exception is rethrown.
                _bypassProxy = false;
                // Rethrowing with throw(e) resets the exception's stack trace to this point.
                throw(e);

            }
            finally
            {
                WebRequest.DefaultWebProxy = original;
            }
        }

        return result;
    }

    private delegate object ServerCallDelegate();

    /// <summary>
    /// URI of the remote object we are documenting
    /// </summary>
    static readonly string objectUri = "DocumentServer.rem";

    /// <summary>
    /// Entry name used inside the zip archives
    /// </summary>
    private static readonly string ZIPPED_FILE = "file";

    private readonly SYMETRODocumentServerDefinition definition;
    private IDocumentServer remoteServer = null;

    private static bool _bypassProxy = false;

  }

  internal delegate bool FileExistsDelegate(string fileName);

}
