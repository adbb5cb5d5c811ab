using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// How the school addresses letters by default: to the parents together ("Mr and Mrs Smith")
	/// or to each parent, and likewise to contacts.
	/// </summary>
	public class AddresseeDefaultFormat
	{
		private BoolAttribute parentalAddresseeFormat = new BoolAttribute(InformationDomainEnum.StudentPersonal);
		private BoolAttribute contactAddresseeFormat = new BoolAttribute(InformationDomainEnum.StudentPersonal);

		public BoolAttribute ParentalAddresseeformatAttribute
		{
			get { return parentalAddresseeFormat; }
		}

		public BoolAttribute ContactAddresseeformatAttribute
		{
			get { return contactAddresseeFormat; }
		}

		/// <summary>Takes the formats from a row (parental_addressee_format_type, contact_addressee_format_type as "T"/"F").</summary>
		public void doPopulate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "parental_addressee_format_type", parentalAddresseeFormat);
			SqlBinding.BindAttribute(row, "contact_addressee_format_type", contactAddresseeFormat);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// A student's photo.
	/// </summary>
	public class StudentPhoto
	{
		private readonly int studentId;
		private readonly byte[] photo;

		public StudentPhoto(DataRow row)
		{
			studentId = Convert.ToInt32(row["student_id"]);
			photo = row["photo"] as byte[];
		}

		public int StudentId
		{
			get { return studentId; }
		}

		/// <summary>The image's bytes, or null when the student has no photo.</summary>
		public byte[] Photo
		{
			get { return photo; }
		}
	}

	/// <summary>
	/// Students' photos, in the order they were asked for.
	/// </summary>
	public class StudentPhotos : ArrayList
	{
		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new StudentPhoto(row));
			}
		}

		public new StudentPhoto this[int index]
		{
			get { return (StudentPhoto)base[index]; }
		}
	}

	/// <summary>
	/// A doctor (GP), with the surgery and its address as at the date asked for.
	/// </summary>
	public class StudentDoctor : PersonSummary
	{
		private StringAttribute surgery = new StringAttribute(0, 100, InformationDomainEnum.StudentRecord);
		private StringAttribute address = new StringAttribute(0, 255, InformationDomainEnum.StudentRecord);
		private StringAttribute telephone = new StringAttribute(0, 30, InformationDomainEnum.StudentRecord);

		protected override void doPopulate(DataRow row)
		{
			base.doPopulate(row);
			SqlBinding.BindAttribute(row, "doctor_id", personID);
			SqlBinding.BindAttribute(row, "surgery", surgery);
			SqlBinding.BindAttribute(row, "address", address);
			SqlBinding.BindAttribute(row, "telephone", telephone);
		}

		public StringAttribute SurgeryAttribute { get { return surgery; } }
		public StringAttribute AddressAttribute { get { return address; } }
		public StringAttribute TelephoneAttribute { get { return telephone; } }
	}

	/// <summary>Doctors found by a browse.</summary>
	public class StudentDoctors : ArrayList
	{
		public new StudentDoctor this[int index]
		{
			get { return (StudentDoctor)base[index]; }
		}
	}

	/// <summary>
	/// A doctor at a surgery, as the doctor and surgery browse lists them.
	/// </summary>
	public class DoctorSurgeryLink
	{
		private readonly int doctorId;
		private readonly int surgeryId;
		private readonly string doctorName;
		private readonly string surgeryName;

		public DoctorSurgeryLink(DataRow row)
		{
			doctorId = Convert.ToInt32(row["doctor_id"]);
			surgeryId = Convert.ToInt32(row["surgery_id"]);
			doctorName = Convert.ToString(row["doctor_name"]);
			surgeryName = Convert.ToString(row["surgery_name"]);
		}

		public int DoctorId { get { return doctorId; } }
		public int SurgeryId { get { return surgeryId; } }
		public string DoctorName { get { return doctorName; } }
		public string SurgeryName { get { return surgeryName; } }
	}

	/// <summary>Doctors and their surgeries found by a browse.</summary>
	public class DoctorSurgeryLinks : ArrayList
	{
		public DoctorSurgeryLinks(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new DoctorSurgeryLink(row));
			}
		}

		public new DoctorSurgeryLink this[int index]
		{
			get { return (DoctorSurgeryLink)base[index]; }
		}
	}
}
