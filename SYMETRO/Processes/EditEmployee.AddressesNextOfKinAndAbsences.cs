/*
 * Turns the employee's pending changes to addresses, B2B records, absences, training and absence
 * certificates into XML parameter strings, and provides in-memory next-of-kin and meal-pattern
 * edits plus cached permission checks. Each get...XML method returns null when its data is
 * unchanged. Otherwise it creates a DatabaseXMLParameter, appends one object row per changed
 * entity, and calls XMLContent with a column list whose order must match the appended values
 * position by position. The methods share the instance fields employee, b2bOutEmployee and
 * matchingTelephonesProcess. The permission methods share the static fields initialised,
 * canCreateEmployee and canEditEmployee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;
using Cache = SYMETRO.Entities.Cache;
using Tier = SYMETRO.Entities.Tier;
using Tiers = SYMETRO.Entities.Tiers;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Class containing all logic to edit an Employee. When the process method is finished the employee data will be savedinto the database.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.None)]
    public sealed partial class EditEmployee : AbstractProcess
	{
        #region Private Methods
        /// <summary>
        /// Appends one row for a B2B qualification only when its State is not Unchanged. The two
        /// flag values are 1 or 0, depending on whether ExportState is
        /// CompletedProcessingWithErrors or CeasedProcessing. The award date goes in as null when
        /// its attribute is null, and the state goes in as the string from
        /// B2BEntityUtilities.ConvertStateToString. The 16 values must stay in the order of the
        /// column list the caller passes to XMLContent.
        /// </summary>
        private void buildB2BQualificationSaveXML(B2BQualification b2bqualification, DatabaseXMLParameter xmlParameter)
        {
            if (b2bqualification.State != B2BEntityStateEnum.Unchanged)
            {
                xmlParameter.AppendData(b2bqualification.ID,
                                        b2bqualification.Comment,
                                        b2bqualification.ExportState == B2BExportMessageStateEnum.CompletedProcessingWithErrors ? 1 : 0,
                                        b2bqualification.ExportState == B2BExportMessageStateEnum.CeasedProcessing ? 1 : 0,
                                        b2bqualification.ProcessingData.Title,
                                        b2bqualification.ProcessingData.LAClassification,
                                        b2bqualification.ProcessingData.Level,
                                        b2bqualification.ProcessingData.FirstSubject,
                                        b2bqualification.ProcessingData.SecondSubject,
                                        b2bqualification.ProcessingData.EmsId,
                                        b2bqualification.ProcessingData.ExternalId,
                                        b2bqualification.ProcessingData.ClassOfDegree,
                                        b2bqualification.ProcessingData.CountryOfOrigin,
                                        b2bqualification.ProcessingData.DateAwardedAttribute.IsNull ? null : (object)b2bqualification.ProcessingData.DateAwarded,
                                        b2bqualification.ProcessingData.Verified,
                                        B2BEntityUtilities.ConvertStateToString(b2bqualification.State));
            }
        }

        /// <summary>
        /// Concrete implementation of a single function in a B2BInspectAndMonitorChangesForAddress2_ order message. 
        /// Creates XML from B2B addresses.
        /// 
        /// </summary>
        /// <returns></returns>
        private string getMonitorChangesAddresssSaveXML()
        {
            // The collection-level state is checked first, so an untouched address collection
            // yields null instead of an XML document with no rows.
            if (b2bOutEmployee.Addresss.State == B2BEntityStateEnum.Unchanged)
            {
                return null;
            }
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            // Only addresses whose own State is not Unchanged reach buildB2BAddressSaveXML. That
            // method repeats the same check, so a row is added once per changed address.
            foreach (B2BAddress b2bAddress in b2bOutEmployee.Addresss)
            {
                if (b2bAddress.State != B2BEntityStateEnum.Unchanged)
                {
                    buildB2BAddressSaveXML(b2bAddress, xmlParameter);
                }
            }
            // These 17 column names line up one to one with the 17 values appended in
            // buildB2BAddressSaveXML. Adding or reordering a value there needs the same change
            // here.
            return xmlParameter.XMLContent(new string[] {"address_id",
                                                         "entity_status_id",
                                                         "comment",
                                                         "deleted",
                                                         "address_type",
                                                         "appartment",
                                                         "county",
                                                         "district",
                                                         "end_date",
                                                         "house_name",
                                                         "house_no",
                                                         "postcode",
                                                         "start_date",
                                                         "street",
                                                         "town",
                                                         "is_create_new",
                                                         "status" } );
        }


        /// <summary>
        /// Builds the B2B address save XML.
        /// </summary>
        /// <param name="b2bAddress">The b2b address.</param>
        /// <param name="xmlParameter">The XML parameter.</param>
        private void buildB2BAddressSaveXML(B2BAddress b2bAddress, DatabaseXMLParameter xmlParameter)
        {
            // The guard repeats the caller's filter, so calling this method with an unchanged
            // address appends nothing.
            if (b2bAddress.State != B2BEntityStateEnum.Unchanged)
            {
                // When IsCreatedNew is true, all eleven address detail values from address_type to
                // town are sent as null and is_create_new is 1. The row then carries only the id,
                // export state, comment, deleted flag, that flag and the status. Otherwise the
                // details come from ProcessingData, with start and end dates sent as null when
                // their attributes are null. deleted is 1 only when ExportState is
                // CompletedProcessingWithErrors.
                xmlParameter.AppendData(
                       b2bAddress.P7Id,  //address_id
                       (int)b2bAddress.ExportState,//entity_status_id
                       b2bAddress.Comment, //comment
                       b2bAddress.ExportState == B2BExportMessageStateEnum.CompletedProcessingWithErrors ? 1 : 0, //deleted
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.AddressType : null, //address_type
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.Apartment : null, //appartment
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.County : null, //county
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.District : null, //district
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.EndDateAttribute.IsNull ? null : (object)b2bAddress.ProcessingData.EndDate : null, //end_date
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.HouseName : null, //house_name
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.HouseNo : null, //house_no
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.PostCode : null, //postcode
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.StartDateAttribute.IsNull ? null : (object)b2bAddress.ProcessingData.StartDate : null, //start_date
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.Street : null, //street
                       ! b2bAddress.IsCreatedNew ? b2bAddress.ProcessingData.Town : null,  //town
                       b2bAddress.IsCreatedNew ? 1 : 0, //is_create_new
                       B2BEntityUtilities.ConvertStateToString(b2bAddress.State));  //status
            }
        }

        /// <summary>
        /// Uses Cohabitee and person changed address objects to generate XML. Proceeds to call relevant methods, which
        /// are responsible for building the XML.
        /// </summary>
        /// <returns></returns>
        private string getChangedAddresssXML()
        {
            // One parameter collects rows from two sources, cohabitee changes first and
            // home-address changes second. Both kinds are written against the 12-column list
            // returned below.
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (PersonAddress address in employee.Addresses)
            {
                foreach (Cohabitee coh in address.Cohabitees)
                {
                    // Cohabitees whose Status is Existing are skipped; every other residency
                    // status is considered for output.
                    if (coh.Status != ResidencyStatus.Existing)
                    {
                        // A cohabitee is written only when it has no end date or its start date is
                        // strictly earlier than its end date. For example, a cohabitee starting
                        // and ending on the same day is left out.
                        if (coh.EndDateAttribute.IsNull || (coh.StartDate < coh.EndDate))
                        {
                            buildCohabiteAddressXML(coh, xmlParameter); //Person Address Data
                        }
                    }
                }
            }
            // Only ChangedAddresses are examined. An address qualifies when its type code is "H"
            // now or was "H" before the edit, so an address changed onto or away from type "H" is
            // still written.
            foreach (PersonAddress address in employee.ChangedAddresses)
            {
                if ((address.AddressTypeAttribute.Value.Code == "H") || ((!address.AddressTypeAttribute.PreviousIsNull) && (address.AddressTypeAttribute.PreviousValue.Code == "H")))
                {
                    buildChangedAddressXML(address, xmlParameter);
                }
            }
            return xmlParameter.XMLContent(new string[] { "person_id", "address_id", "pre_end_date", "appartment", "county", "district", "house_name", "house_no", "postcode", "street", "town", "is_create_new" } );
        }

        /// <summary>
        /// Gets the person tier data.
        /// </summary>
        /// <param name="xmlParameter">The XML parameter.</param>
        /// <param name="personId">The person id.</param>
        /// <param name="tiers">The tiers.</param>
        /// <returns></returns>
        private string getPersonTierData(DatabaseXMLParameter xmlParameter, int personId, Tiers tiers)
        {
            buildChangedTierData(xmlParameter, personId, tiers);
            return xmlParameter.XMLContent(new string[] { "person_id", "base_group_id", "start_date", "end_date", "checked" } );
        }

        /// <summary>
        /// Builds the changed tier data.
        /// </summary>
        /// <param name="xmlParameter">The XmlParameter</param>
        /// <param name="personId">The person id.</param>
        /// <param name="tiers">The tiers.</param>
        private void buildChangedTierData(DatabaseXMLParameter xmlParameter, int personId, Tiers tiers)
        {
            object[] data = new object[3];
            foreach (Tier tier in tiers)
            {
                data[0] = personId;
                data[1] = tier.BaseGroupID;
                data[2] = DateTime.Now;
            }
        }
        /// <summary>
        /// Build the appends cohabitees into an XML parameter.
        /// </summary>
        /// <param name="coh">The coh.</param>
        /// <param name="xmlParameter">The XML parameter.</param>
        private void buildCohabiteAddressXML(Cohabitee coh, DatabaseXMLParameter xmlParameter)
        {   
            // Fills the 12 columns used by getChangedAddresssXML: person id, address id, and the
            // end date the cohabitee had before the edit (null when it had none). Eight nulls
            // follow for the address detail columns, and ResidenceId goes in the final position.
            xmlParameter.AppendData(coh.PersonID, coh.AddressId, 
                                    coh.EndDateAttribute.PreviousIsNull ? null : (object)coh.EndDateAttribute.PreviousValue, 
                                    null, null, null,
                                    null, null, null, null, null, coh.ResidenceId);
        }


        /// <summary>
        /// Build the changed address XML and appends it to a XML parameter
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="xmlParameter">The XML parameter.</param>
        private void buildChangedAddressXML(PersonAddress address, DatabaseXMLParameter xmlParameter)
        {
            // Writes the address as it was before the edit, taking each detail from its
            // attribute's PreviousValue. person_id, pre_end_date and the final column are left
            // null, giving the same 12 positions as a cohabitee row.
            xmlParameter.AppendData(null,
                                    address.ID, 
                                    null,
                                    address.ApartmentAttribute.PreviousValue,
                                    address.CountyAttribute.PreviousValue,
                                    address.DistrictAttribute.PreviousValue, 
                                    address.HouseNameAttribute.PreviousValue,
                                    address.HouseNumberAttribute.PreviousValue,
                                    address.PostcodeAttribute.PreviousValue,
                                    address.StreetAttribute.PreviousValue, 
                                    address.TownAttribute.PreviousValue, 
                                    null);
        }
        /// <summary>
        /// Returns null unless at least one suspension under any B2B contract has a State other
        /// than Unchanged. Otherwise it returns a 9-column XML string holding every changed
        /// suspension.
        /// </summary>
        private string getMonitorChangesB2BContractSuspensionSaveXML()
        {
            // The first pass only detects a change and leaves both loops at the first hit. The
            // second pass below builds the rows, so the contracts are walked twice when a change
            // exists.
            bool monitorB2BchangesNeeded = false;
            foreach (B2BContract contract in b2bOutEmployee.Contracts)
            {
                foreach (B2BContractSuspension b2bSuspension in contract.B2BContractSuspensions)
                {
                    if (b2bSuspension.State != B2BEntityStateEnum.Unchanged)
                    {
                        monitorB2BchangesNeeded = true;
                        break;
                    }
                }
                if (monitorB2BchangesNeeded)
                {
                    break;
                }
            }
            if (!monitorB2BchangesNeeded)
            {
                return null;
            }
            
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (B2BContract contract in b2bOutEmployee.Contracts)
            {
                foreach (B2BContractSuspension b2bSuspension in contract.B2BContractSuspensions)
                {
                    if (b2bSuspension.State != B2BEntityStateEnum.Unchanged)
                    {
                        buildMonitorChangesB2BSuspensionDataSaveXML(b2bSuspension, xmlParameter);
                    }
                }
            }
            // These 9 column names match the 9 values appended per suspension in
            // buildMonitorChangesB2BSuspensionDataSaveXML.
            return xmlParameter.XMLContent(new string[] { "b2b_suspension_id",
                                                     "p7_suspension_id",
                                                     "contract_id",
                                                     "contract_external_id",
                                                     "deleted",
                                                     "start_date",
                                                     "end_date",
                                                     "reason",
                                                     "status" });
        }

        /// <summary>
        /// Appends one row per changed suspension: both ids, the contract id and external id, and
        /// deleted as 1 only for ExportState CompletedProcessingWithErrors. Start and end dates go
        /// in as null when their attributes are null, followed by the reason and the state string.
        /// </summary>
        private void buildMonitorChangesB2BSuspensionDataSaveXML(B2BContractSuspension b2bSuspension, DatabaseXMLParameter xmlParameter)
        {
            if (b2bSuspension.State != B2BEntityStateEnum.Unchanged)
            {
                xmlParameter.AppendData(
                       b2bSuspension.ID,  //b2b suspension id
                       b2bSuspension.P7Id,//p7 suspension id
                       b2bSuspension.ContractId,//contract id,
                       b2bSuspension.ContractExternalId,//contract external id,
                       b2bSuspension.ExportState == B2BExportMessageStateEnum.CompletedProcessingWithErrors ? 1 : 0,//deleted
                       b2bSuspension.ProcessingData.StartDateAttribute.IsNull ? null : (object)b2bSuspension.ProcessingData.StartDate,//start_date
                       b2bSuspension.ProcessingData.EndDateAttribute.IsNull ? null : (object)b2bSuspension.ProcessingData.EndDate,//end_date
                       b2bSuspension.ProcessingData.Reason,
                       B2BEntityUtilities.ConvertStateToString(b2bSuspension.State));  //status
            }
        }
        /// <summary>
        /// Builds an XML string relating to an employees Absence
        /// </summary>
        /// <returns>an XML string in parameter format</returns>
        private string getCoverAbsenceSaveXML()
        {
            // Returns null when the absence collection is unchanged or the "Personnel_Full"
            // process is not available in Cache.
            if((employee.Absences.Status == EmployeeState.Unchanged) || !Cache.ProcessAvailable("Personnel_Full"))
                return null;
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            // All seven slots of this array are assigned on every iteration, so no value from a
            // previous absence carries into the next row.
            object []objList = new object[7];
            // Every absence in the collection is written here, unchanged ones included;
            // getAbsencesSaveXML, by contrast, filters on each absence's Status.
            foreach (Absence absence in employee.Absences.Value)
            {
                // absence id
                objList[0] = absence.AbsenceIdAttribute;
                // person id
                objList[1] = absence.PersonIdAttribute;
                // reason_id is always 0 here, and notes is always an empty string.
                objList[2] = 0;
                // The date and time parts are added into a single start_date value; end_date is
                // built the same way below.
                objList[3] = absence.StartDate + absence.StartTime;
                // An absence without an end date sends null for end_date.
                if (!absence.EndDateAttribute.IsNull)
                {
                    objList[4] = absence.EndDate + absence.EndTime;
                }
                else
                {
                    objList[4] = null;
                }
                // notes
                objList[5] = "";

                // entitystatus
                if (EmployeeUtilities.ConvertStateToString(absence.Status) ==  "I")                   
                {
                    objList[6] = "1";
                }
                else if(EmployeeUtilities.ConvertStateToString(absence.Status) ==  "D")                   
                {
                    objList[6] = "3";
                }
                else
                {
                    objList[6] = "2";
                }                

                xmlParameter.AppendData(objList);
            }

            return xmlParameter.XMLContent(new string[] 
			{
				"absence_id",
				"staff_id",
				"reason_id",
				"start_date",
				"end_date",
				"notes",
				"entity_status"
			});    
        }
        
        #endregion
        #region Public Methods
        /// <summary>
        /// Add the next of kin details for an employee. The data will not be saved to the database until the main process is called (AbstractProcess.Process())
        /// </summary>
        /// <param name="nok">The employees next of kin information</param>
        public void AddNextOfKin(NextOfKin nok)
        {
            // Assign copies the given values into the employee's existing NextOfKin object, and
            // the Add state marks it for insertion. Its telephones are then registered with
            // matchingTelephonesProcess.
            employee.NextOfKin.Assign(nok);
            employee.NextOfKin.State = NextOfKinState.Add;
            matchingTelephonesProcess.RegisterTelephoneCollection(employee.NextOfKin.Telephones);
        }

        /// <summary>
        /// Edits the details about an employees next of kin. The data will not be saved to the database until the main process is called (AbstractProcess.Process())
        /// </summary>
        /// <param name="nok">The employees next of kin information</param>
        public void EditNextOfKin(NextOfKin nok)
        {
            // Only the values and the Edit state change. Unlike AddNextOfKin, no telephones are
            // registered here.
            employee.NextOfKin.Assign(nok);
            employee.NextOfKin.State = NextOfKinState.Edit;
        }

        /// <summary>
        /// Deletes the current employees next of kin information
        /// </summary>
        public void DeleteNextOfKin()
        {
            // Replaces the next of kin with a new, empty object marked Delete.
            employee.NextOfKin = new NextOfKin();
            employee.NextOfKin.State = NextOfKinState.Delete;
            matchingTelephonesProcess.DeRegisterTelephoneCollection(employee.NextOfKin.Telephones);
        }

        /// <summary>
        /// Creates a new employee meal pattern that will follow on from this employees last pattern or today's date.
        /// </summary>
        /// <returns>A new Unsaved employee meal pattern</returns>
        public EmployeeMealPattern CreateNewEmployeeMealPattern()
        {
            EmployeeMealPattern newMealPattern = new EmployeeMealPattern();

            // The start date is the day after the greatest last-used date among existing patterns
            // when that date is today or later; otherwise it is today. For example, if today is
            // day 10 and the latest pattern is used until day 20, the new pattern starts on day
            // 21. If the latest date is day 5, or there is none, it starts on day 10.
            DateTime? lastDate = employee.MealPatterns.GreatestLastUsedDate;
            newMealPattern.StartDate = (lastDate.HasValue && lastDate.GetValueOrDefault() >= DateTime.Today) ? lastDate.Value.Date.AddDays(1d) : DateTime.Today;

            // The pattern covering the new start date, if any, supplies the type-specific values;
            // with none, type defaults are used. ClearChangeFlags runs after the copy in the first
            // branch but before the defaults in the second.
            AbstractUsableDateRange item = employee.MealPatterns.FindOnDate(newMealPattern.StartDate);
            if (item != null)
            {
                newMealPattern.AssignTypeSpecific(item);
                newMealPattern.ClearChangeFlags();
            }
            else
            {
                newMealPattern.ClearChangeFlags();
                newMealPattern.AssignTypeDefaults();
            }
            // The pattern is returned with Status New but is not added to employee.MealPatterns;
            // AddEmployeeMealPattern does that.
            newMealPattern.Status = StatusEnum.New;
            return newMealPattern;
        }

        /// <summary>
        /// Adds a new employee meal pattern. Will update any existing meal patterns as required.
        /// </summary>
        /// <param name="newMealPattern">the new meal pattern</param>
        /// <exception cref="ArgumentNullException">newMealPattern parameter is a null reference</exception>
        public void AddEmployeeMealPattern(EmployeeMealPattern newMealPattern)
        {
            if (newMealPattern == null)
                throw new ArgumentNullException("newMealPattern");
            string conflictReport;
            // Existing patterns are adjusted for the new one before it joins the collection. The
            // conflict report returned through the out parameter is not used.
            employee.MealPatterns.ConsequentialChangesAddUpdate(newMealPattern, EmployeeMealPattern.ENTITY_NAME, false, out conflictReport);
            employee.MealPatterns.Add(newMealPattern);

            // Sorting after Add places the new pattern among the existing ones by the collection's
            // own ordering.
            employee.MealPatterns.Sort();            
        }

        /// <summary>
        /// Modifies the details of an existing employee  meal pattern.
        /// Will update any existing meal patterns as required.
        /// </summary>
        /// <param name="existingMealPattern">the now modified instance of existing meal pattern.</param>
        /// <param name="newMealPattern">The new values, which will be applied to the existing meal pattern</param>
        /// <exception cref="ArgumentNullException">existingMealPattern or newMealPattern parameter is a null reference</exception>
        public void UpdateEmployeeMealPattern(EmployeeMealPattern existingMealPattern, EmployeeMealPattern newMealPattern)
        {
            if (existingMealPattern == null)
                throw new ArgumentNullException("existingMealPattern");
            if (newMealPattern == null)
                throw new ArgumentNullException("newMealPattern");
            string conflictReport;
            // Consequential changes are computed from newMealPattern before its values are copied
            // into existingMealPattern. The collection is re-sorted afterwards because the copied
            // values may change the order.
            employee.MealPatterns.ConsequentialChangesAddUpdate(newMealPattern, EmployeeMealPattern.ENTITY_NAME, false, out conflictReport);
            existingMealPattern.Assign(newMealPattern);

            employee.MealPatterns.Sort();
            // Only an Unchanged pattern moves to Updated. A New pattern stays New, and any other
            // status is left as it is.
            if (existingMealPattern.Status == StatusEnum.Unchanged)
            {
                existingMealPattern.Status = StatusEnum.Updated;
            }
        }

        /// <summary>
        /// Marks for deletion, an employee meal pattern. Will also update any existing meal patterns as required.
        /// </summary>
        /// <param name="existingMealPattern">the now modified instance of existing meal pattern to be deleted.</param>
        /// <exception cref="ArgumentNullException">existingMealPattern is a null reference</exception>
        public void DeleteEmployeeMealPattern(EmployeeMealPattern existingMealPattern)
        {
            if (existingMealPattern == null)
                throw new ArgumentNullException("existingMealPattern");

            // Validation code for Amendment facility
            if (((employee.EndDateAttribute.IsNull == false) && ((existingMealPattern.StartDateAttribute.IsNull == true) || (existingMealPattern.StartDate > employee.EndDate))) ||
                ((employee.StartDateAttribute.IsNull == false) && ((existingMealPattern.StartDateAttribute.IsNull == true) || (existingMealPattern.StartDate < employee.StartDate))))
            {
                // Set the attribute to readonly, so that the validation will not fail
                existingMealPattern.StartDateAttribute.ReadOnly = true;
            }

            // The end date gets the same treatment as the start date above. It becomes read-only
            // when the employee has an end date and the pattern's end date is missing or later
            // than it, or when the employee has a start date and the pattern's end date is missing
            // or earlier than it. For example, an employee ending on day 20 with a pattern ending
            // on day 25 makes the pattern's end date read-only.
            if (((employee.EndDateAttribute.IsNull == false) && ((existingMealPattern.EndDateAttribute.IsNull == true) || (existingMealPattern.EndDate > employee.EndDate))) ||
                ((employee.StartDateAttribute.IsNull == false) && ((existingMealPattern.EndDateAttribute.IsNull == true) || (existingMealPattern.EndDate < employee.StartDate))))
            {
                // Set the attribute to readonly, so that the validation will not fail
                existingMealPattern.EndDateAttribute.ReadOnly = true;
            }

            // Consequential changes to the other patterns run before this pattern's status changes
            // or it leaves the collection.
            employee.MealPatterns.ConsequentialChangesDelete(existingMealPattern, EmployeeMealPattern.ENTITY_NAME);
            // A pattern with Status New is removed from the collection outright; any other pattern
            // stays in it and is marked Deleted.
            if (existingMealPattern.Status == StatusEnum.New)
            {
                employee.MealPatterns.Remove(existingMealPattern);
            } 
            else
            {
                existingMealPattern.Status = StatusEnum.Deleted;
            }
        }

        #endregion
        #region Permissions

        /// <summary>
        /// Computes both permission flags and stores them in static fields shared by every
        /// EditEmployee instance. Editing needs a non-null, non-read-only "EditEmployee" permission
        /// and the "EditEmployee" process available. Creating needs all of that, plus update rights
        /// on the PersonnelSensitive, Personal and ReligionEthnicity information domains and the
        /// "AddEmployee" process available.
        /// </summary>
        static private void initialisePermission()
        {
            ProcessPermission processPermission = Cache.ProcessPermissions["EditEmployee"];
            bool editPermitted = processPermission != null &&
                                 !processPermission.ReadOnly &&
                                 Cache.ProcessAvailable("EditEmployee");
            bool copyToOtherIDsPermitted = Cache.ProcessAvailable("EditEmployee");

            canCreateEmployee = editPermitted &&
                                copyToOtherIDsPermitted &&
                                Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.PersonnelSensitive) &&
                                Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Personal) &&
                                Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.ReligionEthnicity) &&
                                Cache.ProcessAvailable("AddEmployee");

            bool editModePermitted = processPermission != null &&
                                     !processPermission.ReadOnly &&
                                     Cache.ProcessAvailable("EditEmployee");
            canEditEmployee = editModePermitted && copyToOtherIDsPermitted;
            // initialised is set only after both flags are assigned, and it is never reset here,
            // so the flags are computed once and later changes in Cache are not picked up.
            initialised = true;
        }
        /// <summary>
        /// Computes the permissions on first use, then returns the stored flag.
        /// </summary>
        static public bool CanCreateEmployee()
        {
            if (!initialised)
                initialisePermission();

            return canCreateEmployee;
        }
        /// <summary>
        /// Uses the same lazy initialisation as CanCreateEmployee and returns the stored edit flag.
        /// </summary>
        static public bool CanEditEmployee()
        {
            if (!initialised)
                initialisePermission();

            return canEditEmployee;
        }

        #endregion
		
		#region Private Methods
		/// <summary>
		/// Returns null when the training collection is unchanged; unlike the absence methods, this
		/// one does not check "Personnel_Full". Otherwise it writes one 8-value row per training
		/// whose Status is not Unchanged.
		/// </summary>
		private string getEmployeeTrainingSaveXML()
		{
            if (employee.Trainings.Status == EmployeeState.Unchanged)
                return null;
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach(EmployeeTraining training in employee.Trainings.Value)
			{
				if (training.Status != EmployeeState.Unchanged)
				{
					object []objList = new object[8];
					objList[0] = training.ID;
					objList[1] = training.TrainingCourseID;
					objList[2] = training.PersonId;
					// completed is sent as 1 or 0; status comes from StatusToString, and
					// RowVersion fills the last column.
					if ( training.Completed )
					{
						objList[3] = 1;
					}
					else
					{
						objList[3] = 0;
					}
					objList[4] = training.OtherCosts;
					objList[5] = training.Notes;
					objList[6] = training.StatusToString();
					objList[7] = training.RowVersion;
					xmlParameter.AppendData(objList);
				}
			}
			return xmlParameter.XMLContent(new string[] 
                {
                    "staff_training_id",
                    "training_course_id",
                    "person_id",
                    "completed",
                    "other_costs",
                    "notes",
                    "status",
                    "rowversion"
                });       
		}

		/// <summary>
		/// Returns null unless at least one training's absence collection has changed and the
		/// "Personnel_Full" process is available.
		/// </summary>
		private string getStaffTrainingAbsencesInXML()
		{
			bool changed = false;
			foreach(EmployeeTraining training in employee.Trainings.Value)
			{
				if (training.Absences.Status != EmployeeState.Unchanged)
				{
					changed = true;
					break;
				}
			}
			if (!changed || !Cache.ProcessAvailable("Personnel_Full") )
				return null;
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (EmployeeTraining training in employee.Trainings.Value)
            {
                // Absences are taken only from trainings that are themselves changed and not
                // deleted. Absences under an unchanged or deleted training are not written, even
                // if they changed.
                if ((training.Status != EmployeeState.Deleted) && (training.Status != EmployeeState.Unchanged))
                {
                    foreach (TrainingAbsence absence in training.Absences.Value)
                    {
                        if (absence.Status != EmployeeState.Unchanged)
                        {
                            // A new array per row means end_date stays null when there is no end
                            // date, and working_days_lost stays null for deleted absences.
                            object[] objList = new object[7];
                            objList[0] = absence.ID;
                            objList[1] = absence.TrainingCourseId;

                            // person_id comes from the parent training rather than from the
                            // absence.
                            objList[2] = training.PersonId;

                            objList[3] = absence.StartDate;
                            if (!absence.EndDateAttribute.IsNull)
                            {
                                objList[4] = absence.EndDate;
                            }
                            objList[5] = EmployeeUtilities.ConvertStateToString(absence.Status);
                            if (absence.Status != EmployeeState.Deleted)
                            {
                                objList[6] = absence.WorkingDaysLost; // = null for default                            
                            }
                            xmlParameter.AppendData(objList);
                        }
                    }
                }
            }

            return xmlParameter.XMLContent(new string[] 
			{
				"staff_training_absence_id",
				"staff_training_id",
				"person_id",
				"start_date",
				"end_date",
				"status",
				"working_days_lost",
			});    
		}

		private string getAbsencesSaveXML()
		{
            // Applies the same gate as getCoverAbsenceSaveXML, but only absences whose Status is
            // not Unchanged produce a row.
            if (employee.Absences.Status == EmployeeState.Unchanged || !Cache.ProcessAvailable("Personnel_Full"))
                return null;
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (Absence absence in employee.Absences.Value)
            {
                if (absence.Status != EmployeeState.Unchanged)
                {
                    // Slots that are never assigned stay null. For a deleted absence, only
                    // absence_id, status and payroll_absence_id (slots 0, 13 and 14) can carry
                    // values.
                    object[] objList = new object[15];

                    objList[0] = absence.AbsenceId;
                    if (absence.Status != EmployeeState.Deleted)
                    {
                        objList[1] = absence.StartDate + absence.StartTime;
                        if (!absence.EndDateAttribute.IsNull)
                        {
                            objList[2] = absence.EndDate + absence.EndTime;
                        }
                        // number of days is not saved when the record is flagged as deleted
                        objList[3] = absence.NumberOfDays;
                        objList[4] = absence.NumberOfHours;
                        objList[5] = absence.AbsenceType.IDAttribute.Value;

                        // The illness category, authorised pay rate and EMS id are written only
                        // when their attributes are not null; otherwise their columns stay null.
                        if (!absence.IllnessCategoryAttribute.IsNull)
                        {
                            objList[6] = absence.IllnessCategory.IDAttribute.Value;
                        }
                        // The three boolean flags are sent as 1 or 0.
                        objList[7] = absence.AnnualLeave ? 1 : 0;
                        objList[8] = absence.IndustrialInjury ? 1 : 0;
                        if (!absence.AuthoraisedPayRateAttribute.IsNull)
                        {
                            objList[9] = absence.AuthoraisedPayRateAttribute.Value.ID;
                        }
                        if (!absence.EmsIdAttribute.IsNull)
                        {
                            objList[10] = absence.EmsIdAttribute.Value;
                        }
                        objList[11] = absence.ExternalIdAttribute.Value;
                        objList[12] = absence.SSPExclusion ? 1 : 0;
                    }
                    objList[13] = EmployeeUtilities.ConvertStateToString(absence.Status);

                    // #14 payroll_absence_id
                    if (absence.AbsencePayrollReason != null)
                    {
                        // The payroll reason id is written whenever a reason is set, including on
                        // deleted rows.
                        objList[14] = absence.AbsencePayrollReason.IDAttribute.Value;
                    }

                    xmlParameter.AppendData(objList);
                }
            }

            return xmlParameter.XMLContent(new string[] 
			{
				"absence_id",
				"start_date",
				"end_date",
				"number_of_days",
				"number_of_hours",
				"absence_type_id",
				"illness_category_id",
				"annual_leave",
				"industrial_injury",
				"authorised_pay_rate_id",
				"ems_id",
				"external_id",
				"ssp_exclusion",
				"status",
				"payroll_absence_id"
			});    
		}

		
		/// <summary>
		/// Returns null unless some absence has a changed certificate collection and the
		/// "Personnel_Full" process is available.
		/// </summary>
		private string getAbsenceCertificatesInXML()
		{
			bool changed = false;
			foreach(Absence absence in employee.Absences.Value)
			{
				if (absence.AbsenceCertificates.Status != EmployeeState.Unchanged)
				{
					changed = true;
					break;
				}
			}
			if (!changed || !Cache.ProcessAvailable("Personnel_Full"))
				return null;
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (Absence absence in employee.Absences.Value)
            {
                // Certificates are gathered from every absence regardless of the absence's own
                // status. A row is written for each certificate whose Status is not Unchanged.
                foreach (AbsenceCertificate absenceCertificate in absence.AbsenceCertificates.Value)
                {
                    if (absenceCertificate.Status != EmployeeState.Unchanged)
                    {
                        // For a deleted certificate, only absence_certificate_id and status are
                        // filled; the other six slots stay null.
                        object[] objList = new object[8];
                        objList[0] = absenceCertificate.AbsenceCertificateId;
                        if (absenceCertificate.Status != EmployeeState.Deleted)
                        {
                            objList[1] = absenceCertificate.AbsenceId;
                            objList[2] = absenceCertificate.DateReceived;
                            objList[3] = absenceCertificate.DateSigned;
                            objList[4] = absenceCertificate.SignedBy;
                            // with the absence certificate having default lookup values,  there is no need to check if its null                                
                            objList[5] = absenceCertificate.SelfCertificationAttribute.Value.ID;
                            objList[6] = absenceCertificate.ReturnToWorkAttribute.Value.ID;
                        }
                        objList[7] = EmployeeUtilities.ConvertStateToString(absenceCertificate.Status);

                        xmlParameter.AppendData(objList);
                    }
                }
            }

            return xmlParameter.XMLContent(new string[] 
			{
				"absence_certificate_id",
				"absence_id",
				"date_received",
				"date_signed",
				"signed_by",
				"self_certification",
				"return_to_work",
				"status"
			});    
		}
		#endregion
	}
}
