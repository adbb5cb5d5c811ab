/*
 * Holds one job record whose fields are typed attributes bound from a DataRow by column name. Id,
 * user, user's name and start date are read-only after loading. Finish date, status, person count,
 * person total and error message have setters, so the record can be changed after it is read.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class GdprDeleteJob
    {
        /// <summary>
        /// The two identifiers are built with the bounds 0 and int.MaxValue. The other attributes
        /// use their parameterless constructors.
        /// </summary>
        IntegerAttribute id = new IntegerAttribute(0, int.MaxValue);
        IntegerAttribute userid = new IntegerAttribute(0, int.MaxValue);
        StringAttribute usersName = new StringAttribute();
        DateTimeAttribute dateStarted = new DateTimeAttribute();
        DateTimeAttribute dateFinished = new DateTimeAttribute();
        StringAttribute status = new StringAttribute();
        IntegerAttribute personCount = new IntegerAttribute();
        IntegerAttribute personTotal = new IntegerAttribute();
        StringAttribute errorMessage = new StringAttribute();
    
        /// <summary>
        /// Each attribute is bound from its named column. Status comes from job_status and Id from
        /// gdpr_job_id.
        /// </summary>
        public GdprDeleteJob(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "gdpr_job_id", id);
            SqlBinding.BindAttribute(dataRow, "user_id", userid);
            SqlBinding.BindAttribute(dataRow, "users_name", usersName);
            SqlBinding.BindAttribute(dataRow, "date_started", dateStarted);
			SqlBinding.BindAttribute(dataRow, "date_finished", dateFinished);
			SqlBinding.BindAttribute(dataRow, "job_status", status);

            SqlBinding.BindAttribute(dataRow, "person_count", personCount);
            SqlBinding.BindAttribute(dataRow, "person_total", personTotal);
            SqlBinding.BindAttribute(dataRow, "error_message", errorMessage);
        }

        public int Id {get{return id.Value;}}
        public int Userid {get{return userid.Value;}}
        public string UsersName {get{return usersName.Value;}}
        public DateTime DateStarted {get{return dateStarted.Value;}}
        public DateTime DateFinished {get{return dateFinished.Value;} set{dateFinished.Value = value;}}
        public string Status {get{return status.Value;} set {status.Value = value;}}
        /// <summary>
        /// PersonCount and PersonTotal are separate attributes, and nothing here ties one to the
        /// other.
        /// </summary>
        public int PersonCount {get{return personCount.Value;} set{personCount.Value = value;}}
        public int PersonTotal {get{return personTotal.Value;} set {personTotal.Value = value;}}
        public string ErrorMessage {get{return errorMessage.Value;} set{errorMessage.Value = value;}}

    }
}
