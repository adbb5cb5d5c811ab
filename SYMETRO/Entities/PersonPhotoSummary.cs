namespace SYMETRO.Entities
{
	using System.Drawing;
	using System.Data;

	/// <summary>
	/// Used to hold core data on the person plus photo data ID and object.
	/// c.f. Student - used heavily where we need photo but we don't want other Student properties.
	/// Add other properties specifically needed when they arise.
	/// </summary>
	public class PersonPhotoSummary : PersonSummary
	{
		/// <summary>
		/// The constructor binds both photo attributes from "photo_id" and "photo", so the row must
		/// include those columns.
		/// </summary>
		private IntegerAttribute photo_id = new IntegerAttribute (1 ,InformationDomainEnum.ServerOnly);
		private ObjectAttribute photo = new ObjectAttribute(InformationDomainEnum.ServerOnly);
		
		/// <summary>
		/// Creates new instance with data from DataRow object.
		/// </summary>
		public PersonPhotoSummary( DataRow row) : base (row)
		{
			SqlBinding.BindAttribute (row, "photo_id",photo_id);

			SqlBinding.BindAttribute (row, "photo",photo);
		}
		public IntegerAttribute PhotoIDAttribute
		{
			get
			{
				return photo_id;
			}
		}
		
		public ObjectAttribute PhotoAttribute
		{
			get
			{
				return photo;
			}
		}
		public int PhotoID
		{
			get
			{
				return photo_id.Value;
			}
		}
		public Bitmap Photo
		{
			get
			{
				// Throws InvalidCastException if the stored object is not a Bitmap.
				return (Bitmap) photo.Value;
			}
		}


		
	}
}
