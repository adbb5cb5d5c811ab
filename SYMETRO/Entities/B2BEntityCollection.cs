/*
 * Gives every typed list of an employee's B2B records a common base built on CollectionBase, with
 * subclasses adding a typed Add and indexer over the shared inner List. The base answers questions
 * about the whole list by scanning each record and stopping at the first hit: whether any has
 * changed, whether any is flagged to copy its payroll data from the employee, and whether any
 * incoming or outgoing record was acted on. GetCopyXML turns the flagged records into one XML
 * parameter, and each subclass chooses the column name and the value per record through a
 * CopyValue delegate. B2BContracts also flattens the scales, allowances, roles and suspensions of
 * all its contracts, so the same checks and XML apply to those child records.
 */
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The B2B records of one kind that an employee has.
	/// </summary>
	public abstract class B2BEntityCollection : CollectionBase
	{
		/// <summary>
		/// Chooses what GetCopyXML writes for one record, such as its P7IdAttribute or its
		/// ExternalId.
		/// </summary>
		protected delegate object CopyValue(BaseB2BEntity entity);

		/// <summary>
		/// Protected so that outside callers add records through the typed Add of each subclass,
		/// which forwards here.
		/// </summary>
		protected int Add(BaseB2BEntity entity)
		{
			return List.Add(entity);
		}

		/// <summary>Unchanged while every record is unchanged (or there is none), else Updated.</summary>
		public B2BEntityStateEnum State
		{
			// Any state other than Unchanged counts, so a list holding one Unchanged and one
			// Deleted record reports Updated, and an empty list reports Unchanged.
			get
			{
				foreach (BaseB2BEntity entity in List)
				{
					if (entity.State != B2BEntityStateEnum.Unchanged)
					{
						return B2BEntityStateEnum.Updated;
					}
				}
				return B2BEntityStateEnum.Unchanged;
			}
		}

		/// <summary>Whether the payroll data of any record is to be copied from the employee's own.</summary>
		public bool CopyProcessingDataFromEmp
		{
			get
			{
				foreach (BaseB2BEntity entity in List)
				{
					if (entity.CopyProcessingDataFromEmp)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Whether the user acted on any incoming record.</summary>
		public bool SuspenseChanged()
		{
			foreach (BaseB2BEntity entity in List)
			{
				if (entity.SuspenseChanged())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Whether the user acted on any outgoing record or changed its comment.</summary>
		public bool ExportChanged()
		{
			foreach (BaseB2BEntity entity in List)
			{
				if (entity.ExportChanged())
				{
					return true;
				}
			}
			return false;
		}

		public void ClearChangeFlags()
		{
			foreach (BaseB2BEntity entity in List)
			{
				entity.ClearChangeFlags();
			}
		}

		/// <summary>
		/// The XML of the records whose payroll data is to be copied from the employee's own, one row
		/// each with the value given under the column named; null when there is none.
		/// </summary>
		protected static string GetCopyXML(IEnumerable entities, string column, CopyValue value)
		{
			// Stays null until the first flagged record is found, so a list with no flagged record
			// yields null rather than empty XML.
			DatabaseXMLParameter xmlParameter = null;
			foreach (BaseB2BEntity entity in entities)
			{
				if (entity.CopyProcessingDataFromEmp)
				{
					if (xmlParameter == null)
					{
						xmlParameter = new DatabaseXMLParameter();
					}
					xmlParameter.AppendData(value(entity));
				}
			}
			// For example, three addresses with only the second flagged give XML with one
			// address_id row, and none flagged gives null.
			return xmlParameter == null ? null : xmlParameter.XMLContent(column);
		}
	}

	public class B2BAddresss : B2BEntityCollection
	{
		public int Add(B2BAddress address)
		{
			return base.Add(address);
		}

		public B2BAddress this[int index]
		{
			get { return (B2BAddress)List[index]; }
		}

		/// <summary>The local addresses to copy into the payroll data.</summary>
		public string GetCopyAddressIDsXML()
		{
			// Each flagged address contributes its P7IdAttribute under the address_id column.
			return GetCopyXML(List, "address_id", delegate(BaseB2BEntity entity) { return entity.P7IdAttribute; });
		}
	}

	public class B2BPreviousNames : B2BEntityCollection
	{
		public int Add(B2BPreviousName previousName)
		{
			return base.Add(previousName);
		}

		public B2BPreviousName this[int index]
		{
			get { return (B2BPreviousName)List[index]; }
		}

		public string GetCopyPreviousNameIDsXML()
		{
			return GetCopyXML(List, "previous_name_id", delegate(BaseB2BEntity entity) { return entity.P7IdAttribute; });
		}
	}

	public class B2BTelephones : B2BEntityCollection
	{
		public int Add(B2BTelephone telephone)
		{
			return base.Add(telephone);
		}

		public B2BTelephone this[int index]
		{
			get { return (B2BTelephone)List[index]; }
		}

		public string GetCopyTelephoneIDsXML()
		{
			return GetCopyXML(List, "telephone_id", delegate(BaseB2BEntity entity) { return entity.P7IdAttribute; });
		}
	}

	public class B2BAbsences : B2BEntityCollection
	{
		public int Add(B2BAbsence absence)
		{
			return base.Add(absence);
		}

		public B2BAbsence this[int index]
		{
			get { return (B2BAbsence)List[index]; }
		}

		public string GetCopyAbsenceExternalIDsXML()
		{
			// The cast relies on the list holding only B2BAbsence records, as its typed Add
			// accepts; absences are keyed by ExternalId rather than P7IdAttribute.
			return GetCopyXML(List, "external_id", delegate(BaseB2BEntity entity) { return ((B2BAbsence)entity).ProcessingData.ExternalId; });
		}
	}

	public class B2BQualifications : B2BEntityCollection
	{
		public int Add(B2BQualification qualification)
		{
			return base.Add(qualification);
		}

		public B2BQualification this[int index]
		{
			get { return (B2BQualification)List[index]; }
		}

		public string GetCopyQualificationExternalIDsXML()
		{
			return GetCopyXML(List, "external_id", delegate(BaseB2BEntity entity) { return ((B2BQualification)entity).ProcessingData.ExternalId; });
		}
	}

	public class B2BContracts : B2BEntityCollection
	{
		public int Add(B2BContract contract)
		{
			return base.Add(contract);
		}

		public B2BContract this[int index]
		{
			get { return (B2BContract)List[index]; }
		}

		/// <summary>The contract with this ID, or null.</summary>
		public B2BContract ItemByID(int id)
		{
			// Linear scan in list order, so if two contracts share an ID, the one added first is
			// returned.
			foreach (B2BContract contract in List)
			{
				if (contract.ID == id)
				{
					return contract;
				}
			}
			return null;
		}

		public bool CopyScaleProcessingDataFromEmp
		{
			// True when any scale of any contract is flagged; with no contracts or no scales the
			// answer is false.
			get { return copyWanted(scales()); }
		}

		public bool CopyAllowanceProcessingDataFromEmp
		{
			get { return copyWanted(allowances()); }
		}

		public bool CopyRoleProcessingDataFromEmp
		{
			get { return copyWanted(roles()); }
		}

		public bool CopySuspensionProcessingDataFromEmp
		{
			get { return copyWanted(suspensions()); }
		}

		public string GetCopyContractExternalIDsXML()
		{
			return GetCopyXML(List, "external_id", delegate(BaseB2BEntity entity) { return ((B2BContract)entity).ProcessingData.ExternalId; });
		}

		public string GetCopyContractScaleExternalIDsXML()
		{
			// Works over the scales of all contracts at once, so the XML mixes rows from every
			// contract.
			return GetCopyXML(scales(), "external_id", delegate(BaseB2BEntity entity) { return ((B2BScale)entity).ProcessingData.ExternalId; });
		}

		public string GetCopyContractAllowanceExternalIDsXML()
		{
			return GetCopyXML(allowances(), "external_id", delegate(BaseB2BEntity entity) { return ((B2BAllowance)entity).ProcessingData.ExternalId; });
		}

		public string GetCopyContractRoleExternalIDsXML()
		{
			return GetCopyXML(roles(), "external_id", delegate(BaseB2BEntity entity) { return ((B2BRole)entity).ProcessingData.ExternalId; });
		}

		public string GetCopyContractSuspensionIDsXML()
		{
			// Unlike the other contract children, suspensions are written by P7IdAttribute under
			// suspension_id.
			return GetCopyXML(suspensions(), "suspension_id", delegate(BaseB2BEntity entity) { return entity.P7IdAttribute; });
		}

		private ArrayList scales()
		{
			// A fresh list is built on every call, so adding to it does not change any contract.
			ArrayList all = new ArrayList();
			foreach (B2BContract contract in List)
			{
				all.AddRange(contract.B2BScales);
			}
			return all;
		}

		private ArrayList allowances()
		{
			ArrayList all = new ArrayList();
			foreach (B2BContract contract in List)
			{
				all.AddRange(contract.B2BAllowances);
			}
			return all;
		}

		private ArrayList roles()
		{
			ArrayList all = new ArrayList();
			foreach (B2BContract contract in List)
			{
				all.AddRange(contract.B2BRoles);
			}
			return all;
		}

		private ArrayList suspensions()
		{
			ArrayList all = new ArrayList();
			foreach (B2BContract contract in List)
			{
				all.AddRange(contract.B2BContractSuspensions);
			}
			return all;
		}

		/// <summary>
		/// Same scan as CopyProcessingDataFromEmp, but over a flattened list rather than this
		/// collection.
		/// </summary>
		private static bool copyWanted(ArrayList entities)
		{
			foreach (BaseB2BEntity entity in entities)
			{
				if (entity.CopyProcessingDataFromEmp)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The typed child lists below have no copy XML of their own; their flagged records reach the
	/// XML through B2BContracts.
	/// </summary>
	public class B2BScales : B2BEntityCollection
	{
		public int Add(B2BScale scale)
		{
			return base.Add(scale);
		}

		public B2BScale this[int index]
		{
			get { return (B2BScale)List[index]; }
		}
	}

	public class B2BAllowances : B2BEntityCollection
	{
		public int Add(B2BAllowance allowance)
		{
			return base.Add(allowance);
		}

		public B2BAllowance this[int index]
		{
			get { return (B2BAllowance)List[index]; }
		}
	}

	public class B2BRoles : B2BEntityCollection
	{
		public int Add(B2BRole role)
		{
			return base.Add(role);
		}

		public B2BRole this[int index]
		{
			get { return (B2BRole)List[index]; }
		}
	}

	public class B2BContractSuspensions : B2BEntityCollection
	{
		public int Add(B2BContractSuspension suspension)
		{
			return base.Add(suspension);
		}

		public B2BContractSuspension this[int index]
		{
			get { return (B2BContractSuspension)List[index]; }
		}
	}
}
