using System.Collections;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Keeps telephone numbers that several people share (a family's home telephone) in step: a
	/// process registers the telephone lists it shows (the person's own and, say, their contacts'),
	/// and when the person's number changes, the other people's telephones with the old number are
	/// saved with the new one as well.
	/// </summary>
	public class MaintainOtherTelephones
	{
		private readonly object owningProcess;
		private readonly ArrayList telephoneCollections = new ArrayList();

		/// <summary>A matcher owned by the process that made it.</summary>
		public MaintainOtherTelephones(object owningProcess)
		{
			this.owningProcess = owningProcess;
		}

		/// <summary>The process that made the matcher.</summary>
		public object OwningProcess
		{
			get { return owningProcess; }
		}

		/// <summary>Adds a telephone list to those matched; a list already held is not added twice.</summary>
		public void RegisterTelephoneCollection(TelephoneCollection telephones)
		{
			if (telephones != null && !telephoneCollections.Contains(telephones))
			{
				telephoneCollections.Add(telephones);
			}
		}

		public void DeRegisterTelephoneCollection(TelephoneCollection telephones)
		{
			telephoneCollections.Remove(telephones);
		}

		/// <summary>
		/// The other people's telephones to change along with the process's own telephones: for
		/// each of these whose number was changed, every telephone of another person in the other
		/// registered lists that has the old number, with the new number (telephone_id, person_id,
		/// number).
		/// </summary>
		public string GetOtherPhonesSaveXML(object process, TelephoneCollection telephones)
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (Telephone telephone in telephones.Value)
			{
				string oldNumber = telephone.NumberAttribute.PreviousValue;
				if (!telephone.NumberAttribute.Changed() || string.IsNullOrEmpty(oldNumber))
				{
					continue;
				}
				foreach (TelephoneCollection others in telephoneCollections)
				{
					if (others == telephones)
					{
						continue;
					}
					foreach (Telephone other in others.Value)
					{
						if (other.PersonID != telephone.PersonID && sameNumber(other.NumberAttribute.Value, oldNumber))
						{
							parameter.AppendData(other.IDAttribute, other.PersonIDAttribute, telephone.NumberAttribute);
						}
					}
				}
			}
			return parameter.XMLContent("telephone_id", "person_id", "number");
		}

		/// <summary>Numbers match whatever spaces they are written with.</summary>
		private static bool sameNumber(string first, string second)
		{
			return first != null && second != null && first.Replace(" ", string.Empty) == second.Replace(" ", string.Empty);
		}
	}
}
