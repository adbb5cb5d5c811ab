namespace SYMETRO.Processes
{
	using SYMETRO.Entities;
    using System;
	using System.Data;
	using System.IO;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Text;
    
	/// <summary>
	/// Edit employee
	/// </summary>
	public sealed partial class EditEmployee : AbstractProcess
	{
		#region methods declaration

		private byte[] BitmapToBytes(Bitmap bitmap)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// RawFormat keeps the bitmap's own encoding, so the bytes returned are in the
				// format the image was loaded in, not a re-encoded one.
				bitmap.Save(ms, bitmap.RawFormat);

				using (BinaryReader br = new BinaryReader(ms))
				{
					// Save leaves the stream positioned at its end. Without rewinding, ReadBytes
					// would return an empty array.
					ms.Position = 0;

					// The length is cast to int, so the encoded image must fit in an int-sized
					// array.
					return br.ReadBytes((int)ms.Length);
				}
			}
		}

		/// <summary>
		/// This method is used to save documents from client to server
		/// </summary>
		/// <returns>true if save successfully, otherwise false</returns>
		private bool uploadDocumentsToServer()
		{
			return DocumentManagement.UploadDocuments(employee.Documents);
		}

		/// <summary>
		/// This method is used to upload documents from client to server
		/// </summary>
		/// <returns>true if file uploaded successfully, otherwise false</returns>
		private bool uploadMedicalNote()
		{
			bool isDocumentUploaded = true;
			string message = Cache.UserInterfaceLabel("Could not upload documents, save failed");

			// A failed medical-note upload shows an error status message. The general document
			// upload above only returns false and shows no message.
			isDocumentUploaded = DocumentManagement.UploadDocuments(employee.MedicalNotes.Documents);
			if (!isDocumentUploaded)
			{
				Cache.StatusMessage(message, UserMessageEventEnum.ErrorMessage);
			}
			
			return isDocumentUploaded;
		}

		/// <summary>
		/// Collects all employee's documents
		/// </summary>
		/// <returns>Documents all employee's documents</returns>
		public Documents CollectEmployeeDocuments()
		{
			//bring all employee documents together and upload to server
			Documents docsOnClient = new Documents();

			// Medical-note documents come before the employee's other documents in the combined
			// list.
			docsOnClient.AddRange(employee.MedicalNotes.Documents);
			docsOnClient.AddRange(employee.Documents);

			return docsOnClient;
		}

		/// <summary>
		/// NextOfKinSummary property to handle the display in Grid control
		/// </summary>
		public string NextOfKinSummary
		{
			get
			{ 
				StringBuilder sb = new StringBuilder();
				// NextOfKin, its residences and its telephones are dereferenced without checks, so
				// each must exist.
				sb.Append(Employee.NextOfKin.NextOfKinDisplayName + Environment.NewLine);
				PersonAddressCollection addresses = Employee.NextOfKin.Residencys.GetCurrentAddresses(DateTime.Today);
				// Only the first current address as of today is shown. The newline is added even
				// when there is none, so the summary keeps the same three-line shape.
				if(addresses.Count != 0)
					sb.Append(addresses[0].SingleLineAddress);
				sb.Append(Environment.NewLine);
				// The main phone's Number is read directly, so GetMainPhone must return an object.
				sb.Append(Employee.NextOfKin.Telephones.GetMainPhone().Number + Environment.NewLine);
				
				return sb.ToString(); 
			}
		}
		/// <summary>
		/// Checks whether any contract record is active:
		///  it is active or new, started and not ended yet, or
		///  it ended within the last 12 months.
		///
		///  If a contract is active, no contract was originally active and the outgoing
		///  base person is new, the entire person record is to be sent.
		/// </summary>
		/// <returns>true if the entire page data is to be sent, otherwise false</returns>
		private bool isSendAllEntity()
		{
			bool isContractsActive = false;	//determine whether at least one contract is active
			// A contract counts as active if it is Active or New, has a start date, and has no end
			// date or ends today or later. It also counts, in any state, if it ended within the
			// last 12 months up to today, both ends inclusive. The first match stops the loop.
			foreach (Contract contract in employee.Contracts.Value)
			{
				//Check if the contract is active here
				if ((contract.State == EmployeeState.Active || contract.State == EmployeeState.New) &&
					(!contract.ContractStartDateAttribute.IsNull && (contract.ContractEndDateAttribute.IsNull || contract.ContractEndDate >= DateTime.Now.Date)))
				{
					//The contract is started but not ended
						isContractsActive = true;
						break;
				}
				else if (!contract.ContractEndDateAttribute.IsNull)
				{ 
					//Check whether the contract is ended but not over last 12 months
					if (contract.ContractEndDate >= DateTime.Now.Date.AddMonths(-12) && contract.ContractEndDate <= DateTime.Now.Date) 
					{
						isContractsActive = true;
						break;
					}
				}
			}
			//It should be sent entire page updata
			if (isContractsActive && !this.isOriginContractsActive && this.b2bOutEmployee.BasePerson.State == B2BEntityStateEnum.New)
			{//when the B2bEmployee is the New state,it will send B2b 
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Records whether any contract counted as active before editing. isSendAllEntity compares
		/// its own result against this flag, so it must run before the contracts are changed.
		/// </summary>
		private void setFlagIsOriginContractsActive()
		{
			isOriginContractsActive = false;
			foreach (Contract contract in employee.Contracts.Value)
			{
				//Check if the contract is active here
				if (!contract.ContractStartDateAttribute.IsNull && (contract.ContractEndDateAttribute.IsNull || contract.ContractEndDate >= DateTime.Now.Date))
				{
					//The contract is started but not ended
					isOriginContractsActive = true;
					break;
				}
				else if (!contract.ContractEndDateAttribute.IsNull)
				{
					//Check whether the contract is ended but not over last 12 months
					if (contract.ContractEndDate >= DateTime.Now.Date.AddMonths(-12) && contract.ContractEndDate <= DateTime.Now.Date)
					{
						isOriginContractsActive = true;
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_validate_employee")]
		public bool validateEmployee()
		{
			bool res = false;

			// acquire output parameter
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			addCommandParameter (cmd, "@person_id", employee.PersonIDAttribute);
			// Dashes are stripped from the NI number before it is passed to the procedure. Replace
			// throws if NINumber is null.
			addCommandParameter (cmd, "@ni_number", employee.NINumber.Replace("-", ""));
			// Slashes are stripped from the teacher number in the same way, and a null
			// TeacherNumber also throws here.
			addCommandParameter (cmd, "@teacher_number", employee.TeacherNumber.Replace("/", ""));
			try
			{
				using (DatabaseTransaction tr = new DatabaseTransaction())
				{
					// The commit happens only when execution reports success. Otherwise the
					// transaction is disposed uncommitted and the method returns false.
					bool success = Cache.CurrentDatabase.ExecuteNoResult(cmd);
					if (success)
					{
						tr.Commit();
						res = true;
					}
				}
			}
			catch (DatabaseExceptionConcurrenceUpdate duc)
			{
				// A concurrency conflict is shown to the user rather than thrown, and the result
				// stays false.
				Cache.StatusMessage(duc.ErrorMessage, UserMessageEventEnum.ErrorMessage);
			}
			catch (Exception e)
			{
				throw e;
			}
			return res;
		}

		/// <summary>
		/// This method is used to get Absences which the given employee has
		/// </summary>
		/// <param name="includeTrainingEventAbsences">true if the absences whose TrainingEventAttached property value is true are included, otherwise false</param>
		/// <returns>Absences</returns>
		public Absences GetFilteredAbsences(bool includeTrainingEventAbsences)
		{
			// Null is returned, not an empty collection, when there is no employee or no absences,
			// so callers must check for null as well as for an empty result.
			if (employee == null)
			{
				return null;
			}
			if (employee.Absences == null)
			{
				return null;
			}
			Absences absences = new Absences(InformationDomainEnum.EmployeeAbsencesDomain);
			// Kept absences are the same objects as the employee's, added to a new collection in
			// the employee absences domain.
			foreach (Absence absence in employee.Absences.Value)
			{
				// When includeTrainingEventAbsences is false, absences attached to a training
				// event are dropped. When it is true, every absence is kept.
				if (includeTrainingEventAbsences || !absence.TrainingEventAttached)
				{
					absences.Add(absence);
				}
			}
			return absences;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_Get_DestinationCategeryID")]
		private int GetIDForContractDestinationCategoryCode(string categoryCode)
		{
			// The method returns 0 when no command is created, no table comes back or the table
			// has no rows.
			int result = 0;
			IDbCommand command = createDatabaseCommandFromAttribute();
			if (command != null)
			{
				command.CommandType = CommandType.StoredProcedure;
				addCommandParameter(command, "@code", categoryCode);

				DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables[0].Rows.Count > 0)
					{
						// Only the first row's ID column is read. int.Parse throws if that value
						// is not an integer.
						result = int.Parse(ds.Tables[0].Rows[0]["ID"].ToString());
					}
				}
			}

			return result;
		}

		public bool HasContractDestinationForCategory(string categoryCode)
		{
			bool result = false;

			// With no employee or no contracts the method returns false without calling the
			// database.
			if (Employee != null && Employee.Contracts != null && Employee.Contracts.Value.Count > 0)
			{
				result = Employee.Contracts.IsDestinationAvailable(GetIDForContractDestinationCategoryCode(categoryCode));
			}

			return result;
		}

		/// <summary>
		/// Get XML of XTier data in the outgoing B2BEmployee
		/// </summary>
		/// <returns>XML</returns>
		private String getXMLForTier()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			employee.BuildTierSaveXML(xmlParameter);
			// These names label the columns built by BuildTierSaveXML, in order.
			return xmlParameter.XMLContent(new string[] { "base_group_id", "person_id", "status" });
		}

		#region b2bouIncrementalUpdate gets XML for saving to database

		/// <summary>
		/// This method is used to form XML for saving B2BContract in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BContractsSaveXML()
		{
			//If the Incremental monitor is unchanged,it doesn't send anything
			if (this.b2bOutEmployee.Contracts.State == B2BEntityStateEnum.Unchanged)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			
			//go through b2bContracts to build xml
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//Add contract data to the xml
				if (b2bContract.State != B2BEntityStateEnum.Unchanged)
				{
					buildMonitorChangesB2BContractDataSaveXML(b2bContract, xmlParameter);
				}
			}
			// Each name labels the data slot at the same index, from contract_id at 0 to status at
			// 19. Reordering either side shifts values into the wrong columns.
			return xmlParameter.XMLContent(new string[] { "contract_id", "comment", "deleted", "unchanged", "contract_end_date", "contract_start_date", "contract_type", "ems_id", "external_id", "hours_per_week", "payroll_number", "post", "service_term_code", "superannuation", "termination_reason_code", "post_reason_code", "origin_code", "destination_code", "weeks_per_year", "status" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bContract 
		/// </summary>
		/// <param name="b2bContract">B2BContract</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildMonitorChangesB2BContractDataSaveXML(B2BContract b2bContract, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bContract.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[21];
				data[0] = b2bContract.ID;
				data[1] = b2bContract.Comment;
				// Deleted and Unchanged export states become 1 or 0 flags rather than being passed
				// as the enum.
				data[2] = (b2bContract.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[3] = (b2bContract.ExportState == B2BExportMessageStateEnum.Unchanged) ? 1 : 0;
				// Optional values with a null attribute leave their slot null instead of writing a
				// default date or number.
				if (!b2bContract.ProcessingData.ContractEndDateAttribute.IsNull)
				{
					data[4] = b2bContract.ProcessingData.ContractEndDate;
				}
				if (!b2bContract.ProcessingData.ContractStartDateAttribute.IsNull)
				{
					data[5] = b2bContract.ProcessingData.ContractStartDate;
				}
				data[6] = b2bContract.ProcessingData.ContractType;
				data[7] = b2bContract.ProcessingData.EmsId;
				data[8] = b2bContract.ProcessingData.ExternalId;
				if (!b2bContract.ProcessingData.HoursPerWeekAttribute.IsNull)
				{
					data[9] = b2bContract.ProcessingData.HoursPerWeek;
				}
				data[10] = b2bContract.ProcessingData.PayrollNumber;
				data[11] = b2bContract.ProcessingData.Post;
				data[12] = b2bContract.ProcessingData.ServiceTerm;
				data[13] = b2bContract.ProcessingData.Superannuation;
				data[14] = b2bContract.ProcessingData.TerminationReason;
				data[15] = b2bContract.ProcessingData.PostReason;
				data[16] = b2bContract.ProcessingData.Origin;
				data[17] = b2bContract.ProcessingData.Destination;
				if (!b2bContract.ProcessingData.WeeksPerYearAttribute.IsNull)
				{
					data[18] = b2bContract.ProcessingData.WeeksPerYear;
				}
				data[19] = B2BEntityUtilities.ConvertStateToString(b2bContract.State);
				xmlParameter.AppendData(data);

			}
		}

		/// <summary>
		/// This method is used to form XML for saving B2BScale in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BContractScalesSaveXML()
		{
			//check whether any item should be monitored
			bool hasItemToBeSent = false;
			// This first pass only detects whether any scale on any contract changed. Scales have
			// no group-level state, so an unchanged set returns null rather than an empty XML
			// document.
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bScales to build xml
				foreach (B2BScale b2bScale in b2bContract.B2BScales)
				{
					//Add scale data to the xml
					if (b2bScale.State != B2BEntityStateEnum.Unchanged)
					{
						hasItemToBeSent = true;
						break;
					}
				}

				// Breaking out of the inner loop alone would keep scanning the other contracts, so
				// the outer loop is stopped here too.
				if (hasItemToBeSent)
				{
					break;
				}
			}

			//if no item has ben changed, newed or deleted, just return nothing
			if (!hasItemToBeSent)
			{
				return null;
			}
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//if there is one item which has been changed, newed or deleted, build xml
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bScales to build xml
				foreach (B2BScale b2bScale in b2bContract.B2BScales)
				{
					//Add scale data to the xml
					if (b2bScale.State != B2BEntityStateEnum.Unchanged)
					{
						buildMonitorChangesB2BScaleDataSaveXML(b2bScale, xmlParameter);
					}
				}
			}
			// The names map in order to data indices 0 to 13. A scale carries its contract's ID
			// and external ID so it can be linked without the contract row.
			return xmlParameter.XMLContent(new string[] { "scale_id", "comment", "contract_id", "contract_external_id", "deleted", "ems_id", "end_date", "external_id", "point", "start_date", "code", "status", "salary_amount", "range_type" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bScale 
		/// </summary>
		/// <param name="b2bScale">B2BScale</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildMonitorChangesB2BScaleDataSaveXML(B2BScale b2bScale, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bScale.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[14];
				data[0] = b2bScale.ID;
				data[1] = b2bScale.Comment;
				data[2] = b2bScale.ContractId;
				data[3] = b2bScale.ContractExternalId;
				data[4] = (b2bScale.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[5] = b2bScale.ProcessingData.EmsId;
				if (!b2bScale.ProcessingData.EndDateAttribute.IsNull)
				{
					data[6] = b2bScale.ProcessingData.EndDate;
				}
				data[7] = b2bScale.ProcessingData.ExternalId;
				if (!b2bScale.ProcessingData.PointAttribute.IsNull)
				{
					data[8] = b2bScale.ProcessingData.Point;
				}
				if (!b2bScale.ProcessingData.StartDateAttribute.IsNull)
				{
					data[9] = b2bScale.ProcessingData.StartDate;
				}
				data[10] = b2bScale.ProcessingData.Code;
				data[11] = B2BEntityUtilities.ConvertStateToString(b2bScale.State);
				if (!b2bScale.ProcessingData.SalaryAmountAttribute.IsNull)
				{
					data[12] = b2bScale.ProcessingData.SalaryAmount;
				}
				// RangeType is a bool and is sent as 1 or 0.
				data[13] = b2bScale.RangeType ? 1 : 0;
				xmlParameter.AppendData(data);
			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BAllowance in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BContractAllowanceSaveXML()
		{
			//check whether any item should be monitored
			bool hasItemToBeSent = false;
			// The allowance pass follows the same two-step rule as scales: detect any change
			// first, then build, returning null when nothing changed.
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bAllowances to build xml
				foreach (B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
				{
					//Add Allowance data to the xml
					if (b2bAllowance.State != B2BEntityStateEnum.Unchanged)
					{
						hasItemToBeSent = true;
						break;
					}
				}

				if (hasItemToBeSent)
				{
					break;
				}
			}

			//if no item has ben changed, newed or deleted, just return nothing
			if (!hasItemToBeSent)
			{
				return null;
			}
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//if there is one item which has been changed, newed or deleted, build xml
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bAllowances to build xml
				foreach (B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
				{
					//Add Allowance data to the xml
					if (b2bAllowance.State != B2BEntityStateEnum.Unchanged)
					{
						buildMonitorChangesB2BAllowanceDataSaveXML(b2bAllowance, xmlParameter);
					}
				}
			}
			// The names map in order to data indices 0 to 13. Amount, end date, pay factor and
			// start date stay null when unset.
			return xmlParameter.XMLContent(new string[] { "allowance_id", "comment", "contract_id", "contract_external_id", "deleted", "ems_id", "amount", "code", "end_date", "external_id", "pay_factor", "start_date", "type", "status" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bAllowance 
		/// </summary>
		/// <param name="b2bAllowance">B2BAllowance</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildMonitorChangesB2BAllowanceDataSaveXML(B2BAllowance b2bAllowance, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bAllowance.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[14];
				data[0] = b2bAllowance.ID;
				data[1] = b2bAllowance.Comment;
				data[2] = b2bAllowance.ContractId;
				data[3] = b2bAllowance.ContractExternalId;
				data[4] = (b2bAllowance.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[5] = b2bAllowance.ProcessingData.EmsId;
				if (!b2bAllowance.ProcessingData.AmountAttribute.IsNull)
				{
					data[6] = b2bAllowance.ProcessingData.Amount;
				}
				data[7] = b2bAllowance.ProcessingData.Code;
				if (!b2bAllowance.ProcessingData.EndDateAttribute.IsNull)
				{
					data[8] = b2bAllowance.ProcessingData.EndDate;
				}
				data[9] = b2bAllowance.ProcessingData.ExternalId;
				if (!b2bAllowance.ProcessingData.PayFactorAttribute.IsNull)
				{
					data[10] = b2bAllowance.ProcessingData.PayFactor;
				}
				if (!b2bAllowance.ProcessingData.StartDateAttribute.IsNull)
				{
					data[11] = b2bAllowance.ProcessingData.StartDate;
				}
				data[12] = b2bAllowance.ProcessingData.Type;
				data[13] = B2BEntityUtilities.ConvertStateToString(b2bAllowance.State);
				xmlParameter.AppendData(data);
			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BRole in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BContractRolesSaveXML()
		{
			//check whether any item should be monitored
			bool hasItemToBeSent = false;
			// The role pass follows the same two-step rule: null when no role on any contract has
			// changed.
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bRoles to build xml
				foreach (B2BRole b2bRole in b2bContract.B2BRoles)
				{
					//Add Role data to the xml
					if (b2bRole.State != B2BEntityStateEnum.Unchanged)
					{
						hasItemToBeSent = true;
						break;
					}
				}

				if (hasItemToBeSent)
				{
					break;
				}
			}

			//if no item has ben changed, newed or deleted, just return nothing
			if (!hasItemToBeSent)
			{
				return null;
			}
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//if there is one item which has been changed, newed or deleted, build xml
			foreach (B2BContract b2bContract in b2bOutEmployee.Contracts)
			{
				//go through b2bRoles to build xml
				foreach (B2BRole b2bRole in b2bContract.B2BRoles)
				{
					//Add Role data to the xml
					if (b2bRole.State != B2BEntityStateEnum.Unchanged)
					{
						buildMonitorChangesB2BRoleDataSaveXML(b2bRole, xmlParameter);
					}
				}
			}
			// The names map in order to data indices 0 to 10.
			return xmlParameter.XMLContent(new string[] { "role_id", "comment", "contract_id", "contract_external_id", "deleted", "ems_id", "end_date", "external_id", "start_date", "code", "status" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bRole 
		/// </summary>
		/// <param name="b2bRole">B2BRole</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildMonitorChangesB2BRoleDataSaveXML(B2BRole b2bRole, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bRole.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[11];
				data[0] = b2bRole.ID;
				data[1] = b2bRole.Comment;
				data[2] = b2bRole.ContractId;
				data[3] = b2bRole.ContractExternalId;
				data[4] = (b2bRole.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[5] = b2bRole.ProcessingData.EmsId;
				if (!b2bRole.ProcessingData.EndDateAttribute.IsNull)
				{
					data[6] = b2bRole.ProcessingData.EndDate;
				}
				data[7] = b2bRole.ProcessingData.ExternalId;
				if (!b2bRole.ProcessingData.StartDateAttribute.IsNull)
				{
					data[8] = b2bRole.ProcessingData.StartDate;
				}
				data[9] = b2bRole.ProcessingData.Code;
				data[10] = B2BEntityUtilities.ConvertStateToString(b2bRole.State);
				xmlParameter.AppendData(data);
			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BPreviousName in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesPreviousNamesSaveXML()
		{
			//If the Incremental monitor is unchanged,it doesn't send anything
			if (this.b2bOutEmployee.PreviousNames.State == B2BEntityStateEnum.Unchanged)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//go through b2bPreviousNames to build xml
			foreach (B2BPreviousName b2bPreviousName in b2bOutEmployee.PreviousNames)
			{
				//Add previous name data to the xml
				if (b2bPreviousName.State != B2BEntityStateEnum.Unchanged)
				{
					buildB2BPreviousNameSaveXML(b2bPreviousName, xmlParameter);
				}
			}
			// The names map in order to data indices 0 to 10.
			return xmlParameter.XMLContent(new string[] { "previous_name_id", "entity_status_id", "comment", "deleted", "chosen_forename", "chosen_surname", "date_changed", "legal_forename", "legal_surname", "midname", "status" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bPreviousName 
		/// </summary>
		/// <param name="b2bPreviousName">B2BPreviousName</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildB2BPreviousNameSaveXML(B2BPreviousName b2bPreviousName, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bPreviousName.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[11];
				data[0] = b2bPreviousName.ID;
				// The export state is sent as its numeric enum value under entity_status_id,
				// alongside the separate deleted flag.
				data[1] = (int)b2bPreviousName.ExportState;
				data[2] = b2bPreviousName.Comment;
				data[3] = (b2bPreviousName.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[4] = b2bPreviousName.ProcessingData.ChosenForename;
				data[5] = b2bPreviousName.ProcessingData.ChosenSurname;
				if (!b2bPreviousName.ProcessingData.DateChangedAttribute.IsNull)
				{
					data[6] = b2bPreviousName.ProcessingData.DateChanged;
				}
				data[7] = b2bPreviousName.ProcessingData.LegalForename;
				data[8] = b2bPreviousName.ProcessingData.LegalSurname;
				data[9] = b2bPreviousName.ProcessingData.MiddleName;
				data[10] = B2BEntityUtilities.ConvertStateToString(b2bPreviousName.State);
				xmlParameter.AppendData(data);

			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BTelephone in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesTelephonesSaveXML()
		{
			//If the Incremental monitor is unchanged,it doesn't send anything
			if (this.b2bOutEmployee.Telephones.State == B2BEntityStateEnum.Unchanged)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//go through b2bTelephones to build xml
			foreach (B2BTelephone b2bTelephone in b2bOutEmployee.Telephones)
			{
				//Add telephone data to the xml
				if (b2bTelephone.State != B2BEntityStateEnum.Unchanged)
				{
					buildB2BTelephoneSaveXML(b2bTelephone, xmlParameter);
				}
			}
			// The names map in order to data indices 0 to 7, with the export state again numeric
			// at index 1.
			return xmlParameter.XMLContent(new string[] { "telephone_id", "entity_status_id", "comment", "deleted", "device", "location", "phone_number", "status" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bTelephone 
		/// </summary>
		/// <param name="b2bTelephone">B2BTelephone</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildB2BTelephoneSaveXML(B2BTelephone b2bTelephone, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2bTelephone.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[8];
				data[0] = b2bTelephone.ID;
				data[1] = (int)b2bTelephone.ExportState;
				data[2] = b2bTelephone.Comment;
				data[3] = (b2bTelephone.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[4] = b2bTelephone.ProcessingData.Device;
				data[5] = b2bTelephone.ProcessingData.Location;
				data[6] = b2bTelephone.ProcessingData.PhoneNumber;
				data[7] = B2BEntityUtilities.ConvertStateToString(b2bTelephone.State);
				xmlParameter.AppendData(data);

			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BAbsence in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BAbsencesSaveXML()
		{
			//If the Incremental monitor is unchanged,it doesn't send anything
			if (this.B2BOutEmployee.Absences.State == B2BEntityStateEnum.Unchanged)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//go through b2bAbsences to build xml
			foreach (B2BAbsence b2bAbsence in B2BOutEmployee.Absences)
			{
				//Add absence data to the xml
				if (b2bAbsence.State != B2BEntityStateEnum.Unchanged)
				{
					buildB2BAbsenceSaveXML(b2bAbsence, xmlParameter);
				}
			}
			return xmlParameter.XMLContent(new string[] { "absence_id", "comment", "deleted", "unchanged", "start_date", "start_time", "end_date", "end_time", "absence_type_code", "ems_id", "external_id", "illness_category_code", "pay_rate", "days_absent", "hours_absent", "industrial_injury", "ssp_exclusion", "status", "person_id" });
		}

		/// <summary>
		/// This method is to build xml data with specified b2bAbsence 
		/// </summary>
		/// <param name="b2babsence">B2BAbsence</param>
		/// <param name="xmlParameter">DatabaseXMLParameter</param>
		private void buildB2BAbsenceSaveXML(B2BAbsence b2babsence, DatabaseXMLParameter xmlParameter)
		{
			//Add record data to the xml which its tate is not unchanged 
			if (b2babsence.State != B2BEntityStateEnum.Unchanged)
			{
				object[] data = new object[21];
				data[0] = b2babsence.ID;
				data[1] = b2babsence.Comment;
				data[2] = (b2babsence.ExportState == B2BExportMessageStateEnum.Deleted) ? 1 : 0;
				data[3] = (b2babsence.ExportState == B2BExportMessageStateEnum.Unchanged) ? 1 : 0;
				// The absence builder passes attribute objects rather than plain values for most
				// fields. Days and hours absent are still skipped when their attribute is null.
				data[4] = b2babsence.ProcessingData.StartDateAttribute;
				data[5] = b2babsence.ProcessingData.StartTimeAttribute;
				data[6] = b2babsence.ProcessingData.EndDateAttribute;
				data[7] = b2babsence.ProcessingData.EndTimeAttribute;
				data[8] = b2babsence.ProcessingData.AbsenceTypeAttribute;
				data[9] = b2babsence.ProcessingData.EmsIdAttribute;
				data[10] = b2babsence.ProcessingData.ExternalId;
				data[11] = b2babsence.ProcessingData.IllnessCategoryAttribute;
				data[12] = b2babsence.ProcessingData.PayRateAttribute;
				if (!b2babsence.ProcessingData.DaysAbsentAttribute.IsNull)
				{
					data[13] = b2babsence.ProcessingData.DaysAbsentAttribute;
				}
				if (!b2babsence.ProcessingData.HoursAbsentAttribute.IsNull)
				{
					data[14] = b2babsence.ProcessingData.HoursAbsentAttribute;
				}
				data[15] = b2babsence.ProcessingData.IndustrialInjuryAttribute;
				data[16] = b2babsence.ProcessingData.SspExclusionAttribute;
				data[17] = B2BEntityUtilities.ConvertStateToString(b2babsence.State);
				// person_id comes from the edited employee, not from the outgoing absence, so
				// every row carries the same person.
				data[18] = this.employee.PersonID;
				xmlParameter.AppendData(data);

			}
		}


		/// <summary>
		/// This method is used to form XML for saving B2BQualification in b2bouIncrementalUpdate
		/// </summary>
		/// <returns>XML</returns>
		private String getMonitorChangesB2BQualificationsSaveXML()
		{
			//If the Incremental monitor is unchanged,it doesn't send anything
			if (this.B2BOutEmployee.Qualifications.State == B2BEntityStateEnum.Unchanged)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			//go through b2bQualifications to build xml
			foreach (B2BQualification b2bQualification in B2BOutEmployee.Qualifications)
			{
				//Add qualification data to the xml
				if (b2bQualification.State != B2BEntityStateEnum.Unchanged)
				{
					buildB2BQualificationSaveXML(b2bQualification, xmlParameter);
				}
			}
			return xmlParameter.XMLContent(new string[] { "qualification_id", "comment", "deleted", "unchanged", "title", "qualification_code", "level_code", "first_subject", "second_subject", "ems_id", "external_id", "class_of_degree", "country_of_origin", "date_awarded", "verified", "status" });
		}

		#endregion
		#endregion methods declaration
	}
}
