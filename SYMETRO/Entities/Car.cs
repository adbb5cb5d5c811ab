/*
 * Holds a vehicle record as six typed attributes, loads it from a data row, tracks its changes and
 * writes it out as a "car" XML element. A new car starts as New, and binding a row clears the
 * change flags and sets it to Unchanged. From Unchanged, the State getter reports Updated as soon
 * as any attribute changes. ToXml writes that state as a one-letter status, and Validate turns
 * each invalid attribute into an error.
 */
using System;
using System.Data;
using System.Xml;


namespace SYMETRO.Entities
{
	public class Car 
	{
		#region Attribute accessors

		public IntegerAttribute IDAttribute 
		{ get { return id; } }

		public IntegerAttribute PersonIDAttribute
		{ get { return personID; } }

		public IntegerAttribute DriverIDAttribute
		{ get { return driverID; } }

		public StringAttribute ModelAttribute
		{ get { return model; } }

		public StringAttribute ColorAttribute
		{ get { return color; } }

		public StringAttribute RegistrationAttribute
		{ get { return registration; } }

		#endregion

		#region Typesafe accessors

		public int ID { get { return id.Value; } }
		public int PersonID { get { return personID.Value; } }
		public int DriverID { get { return driverID.Value; } }
		public string Model { get { return model.Value; } }
		public string Color { get { return color.Value; } }
		public string Registration { get { return registration.Value; } }

		#endregion

		#region Attribute storage

		/// <summary>
		/// Created over this instance in the constructor. ClearChangeFlag, State and Validate
		/// iterate it, and the copy constructor clones values through it.
		/// </summary>
		private AttributesCollection attributes;

		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.PersonVehicles); 
		private IntegerAttribute personID = new IntegerAttribute(0, InformationDomainEnum.PersonVehicles); 
		private IntegerAttribute driverID = new IntegerAttribute(0, InformationDomainEnum.PersonVehicles);
		private StringAttribute model = new StringAttribute(0, 32, InformationDomainEnum.PersonVehicles);
		private StringAttribute color = new StringAttribute(0, 32, InformationDomainEnum.PersonVehicles);
		private StringAttribute registration = new StringAttribute(1, 12, InformationDomainEnum.PersonVehicles);

		#endregion

		#region Construction / initialisation

		/// <summary>
		/// Each other constructor chains here, so the attribute collection exists and the state is
		/// New before any binding or copying happens.
		/// </summary>
		public Car()
		{
			attributes = new AttributesCollection(this);
			state = CarState.New;
		}


		/// <summary>
		/// After binding, ClearChangeFlag sets the state to Unchanged, so a freshly loaded car
		/// reports Unchanged and is skipped on XML export until something is edited.
		/// </summary>
		public Car(DataRow row)
			: this()
		{
			SqlBinding.BindAttribute(row, "vehicle_id", id, 0);
			SqlBinding.BindAttribute(row, "person_id", personID, 0); 
			SqlBinding.BindAttribute(row, "driver_id", driverID, 0);
			SqlBinding.BindAttribute(row, "model", model, "", "");
			SqlBinding.BindAttribute(row, "colour", color, "", "");
			SqlBinding.BindAttribute(row, "registration", registration, "", "");
			ClearChangeFlag();
		}


		/// <summary>
		/// Takes the source's computed State rather than its stored field. A source that is
		/// Unchanged but has edited attributes therefore gives a copy whose stored state is
		/// Updated.
		/// </summary>
		public Car(Car source): this()
		{
			Attributes.CloneValues(source.Attributes);
			this.state = source.State;
		}

		#endregion

		#region State

		/// <summary>
		/// Stored state. Only the value Unchanged lets attribute changes show through State; New,
		/// Attached, Deleted and Updated are returned as they are.
		/// </summary>
		internal CarState state;

		public AttributesCollection Attributes
		{
			get { return attributes; }
		}

		/// <summary>
		/// Sub entity change tracking
		/// </summary>
		public virtual void ClearChangeFlag()
		{
			foreach (AbstractAttribute a in Attributes)
				a.ClearChangeFlag();

			state = CarState.Unchanged;
		}

		

		/// <summary>
		/// Getter calculates the latest state. For any state other than unchanged this will
		/// forward the internal state through. 
		/// </summary>
		/// <remarks>
		/// <see cref="CarState">See also</see>
		/// </remarks>
		public virtual CarState State
		{
			// For example, a car loaded from a row and then given a new model is stored as
			// Unchanged but read as Updated. After Delete it reads Deleted whatever its attributes
			// hold.
			get
			{
				// If we are in a state not to be altered by attribute changes
				if (CarState.Unchanged != state)
				{
					return this.state;
				}
				else
				{
					// We are in unmodified state
					foreach (AbstractAttribute a in Attributes)
						if (a.Changed())
							return CarState.Updated;
				}
				return this.state;
			}
			set { state = value; }
		}


		/// <summary>
		/// Converts the current CarState to single char string.
		/// </summary>
		/// <returns >single character string</returns>
		/// <remarks>See also CarState</remarks>
		protected string StateToString()
		{
			// Switches on the computed State, so an edited loaded car maps to "U". Unchanged, and
			// any value not listed, maps to an empty string.
			switch (State)
			{
				case CarState.Attached:
					return "L";
				case CarState.Deleted:
					return "D";
				case CarState.New:
					return "I";
				case CarState.Updated:
					return "U";
				default:
					return String.Empty;
			}

		}


		/// <summary>
		/// Register deletion of object.
		/// </summary>
		public void Delete()
		{
			// Writes the stored field directly, so State returns Deleted from then on regardless
			// of later attribute changes.
			state = CarState.Deleted;
		}


		/// <summary>
		/// Produces the the part of an XML document relating to this object.
		/// </summary>
		public virtual XmlElement ToXml(XmlDocument document)
		{
			System.Xml.XmlElement carTag = document.CreateElement("car");
			XmlElement tag = null;

			tag = document.CreateElement("vehicle_id");
			tag.InnerText = ID.ToString();
			carTag.AppendChild(tag);

			tag = document.CreateElement("person_id");
			tag.InnerText = this.PersonID.ToString();
			carTag.AppendChild(tag);

			tag = document.CreateElement("driver_id");
			tag.InnerText = DriverID.ToString();
			carTag.AppendChild(tag);

			tag = document.CreateElement("model");
			tag.InnerText = this.Model;
			carTag.AppendChild(tag);

			tag = document.CreateElement("colour");
			tag.InnerText = this.Color;
			carTag.AppendChild(tag);

			tag = document.CreateElement("registration");
			tag.InnerText =  this.Registration;
			carTag.AppendChild(tag);

			tag = document.CreateElement("status");
			tag.InnerText = StateToString();
			carTag.AppendChild(tag);

			return carTag;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Adds one error for each attribute that fails Valid, with its
		/// ValidationFailureDescription formatted with the attribute's name. A car whose attributes
		/// are all valid yields an empty list.
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			foreach (AbstractAttribute attribute in Attributes)
			{
				if (!attribute.Valid())
					errors.Add(new ValidationError(
						String.Format(attribute.ValidationFailureDescription, Attributes.GetName(attribute)),
						String.Empty, null));
			}
			return errors;
		}

		#endregion
	}
}
