/*
 * PDOAudit is one audit entry, built either from plain values or from a DataRow.
 * PDOAuditCollection loads one entry per table row and turns all entries into a single XML payload
 * through DatabaseXMLParameter. The values in that payload line up with GetSaveXMLColumnNames.
 * PDOCache holds a user id, a staff-permission flag and an output file location, loaded from a
 * row.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities.PersonDataOutput
{
    public class PDOAudit
    {
        readonly DateTimeAttribute created = new DateTimeAttribute();
        readonly StringAttribute person = new StringAttribute();
        readonly StringAttribute createdBy = new StringAttribute();
        readonly StringAttribute outputFile = new StringAttribute();
        readonly StringAttribute note = new StringAttribute();
        readonly StringAttribute role = new StringAttribute();

        /// <summary>
        /// The parameter order, with role first, differs from the save column order. Callers must
        /// pass the values by position as declared here.
        /// </summary>
        public PDOAudit(DateTime fileDateTime, string role, string personName, string created_by, string filename, string userNote)
        {
            this.role.Value = role;
            created.Value = fileDateTime;
            person.Value = personName;
            createdBy.Value = created_by;
            outputFile.Value = filename;
            note.Value = userNote;
        }

        public PDOAudit(DataRow row, DataColumnCollection columns)
        {
            Populate(row, columns);
        }

        /// <summary>
        /// Each column is looked up by name in the supplied collection and passed as a DataColumn
        /// rather than as a name.
        /// </summary>
        public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
        {
            SqlBinding.BindAttribute(dataRow, dataColumns["created_on"], created);
            SqlBinding.BindAttribute(dataRow, dataColumns["person_name"], person);
            SqlBinding.BindAttribute(dataRow, dataColumns["rolename"], role);
            SqlBinding.BindAttribute(dataRow, dataColumns["created_by"], createdBy);
            SqlBinding.BindAttribute(dataRow, dataColumns["output_file"], outputFile);
            SqlBinding.BindAttribute(dataRow, dataColumns["note"], note);
        }

        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // The attribute objects are passed in the same order as GetSaveXMLColumnNames, so each
            // value lands under its column.
            xmlParameter.AppendData(created, person, createdBy, outputFile, note, role);
        }

        public  static string [] GetSaveXMLColumnNames()
        {
            return new string [] {"created_on", "person_name", "created_by", "output_file", "note", "rolename"};
        }
        
        /// <summary>
        /// Formatted as day, abbreviated month, year and 24-hour time, using the current culture's
        /// month names.
        /// </summary>
        public string Created{get{return created.Value.ToString("dd MMM yyyy HH:mm");}}
        public string Person{get{return person.Value;}}
        public string CreatedBy{get{return createdBy.Value;}}
        public string OutputFile{get{return outputFile.Value;}}
        public string Note{get{return note.Value;}}
        public string Role{get{return role.Value;}}
    }

    public class PDOAuditCollection:ListAttribute
    {

        public PDOAuditCollection() : base()
        {

        }

        public PDOAuditCollection(DataTable dataTable) : this()
        {
            Populate(dataTable.Rows, dataTable.Columns);
        }

        public void Populate(DataRowCollection rows, DataColumnCollection columns)
        {
            foreach(DataRow row in rows)
            {
                this.Value.Add(new PDOAudit(row, columns));
            }
        }

        /// <summary>
        /// Supplies the ArrayList that backs Value, where Populate adds the entries.
        /// </summary>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        /// <summary>
        /// Appends one data row per entry, in list order, before the column names are applied.
        /// </summary>
        public string BuildSaveXML()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            foreach(PDOAudit pdoAudit in this.Value)
            {
                pdoAudit.BuildSaveXML(xmlParam);
            }
            return xmlParam.XMLContent(PDOAudit.GetSaveXMLColumnNames());
        }
    }

    public class PDOCache
    {
        /// <summary>
        /// Built with the bounds 1 and 100. The output location is built with 2 and 400.
        /// </summary>
        private IntegerAttribute userID = new IntegerAttribute(1, 100); 
        public int UserID{get{return userID.Value;} set{userID.Value = value;}}
        public IntegerAttribute UserIDAttribute{get{return userID;}}

        private BoolAttribute staffPermission = new BoolAttribute();
        public bool StaffPermission{get{return staffPermission.Value;} set{staffPermission.Value = value;}}
        public BoolAttribute StaffPermissionAttribute{get{return staffPermission;}}

        private StringAttribute outputFileLocation = new StringAttribute(2, 400);
        public string OutputFileLocation{get{return outputFileLocation.Value;}  set{outputFileLocation.Value = value;}}
        public StringAttribute OutputFileLocationAttribute{get{return outputFileLocation;}}

        public PDOCache()
        {
        }

        public PDOCache(DataRow dataRow, DataColumnCollection dataColumns)
        {
            Populate(dataRow, dataColumns);
        }

        public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
        {
            SqlBinding.BindAttribute(dataRow, dataColumns["user_id"], userID);
            SqlBinding.BindAttribute(dataRow, dataColumns["staffpermission"], staffPermission);
            SqlBinding.BindAttribute(dataRow, dataColumns["output_file_location"], outputFileLocation);
        }
    }
}
