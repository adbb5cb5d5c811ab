/*
 * Loads a file-deployment manifest in two stages: the constructor first checks the XML file
 * against a schema, and only if that passes parses it into fileset metadata, file lists and
 * install-control entries. The outcome of both stages is kept in one ManifestStatus that callers
 * read through Status. On a failure, any property whose step was not reached keeps its default, so
 * callers should check Status before reading the others. Besides the parsed lists, the outer XML
 * of the InstallFiles, DeleteFiles, FilesetInstallControl and Returns sections is kept as strings
 * so callers can store those sections as they stand.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;

namespace SYMETRO.Utilities
{
    public class Fileset
    {
        int filesetId;
        DateTime releaseDate;
        string minimumDBVersion;
        string maximumDBVersion;
        string title;
        string description;
        /// <summary>
        /// Text of each InstallFiles/Filename element in document order; it stays null if parsing
        /// stops before that step.
        /// </summary>
        List<String> filesToInstall;
        List<String> filesToDelete;
        /// <summary>
        /// Single result of validation plus parsing, set by the constructor and also by
        /// parseManifest when it fails.
        /// </summary>
        ManifestStatus status;
        /// <summary>
        /// Holds the loaded manifest document; it is created fresh by each parseManifest call.
        /// </summary>
        XmlDocument xmlDoc;
        /// <summary>
        /// One entry per FilesetInstallControl/FilesetId element, each pairing the id with a
        /// boolean flag read from an optional attribute.
        /// </summary>
        List<FilesetInstallControl> filesetInstallControls;

        // storing off the xmlstrings so we can 
        // just set the values without converting
        //I did this because I don't want to duplicate
        // code to convert a an xml string into all the
        // objects that match the entries (add, delete, etc) 
        // when I can just return the string and the caller can
        // write those out by calling
        // AddSQLStorageOperation(aFileset.InstallFilesXML, DbType.Xml, DataOperation.UPDATE);
        // Forcing the dependency on having a specific delete
        // install file that has these specific entries in
        // them, yes I have to make this change wherever I make
        // the call (solution, File Deployer) but it isn't to bad
        // and will be made once every couple of years.

        string installFilesXML;
        string deleteFilesXML;
        string filesetInstallControlXML;
        string returnNotesXML;

        /// <summary>
        /// Working is only an interim value while validation runs. FailedValidation marks schema
        /// violations or XML that is not well formed. FailedLoading marks a schema file that could
        /// not be read, or a manifest missing a required element or value.
        /// </summary>
        public enum ManifestStatus {
            Working, 
            LoadedOk,
            FailedValidation,
            FailedLoading,
            OtherError
        };

        /// <summary>
        /// The constructor sets this before validation because both stages read it to decide
        /// whether to write failure details to the console.
        /// </summary>
        public Boolean Debug;
        /// <summary>
        /// Validation comes first. Parsing is skipped whenever validation returns anything but
        /// LoadedOk, and that failure status is stored unchanged.
        /// </summary>
        public Fileset(string file, string schema, Boolean debugMode)
        {
            ManifestStatus manifestStatus;
            Debug = debugMode;

            manifestStatus = validateManifest(file, schema);
            
            // if validation didn't pass, we're done
            if (manifestStatus != ManifestStatus.LoadedOk)
            {
                status = manifestStatus;
                return;
            }

            if(manifestStatus == ManifestStatus.LoadedOk) {
                manifestStatus = parseManifest(file);
            }
            
            // set internal tracker to what the parse found and return
            status = manifestStatus;
        }

        public ManifestStatus Status
        {
            get { return status; }
        }

        public int FilesetId
        {
            get { return this.filesetId; }
        }

        public DateTime ReleaseDate
        {
            get { return this.releaseDate; }
        }

        public string MinimumDBVersion
        {
            get { return this.minimumDBVersion; }
        }

        public string MaximumDBVersion
        {
            get { return this.maximumDBVersion; }
        }


        public string Title
        {
            get { return this.title; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public List<String> FilesToInstall
        {
            get { return this.filesToInstall; }
        }

        public List<String> FilesToDelete
        {
            get { return this.filesToDelete; }
        }

        public List<FilesetInstallControl> FilesetInstallControlList
        {
            get { return this.filesetInstallControls; }

        }

        public String InstallFilesXML
        {
            get{return installFilesXML;}
        }

        public String DeleteFilesXML
        {
            get{return deleteFilesXML;}
        }

        public String FilesetInstallControlXML
        {
            get{return filesetInstallControlXML;}
        }

        public string ReturnNotesXML
        {
            get{return returnNotesXML;}
        }
        /// <summary>
        /// Reads the whole file once through a schema-validating XmlReader. Each validation error
        /// flips the local status, which also stops the read loop early. If the schema could not be
        /// read, the status is already FailedLoading, so the loop stops after its first Read.
        /// </summary>
        private ManifestStatus validateManifest(string file, string schema)
        {
            ManifestStatus validationStatus = ManifestStatus.Working;
            XmlReaderSettings settings = new XmlReaderSettings();

            try
            {
                // A null target namespace makes the schema set use the namespace declared inside
                // the schema file itself.
                settings.Schemas.Add(null, schema);
            }
            catch (IOException ioe)
            {
                validationStatus = ManifestStatus.FailedLoading;

                if (Debug)
                {
                    Console.WriteLine("ManifestFile.cs Validation failed: " + ioe.Message);
                }
            }

            settings.ValidationType = ValidationType.Schema;
            // The handler is a closure over validationStatus, so each validation error raised
            // while reading becomes the method's result.
            settings.ValidationEventHandler += delegate(object sender, ValidationEventArgs vea)
            {
                validationStatus = ManifestStatus.FailedValidation;

                if (Debug)
                {
                    Console.WriteLine("ManifestFile.cs Validation failed: " + vea.Exception.Message);
                }
            };

            try
            {
                // Read is called until the end of the file or until the handler changes the
                // status; the loop body is empty.
                XmlReader reader = XmlReader.Create(file, settings);

                while (reader.Read() && validationStatus == ManifestStatus.Working) ;

                reader.Close();
            }
            catch (XmlException xmle)
            {
                // Input that is not well-formed XML raises XmlException instead of a validation
                // event, and it is reported as a validation failure too.
                validationStatus = ManifestStatus.FailedValidation;

                if (Debug)
                {
                    Console.WriteLine("ManifestFile.cs Validation failed: " + xmle.Message);
                }
            }

            // Only a status untouched by every handler and catch becomes LoadedOk.
            if (validationStatus == ManifestStatus.Working)
            {
                validationStatus = ManifestStatus.LoadedOk;
            }

            return validationStatus;
        }

        /// <summary>
        /// Copies each required element from the FileDeploymentManifest root in a fixed order. The
        /// first missing node or caught conversion error sets status to FailedLoading and returns,
        /// so fields for later steps keep their defaults.
        /// </summary>
        private ManifestStatus parseManifest(string file)
        {
            XmlNode node;
            XmlNodeList nodeList;
            XmlAttribute attribute;
            Boolean nextStepCanDbtoABatt;
            xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs referenced
            // from the manifest.
            xmlDoc.XmlResolver = null;

            try
            {
                xmlDoc.Load(file);
            }
            catch (XmlException)
            {

                status = ManifestStatus.FailedLoading;
                return status;
            }

            // grab the main filesetId
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/FilesetId");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find main fileset id node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            try
            {
                // For example, <FilesetId>42</FilesetId> gives filesetId 42.
                this.filesetId = System.Convert.ToInt32(node.InnerText);
            }
            catch (ArgumentException e)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Error converting FilesetId to integer. " + e.Message);
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            // grab ReleaseDate
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/ReleaseDate");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find ReleaseDate node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            try
            {
                // Convert.ToDateTime parses with the current culture, so the same date text can
                // read differently under other regional settings.
                this.releaseDate = Convert.ToDateTime(node.InnerText);
            }
            catch (ArgumentException e)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Error converting ReleaseDate to DateTime. " + e.Message);
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            // grab the data for MinDB
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/MinimumReleaseDB");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find MinimumReleaseDB node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
             }

            this.minimumDBVersion = node.InnerText;

            // grab the data for MaxDB
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/MaximumReleaseDB");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find MaximumReleaseDB node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
             }

            this.maximumDBVersion = node.InnerText;

            // grab our title
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/Title");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find Title node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            this.title = node.InnerText;


            // Returns is optional. Its Return elements are joined inside a new <Returns> wrapper,
            // so with none present the string is just <Returns></Returns>.
            nodeList = xmlDoc.SelectNodes("FileDeploymentManifest/Returns/Return");
                
             if (nodeList != null)
             {
                 this.returnNotesXML = "<Returns>";
                 foreach (XmlElement returnInfo in nodeList)
                 {
                     this.returnNotesXML += returnInfo.OuterXml;

                 }
                 this.returnNotesXML += "</Returns>";
             }

            // grab the description
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/Description");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find Description node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            this.description = node.InnerText;


            //install files
            nodeList = xmlDoc.SelectNodes("FileDeploymentManifest/InstallFiles/Filename");

            if (nodeList != null)
            {
                // Filenames are gathered before the InstallFiles element itself is checked. A
                // manifest without that element therefore ends in FailedLoading with an empty list
                // already assigned.
                this.filesToInstall = new List<String>(nodeList.Count);

                foreach (XmlNode filename in nodeList)
                {
                    this.filesToInstall.Add(filename.InnerText);
                }
            }

            //install files
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/InstallFiles");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find InstallFiles node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            // OuterXml keeps the InstallFiles element with all its children; this string is what
            // InstallFilesXML returns.
            this.installFilesXML = node.OuterXml;

            //delete files
            nodeList = xmlDoc.SelectNodes("FileDeploymentManifest/DeleteFiles/Filename");

            if (nodeList != null)
            {
                // Built the same way as the install list: an empty list is assigned before the
                // DeleteFiles element is checked.
                this.filesToDelete = new List<String>(nodeList.Count);

                foreach (XmlNode filename in nodeList)
                {
                    this.filesToDelete.Add(filename.InnerText);
                }

            }

            //delete files
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/DeleteFiles");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find DeleteFiles node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            this.deleteFilesXML = node.OuterXml;

            //Install control list
            nodeList = xmlDoc.SelectNodes("FileDeploymentManifest/FilesetInstallControl/FilesetId");

            if (nodeList != null)
            {
                this.filesetInstallControls = new List<FilesetInstallControl>(nodeList.Count);

                foreach (XmlNode filesetControl in nodeList)
                {
                        try
                        {
                            // Defaults to true for the usual case where the FilesetId element
                            // carries no attribute.
                            nextStepCanDbtoABatt = true;

                            // shouldn't have any attributes at all.
                            if (filesetControl.Attributes.Count == 1)
                        {
                            
                                // potential attribute from 7.932.1R2 that allows a fileset to line
                                // up with a specific dbtoa batt task.  If there isn't an attribute
                                // we just default the value to true.  Fix in 7.932.1R3
                                attribute = filesetControl.Attributes[0];
                                // Only the attribute count is checked, not its name, so any single
                                // attribute is read as a boolean. For example, <FilesetId
                                // a="false">17</FilesetId> yields FilesetInstallControl(17,
                                // false), while two or more attributes leave the default true.
                                nextStepCanDbtoABatt = Convert.ToBoolean(attribute.InnerText);
                            }
                            this.filesetInstallControls.Add(new FilesetInstallControl(System.Convert.ToInt32(filesetControl.InnerText), nextStepCanDbtoABatt));
                        }
                        catch(ArgumentException e) {
                             if (Debug)
                             {
                                 Console.WriteLine("Manifest file load failure. Error converting FileInstallControl\\FilesetId to integer. " + e.Message);
                             }

                            // A single bad entry fails the whole manifest and leaves the control
                            // list partly filled.
                            status = ManifestStatus.FailedLoading;
                            return status;

                        }

                }
            }

            //Install control list
            node = xmlDoc.SelectSingleNode("FileDeploymentManifest/FilesetInstallControl");

            if (node == null)
            {
                if (Debug)
                {
                    Console.WriteLine("Manifest file load failure. Couldn't find FilesetInstallControl node");
                }

                status = ManifestStatus.FailedLoading;
                return status;
            }

            // The outer XML of the FilesetInstallControl element is returned through
            // FilesetInstallControlXML for callers to store as it stands.
            this.filesetInstallControlXML = node.OuterXml;

            // Reached only when every required element was found. The constructor stores this
            // return value in status.
            return ManifestStatus.LoadedOk;

        }
    }
}
