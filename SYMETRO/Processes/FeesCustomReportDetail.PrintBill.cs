/*
 * Fills a WordprocessingML bill template with the rows of a bill data set and produces either one
 * preview document or one document per bill group. The template's body markup is parsed once, and
 * its repeating row fragments are cut out into dictionaries. Each bill row then does one of four
 * things: starts a new group with a fresh copy of the body, starts a new page, inserts a copy of a
 * row fragment before the matching table end, or only counts lines. Escaped tags of the form
 * &lt;&lt;Name&gt;&gt; are replaced across the whole growing StringBuilder, so each copy must have
 * its tags used up before the next copy is added. Outside preview, each finished group goes to
 * writeBillstoFiles with the bill ids it covers.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Data;
	using System.Text;
	using System.Xml;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	
	using SYMETRO.Entities;

	using System.Management;

	public sealed partial class FeesCustomReportDetail:ProcessBase	,IValidateable
	{
		#region "Replace Tags"

		/// <summary>
		/// Table 0 holds the bill lines, and rows of one bill or payer must be adjacent, since a
		/// group ends whenever the key differs from the previous row. Tables 1, 2 and 3 supply
		/// statement rows, brought-forward balances and payer-student link data, matched by payer
		/// id or payer_student_link_id. tagsToBeReplaced maps each escaped tag text to a column
		/// name or to a keyword such as GrossTotal, TotalVATAmount, totalbillamount or
		/// finalbillamount; an empty value stands for the computed bill total. In preview, every
		/// group goes into one returned document; otherwise each group is written out as it
		/// finishes.
		/// </summary>
		private string ReplaceTagsByDataForPrintBill(StringBuilder reportTemplate, Hashtable tagsToBeReplaced, string columnName, DataSet DataSetBills, bool isSingleBillPerPayer, bool preview)
		{

			// This function just replaces the tags in the template with the respective data
			StringBuilder resultingReport = new StringBuilder();

			// Both output fields belong to the class, so they are emptied first and every call
			// starts with no files or saved bills.
			filesToBePrinted.Remove(0, filesToBePrinted.Length);
			billsSavedasFiles.Clear();

			// The prolog is everything before the first "<w:body" plus START_BODY_TAG, and every
			// group document starts with it. The template must contain "<w:body" and END_BODY_TAG,
			// because a -1 index makes Substring throw ArgumentOutOfRangeException.
			string startConstants = reportTemplate.ToString().Substring(0, reportTemplate.ToString().IndexOf("<w:body"));
			startConstants += START_BODY_TAG;

			// The tail runs from END_BODY_TAG to the end of the template and closes every group
			// document.
			int indexOfStartBodyTag = reportTemplate.ToString().IndexOf(END_BODY_TAG);
			string endConstants = reportTemplate.ToString().Substring(indexOfStartBodyTag, reportTemplate.Length - indexOfStartBodyTag);

			// When the prolog opens a w:div without closing it, the tail is replaced outright by
			// the body and div closers. The next check appends the w:divs and wordDocument closers
			// when a w:divs list is also left open, so the nesting stays balanced.
			if ((startConstants.IndexOf("</w:div") == -1) & (startConstants.IndexOf("<w:div ") > -1))
			{
				endConstants = "</w:body></w:div>";
			}

			if ((startConstants.IndexOf("</w:divs>") == -1) & (startConstants.IndexOf("<w:divs>") > -1))
			{
				endConstants += "</w:divs></w:wordDocument>";
			}

			// This is only a starting value; each later insertion recomputes the table end
			// relative to the newest identification tag.
			int indexOfEndTableTag = reportTemplate.ToString().LastIndexOf(END_TABLE_TAG);

			resultingReport.Append(startConstants);
			
			// LoadXml throws XmlException if the template is not well-formed XML, before any
			// output is built.
			XmlDocument reportTemplateXmlDocument = new XmlDocument();
			reportTemplateXmlDocument.LoadXml(reportTemplate.ToString());

			// insertcopytags works on the parsed document before the body is read, so whatever it
			// changes appears in every body copy appended below.
			insertcopytags(reportTemplateXmlDocument);
			
			// Only the first body element is used, and its InnerXml is the markup copied once per
			// group and once per page break. A template with no body element leaves this null.
			XmlNode xmlNodeToBeUsed = reportTemplateXmlDocument.GetElementsByTagName(BODY_TAG_NAME)[0];

			// We declare Hastable or dictionary variables which will store the start and the end tag of the 
			// templates in the Generic document and will store the actual generic code of the same in the values
			StringDictionary mainTemplateCodeStorage = new StringDictionary();
			StringDictionary mainTemplateCodeStorageRow = new StringDictionary();
			StringDictionary mainTemplateCodeStorageActualColumnName = new StringDictionary();
			StringDictionary mainTemplateCodeStorageFinal = new StringDictionary();


			// This function will store the start and end position of the templates along with the templates in the storage variable			
			FillExistingTemplates(xmlNodeToBeUsed.InnerXml, mainTemplateCodeStorage);
			// mainTemplateCodeStorageFinal, keyed by identification tags such as
			// TAG_FOR_DETAILTAGS_IDENTIFICATION, holds the row fragments that the loop inserts
			// again or blanks out. StringDictionary returns null for a missing key, and the null
			// checks below rely on that.
			FillTemplatesToBeReplaced(mainTemplateCodeStorage, mainTemplateCodeStorageActualColumnName, mainTemplateCodeStorageFinal);
			FillRowTemplates(mainTemplateCodeStorageRow, mainTemplateCodeStorageActualColumnName);
						

			int rowCount = 1;
			// oldBill holds the previous row's group key, a mode letter plus an id. For example,
			// "S42" is bill 42 and "P42" is payer 42, so the same number in the two modes still
			// starts a new group. The empty starting value marks the first row.
			string oldBill = "";
			int oldStudentID = 0;
			// oldBillIdInLoop stays 0 until a row has been seen, so the first row records no bill
			// id.
			int currentBillIdInLoop = 0;
			int oldBillIdInLoop = 0;

			// These views are sorted for FindRows lookups and stay null when their table is absent
			// or empty; the finalbillamount branch and the link-column branch check for that.
			DataView payerStudentLinkDataView=null ;
			DataView payerStudentLinkDataViewForBalanceFwd = null;
			DataView payerStudentLinkDataViewForStatementTags = null;

				      
			int indexOfStartTableTag = 0;

			// This code is used to check whether a Header portion is present... in that case, the page 2 onwards will not contain
			// the header.. Later on these templates of Header are being inserted in between...

			string startConstantsWithoutHeader = string.Empty;

			int indexOfHeaderTemplateStart = xmlNodeToBeUsed.InnerXml.IndexOf(TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION);

			if (indexOfHeaderTemplateStart > -1)
			{
				startConstantsWithoutHeader = xmlNodeToBeUsed.InnerXml.Substring(0, xmlNodeToBeUsed.InnerXml.LastIndexOf("<w:p ", indexOfHeaderTemplateStart));
			}			

			string endConstantsWithoutFooter = string.Empty;

			if (xmlNodeToBeUsed.InnerXml.IndexOf(TAG_FOR_FOOTER_TAG_IDENTIFICATION) > -1)
			{
				endConstantsWithoutFooter = xmlNodeToBeUsed.InnerXml.Substring(xmlNodeToBeUsed.InnerXml.IndexOf(TAG_FOR_FOOTER_TAG_IDENTIFICATION) + TAG_FOR_FOOTER_TAG_IDENTIFICATION.Length + "</w:t></w:r></w:p>".Length);
				
				if(endConstantsWithoutFooter.LastIndexOf("</w:p>") > -1)
				{
					endConstantsWithoutFooter = endConstantsWithoutFooter.Substring(0, endConstantsWithoutFooter.LastIndexOf("</w:p>") + "</w:p>".Length);
				
					if (endConstantsWithoutFooter == "<w:p ")
						endConstantsWithoutFooter = "<w:p />"; 
				}
				if (endConstantsWithoutFooter.IndexOf(END_SECTION_TAG) > -1)
				{
					endConstantsWithoutFooter =endConstantsWithoutFooter.Remove(endConstantsWithoutFooter.IndexOf(END_SECTION_TAG),END_SECTION_TAG.Length);
				}
		    }

			// Replace BillNotes Tag with the string.empty.
			string tempString = endConstantsWithoutFooter.Replace("&lt;&lt;BillNotes&gt;&gt;", string.Empty);
            tempString = tempString.Replace("&lt;&lt;TotalBillAmount&gt;&gt;", "Continued");
            if (tempString.ToString().IndexOf("Continued") > -1)
            {
                tempString = tempString.Replace("&lt;&lt;TotalBalance&gt;&gt;", string.Empty);
            }            
            else
            {
                tempString = tempString.Replace("&lt;&lt;TotalBalance&gt;&gt;", "Continued");
            }
			endConstantsWithoutFooter = tempString;
			string familyDetailItems = string.Empty;

			int stringPos = xmlNodeToBeUsed.InnerXml.IndexOf(TAG_FOR_FAMILYDETAILS_START_IDENTIFICATION);

			int startIndex = 0;
			int endIndex = 0;
			int lastIndex = 0;

			if (stringPos > -1)
			{
				startIndex = xmlNodeToBeUsed.InnerXml.LastIndexOf("<w:p ", stringPos);
				endIndex = xmlNodeToBeUsed.InnerXml.LastIndexOf(TAG_FOR_FAMILYDETAILS_END_IDENTIFICATION);

				if (endIndex > -1)
				{
					lastIndex = xmlNodeToBeUsed.InnerXml.IndexOf("</w:p>", endIndex) + "</w:p>".Length;
					familyDetailItems = xmlNodeToBeUsed.InnerXml.Substring(startIndex, lastIndex - startIndex);
				}
			}            
			

			// Table 3 is sorted by payer_student_link_id so that FindRows can return the link row
			// for a bill line. The Count checks keep a missing or empty table from being indexed
			// here.
			if (DataSetBills.Tables.Count > 3 && DataSetBills.Tables[3].Rows.Count > 0)
			{
				payerStudentLinkDataView = DataSetBills.Tables[3].DefaultView;
				payerStudentLinkDataView.Sort = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;
			}
		
			// The brought-forward view's sort key decides which column FindRows matches. The
			// finalbillamount branch sets the key again before each of its lookups.
			if (DataSetBills.Tables.Count > 2 && DataSetBills.Tables[2].Rows.Count > 0)
			{
				payerStudentLinkDataViewForBalanceFwd = DataSetBills.Tables[2].DefaultView;
				payerStudentLinkDataViewForBalanceFwd.Sort = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;

				if (isSingleBillPerPayer)
				{
					payerStudentLinkDataViewForBalanceFwd.Sort = COLUMN_NAME_FOR_PAYER_ID;
				}
			}
		
			if (DataSetBills.Tables.Count > 1 && DataSetBills.Tables[1].Rows.Count > 0)
			{
				payerStudentLinkDataViewForStatementTags = DataSetBills.Tables[1].DefaultView;
				payerStudentLinkDataViewForStatementTags.Sort = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;
			}

			string currentBill;
			int count = 0;
			// billIds gathers the distinct bill ids of the current group for writeBillstoFiles and
			// is cleared after each write.
			ArrayList billIds = new ArrayList();

			// This loop is used to replace the actual values for the columns tags

			int billIndex = 1;
            // In preview, the last section-break properties in the body are wrapped in a
            // paragraph. Each body copy appended per group then ends its section inside a
            // paragraph's properties, which is where WordprocessingML puts a section break that is
            // not the last. The final copy is unwrapped after the loop.
            int startIndexOfProcessRemittance=0;
            int lastIndexOfProcessRemittance=0;
            if (preview)
            {
                 startIndexOfProcessRemittance = xmlNodeToBeUsed.InnerXml.LastIndexOf(START_SECTION_BREAK_TAG);
                if(startIndexOfProcessRemittance>=0)
                {
                    string xmlBody = xmlNodeToBeUsed.InnerXml.Insert(startIndexOfProcessRemittance, "<w:p><w:pPr>");
                    lastIndexOfProcessRemittance = xmlBody.LastIndexOf(END_SECTION_BREAK_TAG);
                    xmlBody = xmlBody.Insert((lastIndexOfProcessRemittance + END_SECTION_BREAK_TAG.Length), "</w:pPr></w:p>");
                    // Assigning InnerXml reparses the edited markup, so every later read of
                    // InnerXml returns the wrapped form.
                    xmlNodeToBeUsed.InnerXml = xmlBody;
                
                }
            }
			// count is 1-based, so Rows[count] is the next row and Rows[count - 2] is the previous
			// one in the checks below.
			foreach (DataRow billForLoop in DataSetBills.Tables[0].Rows)
			{
				count++;
				currentBillIdInLoop = Convert.ToInt32(billForLoop[COLUMN_NAME_FOR_BILL_ID].ToString());
				// The grouping mode is chosen per row: an all_pupil value containing "All Pupil"
				// makes a payer-level bill, and anything else a bill-level one. This overwrites
				// the columnName and isSingleBillPerPayer arguments, so the caller's flag only
				// affects the balance-forward sort set before the loop.
				if (billForLoop["all_pupil"].ToString().IndexOf("All Pupil") >= 0)
				{
					columnName = COLUMN_NAME_FOR_PAYER_ID;
					currentBill = "P";
					isSingleBillPerPayer = true;
				}
				else
				{
					columnName = COLUMN_NAME_FOR_BILL_ID;
					currentBill = "S";
					isSingleBillPerPayer = false;
				}

				// The previous bill id is recorded here, before the group check below writes the
				// group out, so the last bill of a finished group is included. For example, bill
				// ids 7, 7, 8 add 7 on the third row; 8 is added at the next change or after the
				// loop.
				if (currentBillIdInLoop != oldBillIdInLoop && oldBillIdInLoop != 0)
				{
					billIds.Add(oldBillIdInLoop);
				}

				
				// A new group starts whenever this row's mode letter plus id differs from the
				// previous row's. Rows of one bill that are not adjacent therefore end up in
				// separate documents.
				if ((oldBill != currentBill + billForLoop[columnName].ToString()))
				{
					// This is not the first time for the loop

					// if oldbill is empty, it means this is the first iteration in the loop.
					if (oldBill != "")
					{
						//Add the main Report Tags To the end of the result
						// This function adds the end constants that is the group of </w:body></w:wordDocument> tag
						if (!preview)
						{
							// Outside preview, the finished group is closed, cleared of
							// identification columns and written with its bill ids. The builder
							// then restarts with the prolog, so each file is a complete document.
							resultingReport.Append(endConstants);
							
							RemoveIdentificationColumns(resultingReport);

							//Writing BillsInformation
							writeBillstoFiles(billIds, resultingReport);
							billIds.Clear();

							resultingReport.Remove(0, resultingReport.Length);
							resultingReport.Append(startConstants);
						}
						else
						{
							// In preview, all groups share one document and are separated only by
							// a page break.
							resultingReport.Append(INSERT_PAGE_BREAK);
						}
					}

					// Add the other Report Tags For the parent report
					// This function adds the basic main report tags like <w:body> <w:p>

					resultingReport.Append(xmlNodeToBeUsed.InnerXml);

					// Initialize the RowCount variable
					rowCount = 1;
					// billIndex counts the lines used on the current page and is compared with
					// BillLinesNumberAttribute to decide page breaks; it restarts at 1 for each
					// group. From here on, tables 1 and 2 are indexed directly, so the data set
					// needs at least three tables once a group starts.
					billIndex = 1;
							
					// Replace the tags values for the Statement tags for all the bills
					if (DataSetBills.Tables[1].Rows.Count > 0 && resultingReport.ToString().LastIndexOf(TAG_FOR_STATEMENTTAGS_IDENTIFICATION) > -1)
					{
						// Statement rows are matched on payer_student_link_id for bill-level
						// groups and on payer id for payer-level ones. The value goes into the
						// Select filter unquoted, as a number.
						string columnNameToBeMatched = "";

						if (columnName == COLUMN_NAME_FOR_BILL_ID)
						{
							columnNameToBeMatched = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;
						}
						else
						{
							columnNameToBeMatched = COLUMN_NAME_FOR_PAYER_ID; ;
						}

						Hashtable remittanceTags = new Hashtable();
						CustomTagsForReports nodedataForRemittance = new CustomTagsForReports();

						// FillTags fills remittanceTags with pairs of tag text and column name;
						// the balance-forward block below makes the same call.
						nodedataForRemittance.FillTags(5, remittanceTags);
						
                        // If no statement row matches, the loop body never runs and the statement
                        // tags stay in the builder.
                        DataRow[] remittanceBreakdown = DataSetBills.Tables[1].Select(columnNameToBeMatched + "=" + billForLoop[columnNameToBeMatched].ToString());
                        

						// count2 is used to know the last row so that the page can be page broken appropriately

						int count2 = 0;

                        foreach (DataRow row in remittanceBreakdown)
						{
							count2++;
							// Each mapped column found in table 1 is XML-escaped, written back
							// into the row and replaced across the whole builder. Earlier copies
							// already had these tags used up, so only the newest statement row
							// template takes the values.
							IDictionaryEnumerator EnumeratorRemittance = remittanceTags.GetEnumerator();

							//billStatement object t replace tags.
							while (EnumeratorRemittance.MoveNext())
							{
								if (DataSetBills.Tables[1].Columns.Contains(EnumeratorRemittance.Value.ToString()))
								{
									row[EnumeratorRemittance.Value.ToString()] = FeesUtilities.ConvertXmlCharacters(row[EnumeratorRemittance.Value.ToString()].ToString());
									resultingReport.Replace(EnumeratorRemittance.Key.ToString(), row[EnumeratorRemittance.Value.ToString()].ToString());
								}
								
							}

							if (count2 <= remittanceBreakdown.Length)
							{
								// When the page line count reaches BillLinesNumberAttribute,
								// intact balance-forward, detail and NTS fragments are overwritten
								// with one space per character, and a page break plus a fresh body
								// copy is appended. Otherwise another statement row template is
								// inserted, ready for the next row. For example, with 30 lines
								// allowed, a billIndex of 30 moves the next row to a new page.
								if (billIndex >= SYMETRO.Entities.FeesCache.ParameterBilling.BillLinesNumberAttribute.Value)
								{
									if (mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION] != null)
									{
										resultingReport.Replace(mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION], new string(' ', mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION].Length));
                                       
									}
									if (mainTemplateCodeStorageFinal[TAG_FOR_DETAILTAGS_IDENTIFICATION] != null)
									{
										resultingReport.Replace(mainTemplateCodeStorageFinal[TAG_FOR_DETAILTAGS_IDENTIFICATION], new string(' ', mainTemplateCodeStorageFinal[TAG_FOR_DETAILTAGS_IDENTIFICATION].Length));
									}
									if (mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"] != null)
									{
										resultingReport.Replace(mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"], new string(' ', mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"].Length));
									}

                                    resultingReport.Insert(resultingReport.Length, INSERT_PAGE_BREAK + xmlNodeToBeUsed.InnerXml);
									rowCount = 1;
									billIndex = 1;
								}
								else
								{

									// The insertion point is the first END_TABLE_TAG after the
									// last statement identification tag, which falls in the newest
									// body copy's statement table.
									indexOfStartTableTag = resultingReport.ToString().LastIndexOf(TAG_FOR_STATEMENTTAGS_IDENTIFICATION) + (TAG_FOR_STATEMENTTAGS_IDENTIFICATION.Length);
									indexOfEndTableTag = resultingReport.ToString().IndexOf(END_TABLE_TAG, indexOfStartTableTag);

									resultingReport.Insert(indexOfEndTableTag, mainTemplateCodeStorageFinal[TAG_FOR_STATEMENTTAGS_IDENTIFICATION]);
									billIndex++;
								}

							}
						}
					}


					if (DataSetBills.Tables[2].Rows.Count > 0 && resultingReport.ToString().LastIndexOf(TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION) > -1)
					{
						string columnNameToBeMatched = "";

						if (columnName == COLUMN_NAME_FOR_BILL_ID)
						{
							columnNameToBeMatched = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;
						}
						else
						{
							columnNameToBeMatched = COLUMN_NAME_FOR_PAYER_ID; ;
						}

						Hashtable balanceFwdTags = new Hashtable();
						CustomTagsForReports nodedataForBalanceFwd = new CustomTagsForReports();
						nodedataForBalanceFwd.FillTags(5, balanceFwdTags);

						// The bf_balance of every matching table 2 row is summed. For example,
						// rows of 40.00 and 60.00 give 100.00, which is shown with
						// formatToBeShown, and no match leaves 0. The heading tag takes
						// TextOpenBalTotalAttribute. Keywords are compared after lowercasing both
						// sides.
						decimal bfBalance = new decimal(0); 
						DataRow[] collectionAdvancedBalance = DataSetBills.Tables[2].Select(columnNameToBeMatched + "=" + billForLoop[columnNameToBeMatched].ToString());
						if (collectionAdvancedBalance.Length > 0)
						{
							foreach (DataRow row2 in collectionAdvancedBalance)
							{
								bfBalance += Convert.ToDecimal(row2["bf_balance"].ToString());
							}
					
						}
                             
						IDictionaryEnumerator EnumeratorBalFwd = balanceFwdTags.GetEnumerator();

						//billStatement object t replace tags.
						while (EnumeratorBalFwd.MoveNext())
						    {
								if (EnumeratorBalFwd.Value.ToString().ToLower() == "TotalBalanceB/FHeading".ToLower())
								{
									resultingReport.Replace(EnumeratorBalFwd.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextOpenBalTotalAttribute.Value);
								}
								if (EnumeratorBalFwd.Value.ToString().ToLower() == "bf_balance".ToLower())
								{   
									resultingReport.Replace(EnumeratorBalFwd.Key.ToString(), bfBalance.ToString(formatToBeShown));
								}
						}
					}
				}
				else if (billIndex >= SYMETRO.Entities.FeesCache.ParameterBilling.BillLinesNumberAttribute.Value)
				{
					string NTStr = string.Empty;

					if ((startConstantsWithoutHeader.IndexOf("<wx:sect ") > -1) && startConstantsWithoutHeader.IndexOf(END_SECTION_TAG) == -1)
					{
						 NTStr += END_SECTION_TAG;
					}

					// The group continues, but the page is full. A page break and a fresh body
					// copy continue the bill, and intact statement, balance-forward and NTS
					// fragments are blanked, so the continuation copy keeps only its detail table.
					resultingReport.Insert(resultingReport.Length, INSERT_PAGE_BREAK + xmlNodeToBeUsed.InnerXml);
					indexOfStartTableTag = resultingReport.ToString().LastIndexOf(TAG_FOR_STATEMENTTAGS_IDENTIFICATION) + (TAG_FOR_STATEMENTTAGS_IDENTIFICATION.Length);
					indexOfEndTableTag = resultingReport.ToString().IndexOf(END_TABLE_TAG, indexOfStartTableTag);
					if (mainTemplateCodeStorageFinal[TAG_FOR_STATEMENTTAGS_IDENTIFICATION] != null)
					{
						resultingReport.Replace(mainTemplateCodeStorageFinal[TAG_FOR_STATEMENTTAGS_IDENTIFICATION], new string(' ', mainTemplateCodeStorageFinal[TAG_FOR_STATEMENTTAGS_IDENTIFICATION].Length));
					}
					if (mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION] != null)
					{
						resultingReport.Replace(mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION], new string(' ', mainTemplateCodeStorageFinal[TAG_FOR_BALANCEFORWARDTAGS_IDENTIFICATION].Length));
					}
					if (mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"] != null)
					{
						resultingReport.Replace(mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"], new string(' ', mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"].Length));
					} 
				             
					rowCount = 1;
					billIndex = 1;

				}
				else if (oldStudentID != Convert.ToInt32(billForLoop["student_id"].ToString()))
				{
					// A new student within the same group: payer-level bills get a line break plus
					// a new detail row template, counted as 3 lines. Bill-level groups only count
					// the row.
					if (isSingleBillPerPayer)
					{
						indexOfStartTableTag = resultingReport.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + (TAG_FOR_DETAILTAGS_IDENTIFICATION.Length);
						indexOfEndTableTag = resultingReport.ToString().IndexOf(END_TABLE_TAG, indexOfStartTableTag);

                        resultingReport.Insert(indexOfEndTableTag, INSERT_LINE_BREAK + mainTemplateCodeStorageFinal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
                        billIndex +=3;
					}
					rowCount++;
				}
				else
				{
					// Another line for the same student inserts a detail row template before the
					// table end that follows the last detail identification tag, counted as 2
					// lines.
					indexOfStartTableTag = resultingReport.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + (TAG_FOR_DETAILTAGS_IDENTIFICATION.Length);
					indexOfEndTableTag = resultingReport.ToString().IndexOf(END_TABLE_TAG, indexOfStartTableTag);

					resultingReport.Insert(indexOfEndTableTag, mainTemplateCodeStorageFinal[TAG_FOR_DETAILTAGS_IDENTIFICATION]);
					rowCount++;
					billIndex+=2;
				}

				int recordcount = 0;
				// AddSummaryColumns returns the number of summary records it added, and these
				// count against the page length.
				recordcount = AddSummaryColumns(resultingReport, mainTemplateCodeStorage, billForLoop, DataSetBills, isSingleBillPerPayer, false);


				billIndex +=recordcount;

                // Compute returns DBNull when no row matches, and its ToString is empty, hence the
                // Length checks before each conversion. The group id goes into the filter
                // unquoted.
                string sumOfFee = DataSetBills.Tables[0].Compute("Sum(amount)", "charge_code_type ='FEE'" + " and " + columnName + " = " + billForLoop[columnName].ToString()).ToString();

				// Add the Extras for the bill
                string sumOfExtras = DataSetBills.Tables[0].Compute("Sum(amount)", "charge_code_type ='EXTRA'" + " and " + columnName + " = " + billForLoop[columnName].ToString()).ToString();

				// Add the Credit for the bill
                string sumOfCreditAmount = DataSetBills.Tables[0].Compute("Sum(amount)", "charge_code_type ='CREDIT'" + " and " + columnName + " = " + billForLoop[columnName].ToString()).ToString();

				// Add the CreditExtra for the bill
                string sumOfCreditExtra = DataSetBills.Tables[0].Compute("Sum(amount)", "charge_code_type ='CEXTRA'" + " and " + columnName + " = " + billForLoop[columnName].ToString()).ToString();

				// BillTotal is fees plus extras minus credits and credit extras for the whole
				// group. For example, 300 + 50 − 20 − 0 gives 330.
				decimal BillTotal = 0;

				if (sumOfFee.Length > 0) { BillTotal += Convert.ToDecimal(sumOfFee); }
				if (sumOfExtras.Length > 0) { BillTotal += Convert.ToDecimal(sumOfExtras); }
				if (sumOfCreditAmount.Length > 0) { BillTotal -= Convert.ToDecimal(sumOfCreditAmount); }
				if (sumOfCreditExtra.Length > 0) { BillTotal -= Convert.ToDecimal(sumOfCreditExtra); }
							
				// If it is the last one or the next row is different... insert notes tag

                if ((count == DataSetBills.Tables[0].Rows.Count || Convert.ToInt64(billForLoop[columnName].ToString()) != Convert.ToInt64(DataSetBills.Tables[0].Rows[count][columnName].ToString())))
				{
					if (isSingleBillPerPayer)
					{
					indexOfStartTableTag = resultingReport.ToString().LastIndexOf(TAG_FOR_DETAILTAGS_IDENTIFICATION) + (TAG_FOR_DETAILTAGS_IDENTIFICATION.Length);
					indexOfEndTableTag = resultingReport.ToString().IndexOf(END_TABLE_TAG, indexOfStartTableTag);
					if (isSingleBillPerPayer && mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"] != null)
					{
						resultingReport.Insert(indexOfEndTableTag, INSERT_LINE_BREAK + mainTemplateCodeStorageFinal["&lt;&lt;NTS&gt;&gt;"]);
					}
					
					rowCount++;
					}
				}

                // From a group's second row on, any copy of the balance heading or outstanding
                // balance tag still in the builder is blanked with spaces, so only the group's
                // first row can fill them.
                if ((count != 1) && (Convert.ToInt64(billForLoop[columnName].ToString()) == Convert.ToInt64(DataSetBills.Tables[0].Rows[count - 2][columnName].ToString())))
                {
                    resultingReport.Replace("&lt;&lt;TotalBalanceB/FHeading&gt;&gt;", new string(' ', "&lt;&lt;TotalBalanceB/FHeading&gt;&gt;".Length));
                    resultingReport.Replace("&lt;&lt;OutstandingBalance&gt;&gt;", new string(' ', "&lt;&lt;OutstandingBalance&gt;&gt;".Length));
                }
				// summarisedTotal is reset for each row and set by the totalbillamount entry.
				// finalbillamount adds whatever value it holds when that entry is reached in this
				// Hashtable enumeration.
				decimal summarisedTotal = 0;
				// Each key is the escaped tag text and each value a column name or keyword.
				// Replace covers the whole builder, so a tag handled once is gone for every later
				// Replace with the same key.
				IDictionaryEnumerator EnumeratorBills = tagsToBeReplaced.GetEnumerator();

				//billStatement object t replace tags.
			
				while (EnumeratorBills.MoveNext())
				{
					// This covers mapped table 0 columns, except the StmtVATamount tag. The first
					// chain formats special tags, and the second chain below still runs for the
					// same entry but finds nothing to replace once a tag has been used.
					if (DataSetBills.Tables[0].Columns.Contains(EnumeratorBills.Value.ToString()) && (EnumeratorBills.Key.ToString().ToLower() != ("&lt;&lt;StmtVATamount&gt;&gt;").ToLower()))
					{
							// Set the <DetailChargeDescription> tag from the summarise_extra_as column if the charge_code_type value is 'Extra'
							if (billForLoop[COLUMN_NAME_FOR_CHARGE_CODE_TYPE].ToString().ToUpper() == "EXTRA" || billForLoop[COLUMN_NAME_FOR_CHARGE_CODE_TYPE].ToString().ToUpper() == "CEXTRA")
							{
									// For EXTRA and CEXTRA lines, the charge description comes
									// from summarise_extra_as when that column exists.
									if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailChargeDescription&gt;&gt;".ToLower())
									{
										if (DataSetBills.Tables[0].Columns.Contains("summarise_extra_as"))
										{
											resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharacters(billForLoop["summarise_extra_as"].ToString()));
										}
										else
										{
											resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharacters(billForLoop[EnumeratorBills.Value.ToString()].ToString()));
										}
									}
							}

							//Replace the <DetailSubTotalDescription> tag by fee,extra,credit,cextra depended upon it's charge_code_type.
							if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailSubTotalDescription&gt;&gt;".ToLower())
							{
								// The subtotal label depends on the layout. With the
								// combined-total tag, fee and credit rows get the fees-credit
								// label and all other rows the extras-credit label. With the
								// separate-total tag, each of the four charge types gets its own
								// label, and any other value leaves the tag in place.
								if (resultingReport.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
								{
									if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "fee"  || billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "credit")
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextFeesCreditTotalAttribute.Value);
									}
									else
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextExtraCreditTotalAttribute.Value);
									}
								}
								else if (resultingReport.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
								{
									if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "fee")
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextFeesTotalAttribute.Value);
									}
									else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "extra")
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value);
									}
									else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "credit")
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextCreditTotalAttribute.Value);
									}
									else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "cextra")
									{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), SYMETRO.Entities.FeesCache.ParameterBilling.TextCExtraTotalAttribute.Value);
									}
								}
							}
							//Replace the <DetailSubTotalValue> tag for extras and fees associated with an actual student
							else if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailSubTotalValue&gt;&gt;".ToLower())
							{
								string sumAmountFee = string.Empty;
								string sumAmountCredit = string.Empty;
								string sumAmountExtra = string.Empty;
								string sumAmountCExtra = string.Empty;

								// Subtotals sum amount plus VAT per charge type for this
								// payer_student_link_id rather than for the whole group, and an
								// empty result counts as 0. The combined layout adds fee to credit
								// and extra to credit extra, so fee 200 and credit 30 give 230.
								// The separate layout shows the single type's sum.
								sumAmountFee = DataSetBills.Tables[0].Compute("sum(amount)+ sum(vat_amount)", "charge_code_type = 'FEE'" + " and " + " payer_student_link_id ='" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "'").ToString();
							    sumAmountCredit = DataSetBills.Tables[0].Compute("sum(amount)+ sum(vat_amount)", "charge_code_type = 'CREDIT'" + " and " + "payer_student_link_id ='" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "'").ToString();
							    sumAmountExtra = DataSetBills.Tables[0].Compute("sum(amount)+ sum(vat_amount)", "charge_code_type = 'EXTRA'" + " and " + "payer_student_link_id='" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "'").ToString();
							    sumAmountCExtra = DataSetBills.Tables[0].Compute("sum(amount)+ sum(vat_amount)", "charge_code_type = 'CEXTRA'" + " and " + "payer_student_link_id='" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "'").ToString();
							
							    decimal feeTotal = 0;
							    decimal creditTotal = 0;
							    decimal extraTotal = 0;
							    decimal cextraTotal = 0;
							
							    decimal feesCreditTotal = 0;
							    decimal extraCreditTotal = 0;
							
							if (sumAmountFee.Trim().Length > 0)
							{
							    feeTotal = Convert.ToDecimal(sumAmountFee);
							}
							if (sumAmountCredit.Trim().Length > 0)
							{
							    creditTotal = Convert.ToDecimal(sumAmountCredit);
							}
							if (sumAmountExtra.Trim().Length > 0)
							{
							    extraTotal = Convert.ToDecimal(sumAmountExtra);
							}
							if (sumAmountCExtra.Trim().Length > 0)
							{
							    cextraTotal = Convert.ToDecimal(sumAmountCExtra);
							}
							
							feesCreditTotal = feeTotal + creditTotal;
							extraCreditTotal = extraTotal + cextraTotal;
							
							if (resultingReport.ToString().IndexOf(TAG_FOR_COMBINEDTOTALTAGS_IDENTIFICATION) > -1)
							{
								if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "fee" || billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "credit")
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), feesCreditTotal.ToString(formatToBeShown));
								}
								else
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), extraCreditTotal.ToString(formatToBeShown));
								}
							}
							else if (resultingReport.ToString().IndexOf(TAG_FOR_SEPERATETOTALTAGS_IDENTIFICATION) > -1)
							{
								if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "fee")
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), feeTotal.ToString(formatToBeShown));
								}
								else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "extra")
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), extraTotal.ToString(formatToBeShown));
								}
								else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "credit")
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), creditTotal.ToString(formatToBeShown));
								}
								else if (billForLoop[EnumeratorBills.Value.ToString()].ToString().ToLower() == "cextra")
								{
									resultingReport.Replace(EnumeratorBills.Key.ToString(), cextraTotal.ToString(formatToBeShown));
								}
							}
							}
							//Replace the <DetailAmount> and <DetailVATAmount> tag for extras and fees associated with an actual student
							else if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailAmount&gt;&gt;".ToLower()
								     || EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailVATAmount&gt;&gt;".ToLower())
							{
								// A blank amount is shown as 0 in formatToBeShown rather than left
								// empty.
								decimal sumAmount = 0;
								if (billForLoop[EnumeratorBills.Value.ToString()].ToString().Trim().Length > 0)
								{
									sumAmount = Convert.ToDecimal(billForLoop[EnumeratorBills.Value.ToString()].ToString());
								}
								resultingReport.Replace(EnumeratorBills.Key.ToString(), sumAmount.ToString(formatToBeShown));
                        }
							// Replace the format of the address if it is the payer_address column value which has the <<Address>> tag
							if (EnumeratorBills.Value.ToString() == "payer_address")
							{
								resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharactersForAddress(billForLoop[EnumeratorBills.Value.ToString()].ToString()));
							}
							// Add the number of bill notes lines to the line count of the page
							else if (EnumeratorBills.Value.ToString() == "bill_notes")
							{
								// Each started block of 100 note characters counts as one page
								// line, so 250 characters add 3. The tag must be found past index
								// 0 for the lines to count and the note to be inserted.
								string billNote = billForLoop[EnumeratorBills.Value.ToString()].ToString();

								if (resultingReport.ToString().IndexOf(EnumeratorBills.Key.ToString()) > 0)
								{
								billIndex += Convert.ToInt32(Math.Ceiling(billNote.Length / 100.0));

								resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharactersForAddress(billNote));
								}
							}
							else	if (EnumeratorBills.Value.ToString() == "all_bill")
							{
								string allBillHeading = "	" + "	" + billForLoop[EnumeratorBills.Value.ToString()].ToString();	
								resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharacters(allBillHeading));
							}
							else
							{
								resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharacters(billForLoop[EnumeratorBills.Value.ToString()].ToString()));
							}

						
					}
					else if (EnumeratorBills.Value.ToString().ToLower() == "GrossTotal".ToLower())
					{
						// The gross total is the line's amount plus VAT, with blanks counted as 0.
						// A line without a charge_code gets an empty cell instead.
						decimal GrossTotalAmount = 0;

						if (billForLoop["amount"].ToString().Trim().Length > 0)
						{
							GrossTotalAmount = Convert.ToDecimal(billForLoop["amount"].ToString());
						}
						if (billForLoop["vat_amount"].ToString().Trim().Length > 0)
						{
							GrossTotalAmount += Convert.ToDecimal(billForLoop["vat_amount"].ToString());
						}
						if (billForLoop.IsNull("charge_code"))
						{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), string.Empty);
						}
						else
						{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), GrossTotalAmount.ToString(formatToBeShown));
						}
					}
					else if (EnumeratorBills.Value.ToString().ToLower() == "TotalVATAmount".ToLower())
					{
						string totalVATAmount = string.Empty;
						// Payer-level bills total VAT over all rows with the payer id. Bill-level
						// bills total it over rows with the same payer_student_link_id and
						// all_bill value.
						if (isSingleBillPerPayer)
						{
							totalVATAmount = DataSetBills.Tables[0].Compute("sum(vat_amount)", columnName + " = '" + billForLoop[columnName].ToString() + "'").ToString();
                        }
						else
						{
							totalVATAmount = DataSetBills.Tables[0].Compute("sum(vat_amount)", "payer_student_link_id = '" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + billForLoop["all_bill"].ToString() + "'").ToString();

						}

						decimal totalVATValue = 0;
						if (totalVATAmount.Trim().Length > 0)
						{
							totalVATValue = Convert.ToDecimal(totalVATAmount);
						}

						resultingReport.Replace(EnumeratorBills.Key.ToString(), totalVATValue.ToString(formatToBeShown));
						}
					else if (EnumeratorBills.Value.ToString().ToLower() == "totalbillamount".ToLower())
						{
						string totalBillAmount = string.Empty;
						if (isSingleBillPerPayer)
						{
							// This uses the same grouping as the VAT total, with amount plus VAT.
							// The result is kept in summarisedTotal for finalbillamount, and an
							// empty result leaves it at 0.
							totalBillAmount = DataSetBills.Tables[0].Compute("sum(amount) + sum(vat_amount)", columnName + "= '" + billForLoop[columnName].ToString() + "'").ToString();
						}
						else
						{
							totalBillAmount = DataSetBills.Tables[0].Compute("sum(amount) + sum(vat_amount)", "payer_student_link_id = '" + billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID].ToString() + "' and all_bill = '" + billForLoop["all_bill"].ToString() + "'").ToString();
						}

						if (totalBillAmount.Trim().Length > 0)
						{
							summarisedTotal = Convert.ToDecimal(totalBillAmount);
							}
						
						resultingReport.Replace(EnumeratorBills.Key.ToString(), summarisedTotal.ToString(formatToBeShown));
						}
					else if (EnumeratorBills.Key.ToString().ToLower() == ("&lt;&lt;DetailPupilName_BillNumber&gt;&gt;").ToLower())
					{
						// The student name and bill number are separated by two tab characters.
						resultingReport.Replace(EnumeratorBills.Key.ToString(), billForLoop["student_name"].ToString() + '\t' + '\t' + billForLoop["bill_number"].ToString());
					}
					else if (EnumeratorBills.Value.ToString().Length == 0)
					{
								// An empty value stands for the group's BillTotal computed above;
								// a zero total leaves the tag blank.
								resultingReport.Replace(EnumeratorBills.Key.ToString(), BillTotal != 0 ? BillTotal.ToString(formatToBeShown) : string.Empty);
					}
					else if (EnumeratorBills.Value.ToString().ToLower() == "finalbillamount".ToLower())
					{
						decimal balanceFwdForPayer = new decimal(0);
						decimal finalBillAmount = new decimal(0);
						// In single-bill mode, the final amount adds every brought-forward row for
						// the payer. Otherwise it adds every row for the link id. For
						// example, a balance of 100 plus a total of 450 gives 550.
						if (payerStudentLinkDataViewForBalanceFwd != null && payerStudentLinkDataViewForBalanceFwd.Count > 0)
						{
							if (isSingleBillPerPayer)
							{
								// FindRows searches on the view's current Sort column, so the key
								// is set to match before each lookup.
								payerStudentLinkDataViewForBalanceFwd.Sort = COLUMN_NAME_FOR_PAYER_ID;
								DataRowView[] collectionAdvancedBalanceSingleBill = payerStudentLinkDataViewForBalanceFwd.FindRows(billForLoop[COLUMN_NAME_FOR_PAYER_ID]);
									
								if (collectionAdvancedBalanceSingleBill.Length > 0)
								{
									for (int rowVariable = 0; rowVariable < collectionAdvancedBalanceSingleBill.Length; rowVariable++)
									{
										balanceFwdForPayer += Convert.ToDecimal(collectionAdvancedBalanceSingleBill[rowVariable]["bf_balance"].ToString());
									}
								}
							}
							else
							{
								payerStudentLinkDataViewForBalanceFwd.Sort = COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID;
								DataRowView[] collectionAdvancedBalanceNotSingleBill = payerStudentLinkDataViewForBalanceFwd.FindRows(billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID]);
									
								if (collectionAdvancedBalanceNotSingleBill.Length > 0)
								{
									for (int rowVariable = 0; rowVariable < collectionAdvancedBalanceNotSingleBill.Length; rowVariable++)
									{
										balanceFwdForPayer += Convert.ToDecimal(collectionAdvancedBalanceNotSingleBill[rowVariable]["bf_balance"].ToString());
									}
								}
							}
						}

						finalBillAmount = balanceFwdForPayer + summarisedTotal;
								resultingReport.Replace(EnumeratorBills.Key.ToString(), finalBillAmount.ToString(formatToBeShown));
							}
							else if (DataSetBills.Tables.Count > 3 && DataSetBills.Tables[3].Columns.Contains(EnumeratorBills.Value.ToString()))
							{
						// Link table columns come from the first link row matching this line's
						// payer_student_link_id. No view or no match blanks the tag.
						if (payerStudentLinkDataView == null)
						{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), string.Empty);
						}
						else
						{
							DataRowView[] collectionPayerStudents = payerStudentLinkDataView.FindRows(billForLoop[COLUMN_NAME_FOR_PAYER_STUDENT_LINK_ID]);
							if (collectionPayerStudents.Length > 0)
							{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), FeesUtilities.ConvertXmlCharacters(collectionPayerStudents[0][EnumeratorBills.Value.ToString()].ToString()));
							}
							else
							{
										resultingReport.Replace(EnumeratorBills.Key.ToString(), string.Empty);
							}
						}
							}
							else
							{
						// For the remaining tags, SystemDate takes the entry's value text itself
						// and the two VAT heading tags take fixed labels. Whatever copy is still
						// present is then blanked, so unmatched tags never reach the output.
						if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;SystemDate&gt;&gt;".ToLower())
						{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), EnumeratorBills.Value.ToString());
						}

						if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailVATRateHeading&gt;&gt;".ToLower())
									{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), "VAT Rate");
						}
						if (EnumeratorBills.Key.ToString().ToLower() == "&lt;&lt;DetailVATAmountHeading&gt;&gt;".ToLower())
								{
							resultingReport.Replace(EnumeratorBills.Key.ToString(), "VAT Amount");
										}
                        resultingReport.Replace(EnumeratorBills.Key.ToString(), string.Empty);
                    }
				
				}

				// This row's keys become the baseline for the next row's group, student and
				// bill-id comparisons.
				oldBill = currentBill + billForLoop[columnName].ToString();
				oldStudentID = Convert.ToInt32(billForLoop["student_id"].ToString());
				oldBillIdInLoop = Convert.ToInt32(billForLoop[COLUMN_NAME_FOR_BILL_ID].ToString());
			}

				// The last group is closed after the loop; in preview this closes the single
				// combined document.
				resultingReport.Append(endConstants);
				{
					if (preview)
					{
						// This undoes the wrap for the final section only. The last wrapper
						// paragraph, found by its serialized opening with the namespace
						// declaration, becomes bare section tags through the ranged Replace, and
						// earlier section breaks stay inside their paragraphs.
						int indexOfEndSectionTag = resultingReport.ToString().LastIndexOf("<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr");
						if (indexOfEndSectionTag > 0)
						{
							resultingReport.Replace("<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr", START_SECTION_BREAK_TAG, indexOfEndSectionTag, "<w:p xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:pPr><w:sectPr".Length);
							int indexOfSectionPrTag = resultingReport.ToString().LastIndexOf("</w:sectPr></w:pPr></w:p>");
                            resultingReport.Replace("</w:sectPr></w:pPr></w:p>", END_SECTION_BREAK_TAG, indexOfSectionPrTag, "</w:sectPr></w:pPr></w:p>".Length);



						}

					}
				// Identification columns are stripped from the final document in both modes.
				RemoveIdentificationColumns(resultingReport);
				// The last group's bill id is added only here, because no id change follows it.
				// With no bill rows, the list holds a single 0 and the document holds just the
				// prolog and tail.
				if (!preview)
				{
					billIds.Add(currentBillIdInLoop);
					writeBillstoFiles(billIds, resultingReport);
				}

                // Outside preview, this is only the last group's document, because the earlier
                // ones were written out and cleared.
                return resultingReport.ToString();
			}
		}
		#endregion
	}
}
