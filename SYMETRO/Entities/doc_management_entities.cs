namespace SYMETRO.Entities
{
    using System;
    using System.Data;

    /// <summary>
    /// Represents a SYMETRO Document Server definition, including its address, priority level and attribute specifications.
    /// </summary>
    /// <remarks>
    /// The default port for SYMETRO Document Server is 8080.
    /// </remarks>
    public sealed class SYMETRODocumentServerDefinition : DocumentServerDefinition
    {
        /// <summary>
        /// Port is limited to 1 to 65535 and protocol to 1 to 11 characters. Path's minimum of 0
        /// allows it to be empty, which Address and ActivationURL treat as having no path.
        /// </summary>
        private IntegerAttribute port = new IntegerAttribute(1,65535, InformationDomainEnum.DocumentManagement);
        private StringAttribute protocol = new StringAttribute(1,11, InformationDomainEnum.DocumentManagement);
        private StringAttribute serverName = new StringAttribute(1,255, InformationDomainEnum.DocumentManagement);
        private StringAttribute path = new StringAttribute(0,255, InformationDomainEnum.DocumentManagement);
        /// <summary>
        /// This is appended to every ActivationURL and is also the segment that parseActivationUrl
        /// drops when it reads an address back.
        /// </summary>
        private static readonly string objectUri = "DocumentServer.rem";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SYMETRODocumentServerDefinition"/> class.
        /// </summary>
        public SYMETRODocumentServerDefinition()
        {
            // These are the defaults for a new entry. ServerName is left unset and must be
            // assigned before Address or ActivationURL yields a usable URL.
            Port = 8080;
            Priority = 1;
            Protocol = "http";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SYMETRODocumentServerDefinition"/> class using specified values for its variables.
        /// </summary>
        /// <param name="protocol">The type of protocol to use when communicating with the server machine. <i>Example: "http"</i> </param>
        /// <param name="server">Server machine name or IP address. <i>Example: "mypc", "10.10.5.5"</i></param>
        /// <param name="port">Listening port on the server.</param>
        /// <param name="path">URI path to the exposed service. This path is relative to the server.</param>
        /// <param name="description">Document Server description.</param>
        /// <param name="priority">Document Server priority.</param>
        public SYMETRODocumentServerDefinition(string protocol, string server, int port, string path, string description, int priority) : base(description, priority)
        {
            // Values go through the attribute setters, so they are subject to the same ranges as
            // values bound from a row.
            Protocol = protocol;
            ServerName = server;
            Port = port;
            Path = path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SYMETRODocumentServerDefinition"/> class using specified values for its variables.
        /// </summary>
        /// <param name="row">Contains a row of data for a single <see cref="SYMETRODocumentServerDefinition"/> object.</param>
        public SYMETRODocumentServerDefinition(DataRow row)
        {
			// This constructor does not run the default constructor, so the 8080, priority 1 and
			// "http" defaults are not applied. Every value comes from the row or from the
			// attribute's own initial state.
			Populate(row);
        }

        #region Methods

        /// <summary>
        /// Populates a <see cref="SYMETRODocumentServerDefinition"/> object from the attributes defined in the specified row.
        /// </summary>
        /// <param name="dr">Contains a row of data for a single <see cref="SYMETRODocumentServerDefinition"/> object.</param>
        public override void Populate(DataRow dr)
        {
            base.Populate(dr);

            // Bind the attributes
            SqlBinding.BindAttribute(dr, "protocol", protocol);
            SqlBinding.BindAttribute(dr,"port",port);
            SqlBinding.BindAttribute(dr,"server_name",serverName);
            SqlBinding.BindAttribute(dr,"path",path);

            // The address column is read only when server_name came back empty, so a row that has
            // both keeps its separate fields. The Contains check lets rows without an address
            // column load without an exception.
            if ((ServerName.Length == 0) && (dr.Table.Columns.Contains("address")))
            {
                // A DBNull value converts to an empty string here, so a null address is skipped
                // like an empty one.
                string address = dr["address"].ToString();
                if (address.Length > 0)
                {
                    // The result is not checked, so an address that cannot be parsed leaves the
                    // bound values in place without any error.
                    parseActivationUrl(address);
                }
            }

            // This is set after binding and address parsing, so a freshly loaded row ends in the
            // Unchanged state.
            state = DocumentServerState.Unchanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Port attribute.  The port is the point of entry of the SYMETRO Document Manager service on the host server.
        /// </summary>
        public IntegerAttribute portAttribute
        {
            get{return port;}
        }

        /// <summary>
        /// Gets the Protocol component of this Document Server.  Web service Protocols are typically "http" or "https".
        /// </summary>
        public StringAttribute protocolAttribute
        {
            get{return protocol;}
        }

        /// <summary>
        /// Gets the Server attribute.  A Name or IPAddress of the host machine for SYMETRO Document Manager.
        /// </summary>
        public StringAttribute serverNameAttribute
        {
            get{return serverName;}
        }

        /// <summary>
        /// Gets the Path attribute.  A Directory Path for the SYMETRO Document Server.
        /// </summary>
        /// <remarks>
        /// The path is relative to the Web Service connection specifications set in the web.config file.  If you are using
        /// SYMETRO Web Service, the path would typically be "SYMETRODocumentManager".  For a Remoting Service over TCP, the path 
        /// would typically be empty.  Valid values for the Path Attribute: empty for Remoting, "SYMETRODocumentManager" for Web Service.
        /// </remarks>
        public StringAttribute pathAttribute
        {
            get{return path;}
        }

        #endregion
        
        #region Port, Protocol, ServerName, Path and Address Attribute Properties
        /// <summary>
        /// Provides access to the <see cref="portAttribute"/>.  The port is the point of entry of the SYMETRO Document Manager service on the host server.
        /// </summary>
        public int Port
        {
            get{return port.Value;}
            set{port.Value = value;}
        }

        /// <summary>
        /// Provides access to the <see cref="protocolAttribute"/>.  A Protocol component of this Document Server.  Web service Protocols are typically "http" or "https".
        /// </summary>
        public string Protocol
        {
            get{return protocol.Value;}
            set{protocol.Value = value;}
        }

        /// <summary>
        /// Provides access to the <see cref="serverNameAttribute"/>.  The Server attribute.  A Name or IPAddress of the host machine for SYMETRO Document Manager.
        /// </summary>
        public string ServerName
        {
            get{return serverName.Value;}
            set{serverName.Value = value;}
        }

        /// <summary>
        /// Provides access to the <see cref="pathAttribute"/>.  The Path attribute.  A Directory Path for the SYMETRO Document Server.
        /// </summary>
        public string Path
        {
            get{return path.Value;}
            set{path.Value = value;}
        }

        /// <summary>
        /// Gets the address specified by the Protocol, Server Name, Port and Path fields in the form of Protocol://ServerName:Port/Path.
        /// </summary>
        /// <remarks>
        /// <para>The address property required in previous releases of SYMETRO did not allow for custom appending of URL suffixes.<br/>
        /// SYMETRO 5.1 supports URL customization (thus the separation of Path and Port),  which allows SYMETRO clients to be deployed behind
        /// network filewalls that may not otherwise allow remote URLs to be correctly configured.  HTTP/HTTPS connections using the 
        /// suggested default protocols and ports are accepted through most firewalls.</para>
        /// <para>Value: "TCP://ServerName:Port/Path"</para>
        /// <para>Assignment:  In the event that an Address URL is populated against a <see cref="SYMETRODocumentServerDefinition"/> object
        /// an attempt will be made to automatically parse the protocol, server, port and path values.</para>
        /// <para>The Address is concatenated/reconstituted using the object's Protocol, Server Name, Port and Path attributes; the Path is omitted when it is empty.</para>
        /// </remarks>

        public string Address
        {
            get
            {
                string theAddress = "";
                if (Path.Length == 0)
                {
                    theAddress = string.Format("{0}://{1}:{2}",Protocol, ServerName, Port.ToString());
                }
                else
                {
                    theAddress = string.Format("{0}://{1}:{2}/{3}", Protocol, ServerName,Port.ToString(),Path);
                }
                return theAddress;
            }
        }

        /// <summary>
        /// Gets a string consisting of the address of the Document Server appended with the object URI reference used in remoting the Document Server.
        /// </summary>
        /// <value>
        /// URL string <i>(Example: "http://mypc:8080/SYMETRODocumentManager/DocumentServer.rem")</i>.
        /// </value>
        public string ActivationURL
        {
            get
            {
                string theAddress = "";
                if (Path.Length == 0)
                {
                    theAddress = string.Format("{0}://{1}:{2}/{3}", Protocol, ServerName, Port.ToString(),objectUri);
                }
                else
                {
                    theAddress = string.Format("{0}://{1}:{2}/{3}/{4}", Protocol, ServerName, Port.ToString(),Path,objectUri);
                }
                return theAddress;
            }
        }
        #endregion

        #region Privates

        // This function populates Protocol, port, servername and path variables from a parameterized URL.
        private bool parseActivationUrl(string url)
        {
            bool success = true;
            try
            {
                // The Uri constructor throws before any property is assigned, so a malformed URL
                // leaves Protocol, ServerName, Port and Path as they were and only the false
                // result reports it.
                Uri thisUri = new Uri(url);

                ServerName = thisUri.Host;

                // When the URL uses the default port of its scheme, fall back to the Document Server default port
                if (thisUri.IsDefaultPort)
                    Port=8080;
                else
                    Port = thisUri.Port;

                Protocol = thisUri.Scheme;

                string cleanPath="";
                // Join the segments between the root "/" and the last segment (the object URI),
                // then remove the trailing "/"
                if (thisUri.Segments.Length > 1)
                {
                    for (int i=1; i < (thisUri.Segments.Length-1);i++)
                        cleanPath+= thisUri.Segments[i];
                    // Joined segments keep their own "/" separators, so only the final trailing
                    // one is removed. For example, "a/b/" becomes "a/b".
                    cleanPath = cleanPath.TrimEnd(new char[] {'/'});
                }

                Path = cleanPath;
            }
            catch(UriFormatException)
            {
                // This might happen if the Uri isn't fully qualified or is otherwise mis-formed or otherwise unparsable.
                success = false;
            }
            return success;
        }
        #endregion

    }
}


namespace SYMETRO.Entities
{
    using System;

    /// <summary>
    /// Specifies the state of a Document object.
	/// <i><b>SYMETRO Entities Cross-Reference:  V5 Schema DocumentsType Object</b></i>
    /// </summary>
    public enum DocumentState
    {
		/// <summary>
		/// State unknown
		/// </summary>
		Undefined,
		/// <summary>
		/// The <see cref="Document"/> object has been loaded from the database, unchanged.
		/// </summary>
		Unchanged,
		/// <summary>
		/// The <see cref="Document"/> object has been added, but not yet saved.
		/// </summary>
		New,
		/// <summary>
		/// The <see cref="Document"/> object has been modified since it was loaded.
		/// </summary>
		Updated,
		/// <summary>
		/// The <see cref="Document"/> object has been marked for deletion and is no longer available in the collection.
		/// </summary>
		Deleted
	}



    /// <summary>
    /// Represents an entity that is associated with SYMETRO Documents.
    /// </summary>
    public interface IDocumentLinkedEntity
    {
        Documents Documents { get; }
        int ID { get; }
        DocumentLinkedEntityType EntityType { get; }
        Document CreateNewDocument();
    }
}
