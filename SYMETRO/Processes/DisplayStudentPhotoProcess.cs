/*
 * Looks up photos for one or many students with a single stored-procedure call. Each
 * single-student overload rejects null and wraps the student in a one-item list for
 * GetStudentPhotos. GetStudentPhotos turns every item into a studentId row of an XML document,
 * sends it as one parameter and fills a StudentPhotos from the returned table. GetStudentId maps
 * each accepted student type to its integer ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	#region DisplayStudentPhotoProcess

	public class DisplayStudentPhotoProcess
		: AbstractProcess
	{
		/// <summary>
		/// Built once; Instance hands out this shared object and calls LookupCache.Populate on
		/// every access.
		/// </summary>
		private static DisplayStudentPhotoProcess instance = new DisplayStudentPhotoProcess();

		public static DisplayStudentPhotoProcess Instance
		{
			get
			{
				LookupCache.Populate();
				return instance;
			}
		}

		public StudentPhoto GetStudentPhoto( IIDEntity student )
		{
			if( student == null ) { throw new ArgumentNullException( "student" ); }

			return GetStudentObjectPhoto( student );
		}

		public StudentPhoto GetStudentPhoto( IStudBasic student )
		{
			if( student == null ) { throw new ArgumentNullException( "student" ); }

			return GetStudentObjectPhoto( student );
		}

		public StudentPhoto GetStudentPhoto( IStudentSummary student )
		{
			if( student == null ) { throw new ArgumentNullException( "student" ); }

			return GetStudentObjectPhoto( student );
		}

		private StudentPhoto GetStudentObjectPhoto( object student )
		{
			var collection = new ArrayList();
			collection.Add( student );

			StudentPhotos photos = GetStudentPhotos( collection );
			// The procedure may return no photo for the student, and in that case the caller gets
			// null rather than an exception.
			var photo = ( ( photos.Count > 0 ) ? photos[ 0 ] : null );

			return photo;
		}

		[DatabaseCommandAttribute( "symetro.sta_pix_GetStudent_Photos" )]
		public StudentPhotos GetStudentPhotos( ICollection students )
		{
			if( students == null ) { throw new ArgumentNullException( "students" ); }

			StudentPhotos photos;

			// An empty collection returns an empty StudentPhotos without calling the database.
			if( students.Count == 0 ) { photos = new StudentPhotos(); }
			else
			{
				// For two students with IDs 7 and 9 the parameter becomes <data><row studentId="7"
				// /><row studentId="9" /></data>.
				var xmlDoc = new XmlDocument();
				XmlNode rootNode = xmlDoc.CreateElement( "data" );
				xmlDoc.AppendChild( rootNode );

				foreach( var student in students )
				{
					XmlNode node = xmlDoc.CreateElement( "row" );

					XmlAttribute attribute = xmlDoc.CreateAttribute( "studentId" );
					attribute.Value = XmlConvert.ToString( GetStudentId( student ) );

					node.Attributes.Append( attribute );

					rootNode.AppendChild( node );
				}

				IDbCommand cmd = createDatabaseCommandFromAttribute();

				using( cmd )
				{
					cmd.CommandType = CommandType.StoredProcedure;
					DatabaseCommandCreator.addCommandParameter( cmd, "@student_xml", xmlDoc.OuterXml );

					using( DataTable res = Cache.CurrentDatabase.RetrieveDataTable( cmd ) )
					{
						photos = new StudentPhotos();
						photos.Populate( res );
					}
				}
			}

			return photos;
		}

		private int GetStudentId( object student )
		{
			if( student == null ) { throw new ArgumentException( "Item can not be null.", "student" ); }

			int id;

			// The types are checked in this order, so an object implementing IIDEntity and another
			// accepted interface is identified by its IIDEntity ID.
			if( student is IIDEntity ) { id = ( ( IIDEntity ) student ).ID; }
			else if( student is IStudBasic ) { id = ( ( IStudBasic ) student ).PersonIDAttribute.Value; }
			else if( student is IStudentSummary ) { id = ( ( IStudentSummary ) student ).ID; }
			else
			{
				throw new ArgumentException(
					String.Format(
						"The type {0} is not supported. Supported types are {1}, {2} and {3}.",
						student.GetType().FullName, typeof( IIDEntity ).FullName,
						typeof( IStudBasic ).FullName, typeof( IStudentSummary ).FullName
						),
					"student"
					);
			}

			return id;
		}
	}

	#endregion
}
