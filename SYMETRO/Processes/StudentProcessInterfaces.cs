using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// A process that edits a person's billing address (a contact who pays fees, a bill payer): the
	/// address screen asks it which addresses to show and whether they can be changed.
	/// </summary>
	public interface IBillingAddressProcess
	{
		/// <summary>Whether addresses other than the billing address are shown.</summary>
		bool ShowNonBillingAddress();

		/// <summary>Whether the billing address is shown but cannot be changed.</summary>
		bool BillingAddressReadOnly();

		/// <summary>The addresses bills go to.</summary>
		PersonAddressCollection GetBillingAddress();
	}

	/// <summary>
	/// A process that keeps medical documents (a student's, an applicant's): their medical
	/// conditions and events carry documents that are loaded when opened and uploaded on save.
	/// </summary>
	public interface IMedicalDocumentsProcess
	{
	}

	/// <summary>
	/// A process the user may work in under any of several permissions: it is read-only unless one
	/// of them (every one, when all are required) is held and not read-only.
	/// </summary>
	public abstract class AbstractProcessMultiplePermissions : ProcessBase
	{
		private readonly bool readOnly;

		protected AbstractProcessMultiplePermissions(string[] permissions, bool allRequired)
		{
			bool canUpdate = allRequired;
			foreach (string name in permissions)
			{
				ProcessPermission permission = Cache.ProcessPermissions.Item(name);
				bool updates = permission != null && !permission.ReadOnly;
				canUpdate = allRequired ? canUpdate && updates : canUpdate || updates;
			}
			readOnly = !canUpdate;
		}

		public bool ReadOnly
		{
			get { return readOnly; }
		}
	}
}
