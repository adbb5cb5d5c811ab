/*
 * Holds the settings for one bulk change to student fees and applies that change to a chosen set
 * of students. The settings are an action, an old and a new charge code, an amount and how it is
 * applied, a charge description and date, and four bill-status flags. Valid checks the settings
 * and fills Errors. Save runs one stored procedure that receives the students as XML and returns
 * result tables and a count of updated students. It then recalculates charges and discounts for
 * the students those tables name, and SaveRecalculated writes the resulting bill lines and resets
 * both student lists.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using System.Data;
using System.Data.Common;


namespace SYMETRO.Processes 
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLISHED)]
	public sealed class FeesGlobalUpdateDetail : ProcessBase, IValidateable 
	{
		/// <summary>
		/// Both charge codes choose from FeesCache.GetChargeCodes. In Save an unset code is sent as
		/// 0, and most recalculation and validation branches depend on whether it is set.
		/// </summary>
		private EntityAttribute oldChargeCode = new EntityAttribute(InformationDomainEnum.NotSet, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeCodes));
		private EntityAttribute newChargeCode = new EntityAttribute(InformationDomainEnum.NotSet, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeCodes));

		private FeesStudentSummarys students = new FeesStudentSummarys();
		/// <summary>
		/// Filled by Save with the selected students that result table 2 names. Only these students
		/// are recalculated and written back.
		/// </summary>
		private FeesStudentSummarys studentsForCalculations = new FeesStudentSummarys();
		private ValidationErrors errors = new ValidationErrors();
		/// <summary>
		/// Replaced by the result of each Save. Save reads tables at index 2 through 5, so the
		/// stored procedure must return at least six tables.
		/// </summary>
		private DataSet chargeDataset = new DataSet();
		private EntityAttribute action = new EntityAttribute(InformationDomainEnum.NotSet,new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetGlobalUpdateActionTypes));
		private EntityAttribute amountUpdateType = new EntityAttribute(InformationDomainEnum.NotSet,new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetGlobalUpdateTypes));
		/// <summary>
		/// Limited to 0 through 9999999.99 with two decimals. For the percentage update types it is
		/// also sent as the percentage.
		/// </summary>
		private DoubleAttribute amount = new DoubleAttribute(0,9999999.99D,2,InformationDomainEnum.NotSet);
		/// <summary>
		/// The four bill flags start true in the constructor. Valid needs at least one of main or
		/// interim and at least one of current or outstanding.
		/// </summary>
		private BoolAttribute interimBill = new BoolAttribute (InformationDomainEnum.NotSet);
		private BoolAttribute mainBill = new BoolAttribute (InformationDomainEnum.NotSet);		
		private BoolAttribute currentBill = new BoolAttribute(InformationDomainEnum.NotSet);		
		private BoolAttribute outstandingBill = new BoolAttribute(InformationDomainEnum.NotSet);		
		private StringAttribute chargeDescription = new StringAttribute(0, 30, InformationDomainEnum.NotSet);			
		private DateAttribute chargeDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.NotSet);			
		


		/// <summary>
		/// Populates the fees cache that the charge code and type lists draw from. Action is the
		/// only attribute marked required here. Because all four flags start true, a fresh instance
		/// passes both of Valid's flag checks.
		/// </summary>
		public FeesGlobalUpdateDetail(): base() 
		{
			FeesCache.Populate();
			action.Required = true;
			interimBill.Value = true;
			mainBill.Value = true;			
			currentBill.Value = true;
			outstandingBill.Value = true;
		}

		/// <summary>
		/// Read-only here; the action is set through ActionAttribute. The as cast gives null for an
		/// unset value.
		/// </summary>
		public FeesGolbalUpdateActionType Action
		{
			get
			{
				return action.Value as FeesGolbalUpdateActionType;
			}
		}

		public FeesGlobalUpdateType AmountUpdateType
		{
			get
			{
				return amountUpdateType.Value as FeesGlobalUpdateType;
			}
			set
			{
				amountUpdateType.Value = value;
			}
		}
        		
		/// <summary>
		/// Read-only here; the amount is changed through AmountAttribute.
		/// </summary>
		public double Amount
		{
			get
			{
				return amount.Value;
			}
		}

		public FeesChargeCodeSummary OldChargeCode
		{
			get
			{
				return oldChargeCode.Value as FeesChargeCodeSummary;
			}
			set 
			{
				oldChargeCode.Value = value;
			}
		}

		public FeesChargeCodeSummary NewChargeCode
		{
			get
			{
				return newChargeCode.Value as FeesChargeCodeSummary;
			}
			set 
			{
				newChargeCode.Value = value;
			}
		}
        
		public FeesStudentSummarys Students
		{
			get
			{
				return students;
			}
			set
			{
				students = value;
			}
		}
		public FeesStudentSummarys StudentsForCalculations
		{
			get
			{
				return this.studentsForCalculations;
			}
			set
			{
				this.studentsForCalculations = value;
			}
		}

		/// <summary>
		/// Cleared and refilled on each Valid call.
		/// </summary>
		public ValidationErrors Errors
		{
			get
			{
				return errors;
			}
		}
        
		/// <summary>
		/// Empty until a Save has run, then holds the tables of the last stored procedure call.
		/// </summary>
		public DataSet  ChargeDataSet
		{
			get
			{
				return chargeDataset;
			}
		}

		int studentsUpdated=0;
		public int StudentsUpdated
		{
			get
			{
				return studentsUpdated;
			}
		}
        
        
		

		#region Methods & Functions

		#region save function
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.Fees_pix_FeesGlobalUpdateDetail_Save")]
		public bool Save()
		{
			bool success = false;
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			// The timeout is in seconds, so 28800 allows up to eight hours for the bulk update.
			command.CommandTimeout = 28800;
			

			addCommandParameter(command,"@action",action.Value.ID);
			addCommandParameter(command, "@updateType", AmountUpdateTypeAttribute);
			addCommandParameter(command,"@oldchargecode",(oldChargeCode.IsNull)?0:oldChargeCode.Value.ID);
			addCommandParameter(command,"@newchargecode",(newChargeCode.IsNull)?0:newChargeCode.Value.ID);
			addCommandParameter(command,"@amount",AmountAttribute);
			// The update date is always sent as a database null.
			addCommandParameter(command,"@updateDate",DBNull.Value);
			addCommandParameter(command,"@chargeDescription",ChargeDescription);
			addCommandParameter(command,"@chargeDate", ChargeDateAtribute);
			// This output parameter is read back after the commit to give the updated count.
			addCommandParameter(command, "@studentsUpdated", studentsUpdated, System.Data.ParameterDirection.Output);
			addCommandParameter(command, "@student_xml", this.students.GetSaveXMLContent());
			addCommandParameter(command, "@userId", Cache.CurrentUser.UserID);
			addCommandParameter(command, "@isMainBill", mainBill.Value);
			addCommandParameter(command, "@isInterimBill", interimBill.Value);
			addCommandParameter(command, "@isCurrentBill", currentBill.Value);
			addCommandParameter(command, "@isOutstandingBill", outstandingBill.Value);
			
			
			// Only the INCPER and DECPER update types send the amount a second time as
			// @percentageIncrease. Other types send it only as @amount.
			if(AmountUpdateTypeAttribute.Value != null)
			{
				if(AmountUpdateTypeAttribute.Value.Code == "INCPER" || AmountUpdateTypeAttribute.Value.Code == "DECPER")
				{
					addCommandParameter(command,"@percentageIncrease",AmountAttribute);
				}
			}
		    
			
			try
			{
				using(DatabaseTransaction t = new DatabaseTransaction())
				{
					Database db = Cache.CurrentDatabase;
					// Table 2 names the affected students, table 3 holds the bill lines to load,
					// and table 4 holds sibling discount positions. Table 5 pairs students with
					// charge codes for action 5.
					this.chargeDataset = db.RetrieveDataSet( command );

					// The commit comes before the output parameter is read. Everything that
					// follows still runs inside this using block.
					t.Commit();
					SqlParameter param = new SqlParameter();
					param = command.Parameters["@studentsUpdated"] as SqlParameter;
					this.studentsUpdated = Int32.Parse(param.Value.ToString());
					
					
					// Every row in table 2 whose billable_person_id matches a selected student
					// adds that student. The cast requires the column to hold an int.
					foreach(FeesStudentSummary student in this.students.Value)
					{
						foreach(DataRow tempRow in this.chargeDataset.Tables[2].Rows)
						{
							if(student.ID == (int)tempRow["billable_person_id"])
							{
								studentsForCalculations.Add(student);
							}
						}
					}

					// Each matched student gets a new, empty bill-line collection before table 3
					// is loaded into the group.
					foreach(FeesStudentSummary tempStudent in this.studentsForCalculations.Value)
					{
						tempStudent.ChargeBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.NotSet);
					}
					
					this.studentsForCalculations.Populate(chargeDataset.Tables[3], true);
                    this.studentsForCalculations.SetSiblingDiscountPosition(this.chargeDataset.Tables[4]);
						// The branch is chosen per student. For example, action 3 with old code 10
						// and new code 12 recalculates charges and discounts for 10 and then for
						// 12. With no new code, action 2 or any set old code recalculates the old
						// code only. Action 5 with no codes recalculates each charge code that
						// table 5 lists for the student. Action 4 with neither code reaches no
						// branch.
						foreach(FeesStudentSummary student in this.studentsForCalculations.Value)
						{
							if(newChargeCode.Value != null)
							{
								// The old code is recalculated only when one is chosen, since
								// actions 4 and 5 may run without it.
								if(oldChargeCode.Value != null)
								{
								student.Recalculate( oldChargeCode.Value.ID );
									//Adding logic to recalculate discount
								student.RecalculateDiscount( oldChargeCode.Value.ID );
								}
								student.Recalculate( newChargeCode.Value.ID ); 
									//Adding logic to recalculate discount
								student.RecalculateDiscount( newChargeCode.Value.ID );
							}
							else if(action.Value.ID == 2)
							{
								// Valid requires an old code for action 2, so this call has a
								// value to read after a successful Valid.
								student.Recalculate( oldChargeCode.Value.ID );
									//Adding logic to recalculate discount
								student.RecalculateDiscount( oldChargeCode.Value.ID );
							}
							else if(oldChargeCode.Value != null)
							{
								student.Recalculate( oldChargeCode.Value.ID );
									//Adding logic to recalculate discount
								student.RecalculateDiscount( oldChargeCode.Value.ID );
							}
							else if(action.Value.ID == 5)
							{
								// Only rows for this student are used. A student with three rows
								// in table 5 is recalculated three times, once per charge code.
								foreach(DataRow ctr in this.chargeDataset.Tables[5].Rows)
									if((student.ID == (int)ctr["billable_person_id"]))
								{
									student.Recalculate((int)ctr["charge_code_id"]);
									//Adding logic to recalculate discount
									student.RecalculateDiscount( (int)ctr["charge_code_id"] );
								}
							}
						}

						// Writes the recalculated bill lines through a second stored procedure in
						// its own DatabaseTransaction, then empties both student lists.
						SaveRecalculated();
						ClearChangeFlags();
						success = true;
						// With 3 students updated, the message reads "3 " followed by the
						// configured label for "Pupil" and "(s) Updated".
						Cache.StatusMessage(studentsUpdated + " " + Cache.UserInterfaceLabel("Pupil") + "(s) Updated",UserMessageEventEnum.DatabaseUpdate);

				}

			}
			catch(DatabaseException ex)
			{	
				Cache.StatusMessage(ex.Message,UserMessageEventEnum.DatabaseError);
			}
			catch(SqlException ex)
			{
				Cache.StatusMessage(ex.Message,UserMessageEventEnum.DatabaseError);
			}

			return success;
		}
		#endregion save function
        #region Save Recalculated
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.Fees_pix_FeesGlobalUpdateDetail_SaveNew")]
		public void SaveRecalculated()
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			addCommandParameter(command,"@chargeBillLine_XML", this.studentsForCalculations.BuildBillLineSaveXML());
            addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
			using(DatabaseTransaction t = new DatabaseTransaction())
			{
				Database db = Cache.CurrentDatabase;
				Cache.CurrentDatabase.ExecuteNoResult( command );        
				t.Commit();
				this.studentsForCalculations = new FeesStudentSummarys();
				this.students = new FeesStudentSummarys();
				this.ClearChangeFlags();
			}
		}
			
        #endregion
		/// <summary>
		/// Clears the change flags of this object's attributes through AbstractAttribute. Save and
		/// SaveRecalculated both call it after a successful write.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Runs attribute-level validation first and keeps its result in isValid, then applies rule
		/// checks in order and returns false at the first failure. Most rule checks test isValid ==
		/// true before anything else, so when attribute errors exist they are skipped. That
		/// short-circuit also keeps them from reading a charge code that may be unset. The
		/// missing-action check and the two bill-flag checks run whatever isValid is.
		/// </summary>
		public bool Valid()
		{
			bool isValid = true;
			errors.Clear();
			isValid = AbstractAttribute.Valid(this,errors);

			if(action.IsNull)
			{
				errors.Add(new ValidationError("Action is required.","",null));
				return false;
			}
			
			if(students.Value.Count == 0)
			{
				if(isValid == true)
				{
					errors.Add(new ValidationError("Select atleast one " + Cache.UserInterfaceLabel("Pupil"),"",null));
					return false;
				}
			}
						
			if(oldChargeCode.IsNull)
			{
				// Actions 4 and 5 may run without an old charge code; every other action needs
				// one.
				if(isValid == true && action.Value.ID != 4 && action.Value.ID != 5)
				{
					errors.Add(new ValidationError("Select Charge Code.","",null));
					return false;
				}
			}

			// For action 1 the old code may not use any of the six blocked calculation methods
			// named in the messages below. A code with no calculation method passes.
			if(action.Value.ID == 1)
			{
				if(isValid == true && !((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull)
				{
					if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "FA")
					{
						errors.Add(new ValidationError("Fixed Amount Charge code cannot be updated","",null));
						return false;
					}
					else if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "FP")
					{
						errors.Add(new ValidationError("Fixed Percentage Charge code cannot be updated","",null));
						return false;
					}
					else if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "VP")
					{
						errors.Add(new ValidationError("Variable Percentage Charge code cannot be updated","",null));
						return false;
					}
					else if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "SD")
					{
						errors.Add(new ValidationError("Sibling Discount Charge code cannot be updated","",null));
						return false;
					}
					else if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "ME")
					{
						errors.Add(new ValidationError("Multiple Entry charge code cannot be updated","",null));
						return false;
					}
					else if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "IN")
					{
						errors.Add(new ValidationError("Interest charge code cannot be updated","",null));
						return false;
					}
				}
			}	
			// This check only reads CalculationMethodAttribute.Value when it is set.
			if(action.Value.ID == 2)
			{
				if(isValid == true && !((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull && ((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "ME")
				{
					errors.Add(new ValidationError("A Multiple Entry Charge Code can not be deleted .","",null));
					return false;
				}
			}

			// For action 3, the checks below run only when a new code is chosen. The old code is
			// known to be set here, because the check above returned for action 3 without one.
			// With old method VA and new method VP, the amount-to-percentage rule fails.
			if(action.Value.ID == 3)
			{
				if(isValid == true && !newChargeCode.IsNull)
				{
					if(oldChargeCode.Value.ID == newChargeCode.Value.ID)
					{
						if(isValid == true)
						{
							errors.Add(new ValidationError("Both Charge Code selected are same.","",null));
							return false;
						}
					}
					if(!((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.IsNull)
					{
				
						if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "FA" || ((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "VA")
						{
							if(((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "FP" || ((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "VP")
							{
								errors.Add(new ValidationError("Amount charge code can not be updated to a percentage charge code","",null));
								return false;
							}
						}
					}
					
					if(!((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.IsNull)
					{
						if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "FP" || ((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "VP")
						{
							if(((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "FA" || ((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "VA")
							{
								errors.Add(new ValidationError("Percentage charge code can not be updated to an amount charge code","",null));
								return false;
							}
						}
					}
					
					if(!((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.IsNull)
					{
						// ME, SD and IN on either side of the change are rejected, whichever side
						// carries them.
						if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "ME" || ((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "ME")
						{
							errors.Add(new ValidationError("A Multiple Entry Charge Code can not be updated .","",null));
							return false;
						}
					}
					
					if(!((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.IsNull)
					{
						if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "SD" || ((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "SD")
						{
							errors.Add(new ValidationError("A Sibling Discount Charge Code can not be updated .","",null));
							return false;
						}
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.IsNull)
					{
						if(((FeesChargeCodeSummary)oldChargeCode.Value).CalculationMethodAttribute.Value.Code == "IN" || ((FeesChargeCodeSummary)newChargeCode.Value).CalculationMethodAttribute.Value.Code == "IN")
						{
							errors.Add(new ValidationError("An Interest Charge Code can not be updated .","",null));
							return false;
						}
					}


					// The six type checks block every move between FEE, EXTRA and CREDIT in both
					// directions. A change passes them only when the types match, when either type
					// is unset, or when a type is outside these three.
					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "FEE"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "EXTRA")
					{
						errors.Add(new ValidationError("Fee type charge code can not be updated to an Extra type charge code","",null));
						return false;
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "EXTRA"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "FEE")
					{
						errors.Add(new ValidationError("Extra type charge code can not be updated to a Fee type charge code","",null));
						return false;
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "EXTRA"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "CREDIT")
					{
						errors.Add(new ValidationError("Extra type charge code can not be updated to a Credit type charge code","",null));
						return false;
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "CREDIT"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "EXTRA")
					{
						errors.Add(new ValidationError("Credit type charge code can not be updated to an Extra type charge code","",null));
						return false;
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "CREDIT"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "FEE")
					{
						errors.Add(new ValidationError("Credit type charge code can not be updated to a Fee type charge code","",null));
						return false;
					}

					if(!((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.IsNull 
						&& !((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.IsNull
						&& ((FeesChargeCodeSummary)oldChargeCode.Value).TypeAttribute.Value.Code == "FEE"
						&& ((FeesChargeCodeSummary)newChargeCode.Value).TypeAttribute.Value.Code == "CREDIT")
					{
						errors.Add(new ValidationError("Fee type charge code can not be updated to a Credit type charge code","",null));
						return false;
					}
				}
			}


			// These two flag checks run even when attribute validation has already failed.
			if(!this.outstandingBill.Value && !this.currentBill.Value)
			{
				errors.Add(new ValidationError("Either 'Outstanding' or 'Current' status must be selected.","",null));
				return false;
			}

			if(!this.mainBill.Value && !this.interimBill.Value)
			{
				errors.Add(new ValidationError("Either 'Main Bill' or 'Interim Bill' status must be selected.","",null));
				return false;
			}

			// Reaching here means no rule check failed, but attribute validation may still have
			// returned false and added its own errors.
			return isValid;
		}
		#endregion Methods & Functions

		#region Properties

		/// <summary>
		/// The attribute accessors return the same objects that Save and Valid read, so changes
		/// made through them take effect directly.
		/// </summary>
		public EntityAttribute ActionAttribute
		{
			get
			{
				return this.action;
			}
		}
		public EntityAttribute AmountUpdateTypeAttribute
		{
			get
			{
				return this.amountUpdateType;
			}
		}
		/// <summary>
		/// This is the only way to set the amount, because the Amount property has no setter.
		/// </summary>
		public DoubleAttribute AmountAttribute
		{
			get
			{
				return this.amount;
			}
		}
        public BoolAttribute InterimBillAttribute
        {
            get
            {
                return interimBill;
            }
        }
		public BoolAttribute MainBillAttribute
		{
			get
			{
				return mainBill;
			}
		}
		public BoolAttribute CurrentAttribute
		{
			get
			{
				return currentBill;
			}
		}
		public BoolAttribute OutstandingAttribute
		{
			get
			{
				return outstandingBill;
			}
		}
		/// <summary>
		/// Changing the old code through this attribute changes what Valid checks and which branch
		/// Save's recalculation takes.
		/// </summary>
		public EntityAttribute OldChargeCodeAttribute
		{
			get
			{
				return this.oldChargeCode;
			}
		}

		public EntityAttribute NewChargeCodeAttribute
		{
			get
			{
				return newChargeCode;
			}
		}

		public bool InterimBill
		{
			get
			{
				return interimBill.Value;
			}
			set
			{
				interimBill.Value = value;
			}
		}

		public bool MainBill
		{
			get
			{
				return mainBill.Value;
			}
			set
			{
				mainBill.Value = value;
			}
		}

		public StringAttribute ChargeDesriptionAttribute
		{
			get
			{
				return this.chargeDescription;
			}
		}
		public string ChargeDescription
		{
			get
			{
				return chargeDescription.Value;
			}
			set
			{
				chargeDescription.Value = value;	
			}
		}
		public DateAttribute ChargeDateAtribute
		{
			get
			{
				return chargeDate;
			}
		}
		public DateTime ChargeDate
		{
			get
			{
				return chargeDate.Value;
			}
			set
			{
				chargeDate.Value = value;	
			}
		}
		public bool CurrentBill
		{
			get
			{
				return currentBill.Value;
			}
			set
			{
				currentBill.Value = value;
			}
		}
		public bool OutstandingBill
		{
			get
			{
				return outstandingBill.Value;
			}
			set
			{
				outstandingBill.Value = value;
			}
		}
		#endregion Properties

	}
}
