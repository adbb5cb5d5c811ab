/*
 * Imports a fees chart of accounts through a configured plug-in and saves chosen ledger accounts
 * through a stored procedure. Import reads the plug-in registration from the database, creates the
 * plug-in through the plug-in manager, takes the XML document it returns and picks one of two
 * loaders from the root element's schemaversion. Each loader checks the document against a schema
 * file, then refills importglAccounts, and for version 1.0 also vatglAccounts, before giving each
 * GL account its VAT account. Save sends glAccountsToSave as XML, reloads the fees cache and
 * resets the collections it wrote through. The constructor fills the caches first, so
 * GLAccountsInSystem starts from the cache.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml.Schema;
using SYMETRO.Plugins;
using SYMETRO.Entities;
using SYMETRO.Processes;
using System.Collections.Generic;
using System.Text;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class FeesImportChartOfAccountsDetail : ProcessBase
    {
        /// <summary>
        /// Plug-in folder below the application startup path; it is static so the pluginManager
        /// field initialiser can pass it in.
        /// </summary>
        private static string plugInPath = Path.Combine(Cache.ApplicationStartupPath, "Plugins\\Fees");
        /// <summary>
        /// Replaced with the fees cache's ledger collection in the constructor and again after each
        /// Save, so the empty instance here is never seen by callers.
        /// </summary>
        private FeesGeneralLedgers glAccountsInSystem = new FeesGeneralLedgers();
        private FeesGeneralLedgers vatglAccounts = new FeesGeneralLedgers();
        /// <summary>
        /// Rows parsed from the GLAccount elements of the last imported document; both loaders
        /// clear it before filling it.
        /// </summary>
        private FeesGeneralLedgers importglAccounts = new FeesGeneralLedgers();
        /// <summary>
        /// Only this collection is sent by Save and tracked by Changed and ClearChangeFlags.
        /// </summary>
        private FeesGeneralLedgers glAccountsToSave = new FeesGeneralLedgers();
        private FeesGeneralLedgers glAccountsAsperSelection = new FeesGeneralLedgers();
        private FeesGeneralLedgers glTypes = new FeesGeneralLedgers();
        private FeesGeneralLedgers copyOfGlAccountsToSave = new FeesGeneralLedgers();
        private FeesGeneralLedgers copyOfGlAccountsAsperSelection = new FeesGeneralLedgers();
        private ValidationErrors validationErrors = new ValidationErrors();

        public FeesGeneralLedgers GLAccountsInSystem
        {
            get { return glAccountsInSystem; }
        }
        public FeesGeneralLedgers VatglAccounts
        {
            get { return vatglAccounts; }
        }
        public FeesGeneralLedgers ImportglAccounts
        {
            get { return importglAccounts; }
        }
        public FeesGeneralLedgers GlAccountsToSave
        {
            get { return glAccountsToSave; }
        }
        public FeesGeneralLedgers GlAccountsAsperSelection
        {
            get { return glAccountsAsperSelection; }
        }

        public FeesGeneralLedgers GlTypes
        {
            get { return glTypes; }
            set { glTypes = value; }
        }
        public FeesGeneralLedgers CopyOfGlAccountsToSave
        {
            get { return copyOfGlAccountsToSave; }
        }
        public FeesGeneralLedgers CopyOfGlAccountsAsperSelection
        {
            get { return copyOfGlAccountsAsperSelection; }
        }

        public ValidationErrors Errors
        {
            get { return validationErrors; }
        }

        private FeesGeneralLedgers importedGlAccounts = new FeesGeneralLedgers();
        public PluginInfo plugInInfo = new PluginInfo();
        public SymetroPluginManager pluginManager = new SymetroPluginManager(plugInPath);
        /// <summary>
        /// Backing attribute for DeleteExistingGLCodes; it starts in the Unverified information
        /// domain.
        /// </summary>
        private BoolAttribute deleteExistingGLCodes = new BoolAttribute(InformationDomainEnum.Unverified); 
        public bool DeleteExistingGLCodes 
        {
            get { return deleteExistingGLCodes.Value; }
            set { deleteExistingGLCodes.Value = value; }
        }
        public BoolAttribute DeleteExistingGLCodesAttribute
        {
            get { return deleteExistingGLCodes; }
        }

        /// <summary>
        /// Group and lookup caches are filled before FeesCache is repopulated, and the fees cache
        /// must be repopulated before its GeneralLedgers are read on the next line.
        /// </summary>
        public FeesImportChartOfAccountsDetail()
        {
             //Populate the Group Cache
            GroupCache.Populate();
            //Populate Lookup Cache
            LookupCache.Populate();
            FeesCache.Repopulate();
            glAccountsInSystem = SYMETRO.Entities.FeesCache.GeneralLedgers;
        }

        [DatabaseCommandAttribute(SpName = "symetro.Fees_pix_FeesImportChartOfAccountsDetail_Save")]
        public bool Save()
        {
            bool saveStatus = false;
            // The stored procedure name comes from the DatabaseCommandAttribute on this method.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // The whole set of accounts to save goes as one XML parameter, built by GetSaveXML.
            addCommandParameter(cmd, "@glCode_XML", glAccountsToSave.GetSaveXML());
            addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

            // The command runs and commits inside the transaction; if ExecuteNoResult throws,
            // Commit is skipped and the exception leaves this method, so true is only returned
            // after a committed save.
            using (DatabaseTransaction t = new DatabaseTransaction())
            {
                Database db = Cache.CurrentDatabase;
                db.ExecuteNoResult(cmd);
                t.Commit();

                // The cache is reloaded after the commit so that the accounts just saved appear in
                // the GLAccountsInSystem collection set below.
                FeesCache.Repopulate();

                glAccountsInSystem = new FeesGeneralLedgers();
                glAccountsToSave = new FeesGeneralLedgers();
                copyOfGlAccountsToSave = new FeesGeneralLedgers();


                glAccountsInSystem = SYMETRO.Entities.FeesCache.GeneralLedgers;
                saveStatus = true;
                // Change flags are cleared on the new, empty glAccountsToSave, so Changed reports
                // false straight after a save.
                ClearChangeFlags();
            }

            return saveStatus;
        }

        [DatabaseCommandAttribute(SpName = "symetro.symetro_pix_Plugin_Details_Load")]
        public void PopulatePlugInDetails()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // Looks up the plug-in registered for the chart-of-accounts interface by its full
            // interface name.
            addCommandParameter(cmd, "@interface", "SYMETRO.Plugins.IChartOfAccounts");
            Database db = Cache.CurrentDatabase;
            DataSet ds = db.RetrieveDataSet(cmd);

            // Only the first row is used; with no rows plugInInfo keeps whatever values it already
            // held, which Import detects as a null ContainingAssembly on a fresh instance.
            if (ds.Tables[0].Rows.Count > 0)
            {
                plugInInfo.PluginType = ds.Tables[0].Rows[0]["class_full_name"].ToString();
                plugInInfo.ContainingAssembly = ds.Tables[0].Rows[0]["assembly_full_name"].ToString();
                plugInInfo.PluginiType = ds.Tables[0].Rows[0]["interface"].ToString();
            }
        }

        public void ClearChangeFlags()
        {
            glAccountsToSave.ClearChangeFlags();
            return;
        }

        /// <summary>
        /// Reports changes to glAccountsToSave only; the other collections are not consulted.
        /// </summary>
        public Boolean Changed()
        {
            return glAccountsToSave.Changed();
        }

        public bool Import()
        {
            // Plug-in details must be loaded before createInstanceOf, since plugInInfo supplies
            // the type and assembly to instantiate.
            PopulatePlugInDetails();

            if (plugInInfo.ContainingAssembly == null)
            {
                Cache.StatusMessage("In order to import the Chart Of Accounts the import method must first be specified through Tools | Fees Billing | Parameters – Panel 2: Chart Of Accounts Import Facility", UserMessageEventEnum.WarningMessage);

                return false;
            }
            IChartOfAccounts plugIn = pluginManager.createInstanceOf(plugInInfo) as IChartOfAccounts;

            // Covers both a failed creation and a created type that does not implement
            // IChartOfAccounts, since the as cast yields null.
            if (plugIn == null)
                   {
                       Cache.StatusMessage("In order to import the Chart Of Accounts the import method must first be specified through Tools | Fees Billing | Parameters – Panel 2: Chart Of Accounts Import Facility", UserMessageEventEnum.WarningMessage);
                        return false;
                   }

            XmlDocument doc = plugIn.GetGeneralLedgers();
            // A null document or one with no content stops the import before any collection is
            // cleared, so the previous import stays in place.
            if (doc == null || doc.InnerXml == "")
            {
                Cache.StatusMessage("No data found for import.", UserMessageEventEnum.WarningMessage);
                return false;
            }

            // Format, schema and VAT-code failures all return false here; a root with no
            // schemaversion or an unknown version returns false without any status message.
            if (!loadGLAccounts(doc))
            {
                return false;
            }
            return true;
        }

        private bool loadGLAccounts(XmlDocument importDoc)
        {
            XmlNamespaceManager nms = new XmlNamespaceManager(importDoc.NameTable);
            nms.AddNamespace("default", "http://britevik.co.uk/symetro/fees/GlAccDef");
            // The path is relative to the document node, so it matches only a root element named
            // GeneralLedger in the import namespace.
            XmlNodeList nodeList = importDoc.SelectNodes("default:GeneralLedger", nms);

            // Version 1.0 carries separate cost centre, ledger and fund parts and VAT codes;
            // version 0.9 carries only a ready-made code and description per account.
            if (nodeList != null && nodeList.Count > 0 && nodeList[0].Attributes["schemaversion"] != null)
            {
                if (nodeList[0].Attributes["schemaversion"].Value == "1.0")
                {
                    return loadGLAccountsFromXML(importDoc);
                }
                else if(nodeList[0].Attributes["schemaversion"].Value == "0.9")
                {
                    return loadGLAccountsFromCSV(importDoc);
                }
            }
            return false;
        }

         private bool loadGLAccountsFromXML(XmlDocument importDoc)
        {
            // Schema validation runs before the collections are cleared, so a document that fails
            // it leaves the earlier import untouched.
            if (!validateAgaintXSD(importDoc, true))
            {
                return false;
            }

            importglAccounts.Value.Clear();
            vatglAccounts.Value.Clear();

            XmlNamespaceManager nms = new XmlNamespaceManager(importDoc.NameTable);
            nms.AddNamespace("default", "http://britevik.co.uk/symetro/fees/GlAccDef");

            XmlNodeList nodeList = importDoc.SelectNodes("default:GeneralLedger/default:GLAccounts/default:GLAccount", nms);

            foreach (XmlNode node in nodeList)
            {
                FeesGeneralLedger fGl = new FeesGeneralLedger();

                XmlAttribute att = node.Attributes["LedgerType"];
                fGl.GlType = att.Value;

                att = node.Attributes["CostCentreCode"];
                fGl.CostCentreCode = att.Value;
                
                att = node.Attributes["LedgerCode"];
                fGl.LedgerCode = att.Value;
                
                att = node.Attributes["FundCode"];
                fGl.FundCode = att.Value;

                att = node.Attributes["CostCentreDescription"];
                fGl.CostCentreDescription = att.Value;

                att = node.Attributes["LedgerDescription"];
                fGl.LedgerDescription = att.Value;

                // A blank defaultvatcode becomes -1, meaning no VAT code; any other value is the
                // index of a vatcode element, matched later in validateVatCodes and
                // loadApprVatAccForGL.
                att = node.Attributes["defaultvatcode"];

                if (att.Value != "")
                {
                    fGl.DefaultVatCodeIndex = Convert.ToInt32(att.Value);
                }
                else
                {
                    fGl.DefaultVatCodeIndex = -1;
                }

                // The GL code joins only the non-empty parts; for example cost centre 100, ledger
                // 4000 and no fund give 100-4000.
                fGl.GlCode = createHyphenSeperatedCode(fGl.CostCentreCode, fGl.LedgerCode, fGl.FundCode);

                List<string> strList = new List<string>();

                if (fGl.CostCentreDescription != "")
                {
                    strList.Add(fGl.CostCentreDescription);
                }

                if (fGl.LedgerDescription != "")
                {
                    strList.Add(fGl.LedgerDescription);
                }

                // The description joins the non-empty descriptions the same way, so an account
                // with only a ledger description gets that text alone with no hyphen.
                fGl.GlDescription = string.Join("-", strList.ToArray());

                // When two elements produce the same GL code, the first is kept and later ones are
                // dropped.
                if (!importglAccounts.ContainsGlCode(fGl.GlCode))
                {
                    importglAccounts.Value.Add(fGl);
                }

            }

            // VAT codes are read into the same ledger type, with their own index attribute stored
            // in DefaultVatCodeIndex so GL accounts can refer to them.
            nodeList = importDoc.SelectNodes("default:GeneralLedger/default:vatcodes/default:vatcode", nms);

            foreach (XmlNode node in nodeList)
            {
                FeesGeneralLedger fGl = new FeesGeneralLedger();

                XmlAttribute att = node.Attributes["LedgerType"];
                fGl.GlType = att.Value;

                att = node.Attributes["CostCentreCode"];
                fGl.CostCentreCode = att.Value;

                att = node.Attributes["LedgerCode"];
                fGl.LedgerCode = att.Value;

                att = node.Attributes["FundCode"];
                fGl.FundCode = att.Value;

                att = node.Attributes["CostCentreDescription"];
                fGl.CostCentreDescription = att.Value;

                att = node.Attributes["LedgerDescription"];
                fGl.LedgerDescription = att.Value;

                att = node.Attributes["index"];

                if (att.Value != "")
                {
                    fGl.DefaultVatCodeIndex = Convert.ToInt32(att.Value);
                }
                else
                {
                    fGl.DefaultVatCodeIndex = -1;
                }

                List<string> strList = new List<string>();

                if (fGl.CostCentreDescription != "")
                {
                    strList.Add(fGl.CostCentreDescription);
                }

                if (fGl.LedgerDescription != "")
                {
                    strList.Add(fGl.LedgerDescription);
                }

                fGl.GlCode = createHyphenSeperatedCode(fGl.CostCentreCode, fGl.LedgerCode, fGl.FundCode);

                fGl.GlDescription = string.Join("-", strList.ToArray());

                if (!vatglAccounts.ContainsGlCode(fGl.GlCode))
                {
                    vatglAccounts.Value.Add(fGl);
                }
            }


            // Runs after both lists are filled, since each GL account's VAT index is checked
            // against the whole VAT list.
            if (!validateVatCodes())
            {
                Cache.StatusMessage("XML is not valid", UserMessageEventEnum.WarningMessage);
                return false;
            }

            // VAT accounts are linked only after every index has been found, so no GL account is
            // left with an index that matches nothing.
            loadApprVatAccForGL();

            return true;
        }

        private bool loadGLAccountsFromCSV(XmlDocument importDoc)
        {
            // Version 0.9 uses the CSV schema file and has no VAT section, so vatglAccounts is
            // left empty and no VAT linking is done.
            if (!validateAgaintXSD(importDoc,false))
            {
                return false;
            }

            importglAccounts.Value.Clear();
            vatglAccounts.Value.Clear();

            XmlNamespaceManager nms = new XmlNamespaceManager(importDoc.NameTable);
            nms.AddNamespace("default", "http://britevik.co.uk/symetro/fees/GlAccDef");
            XmlNodeList nodeList = importDoc.SelectNodes("default:GeneralLedger/default:GLAccounts/default:GLAccount", nms);

            foreach (XmlNode node in nodeList)
            {
                FeesGeneralLedger fGl = new FeesGeneralLedger();

                XmlAttribute att = node.Attributes["Code"];
                // The code is taken as given, with no hyphen joining, and the text goes to
                // Description rather than GlDescription.
                fGl.GlCode = att.Value;

                att = node.Attributes["Description"];
                fGl.Description = att.Value;

                if (!importglAccounts.ContainsGlCode(fGl.GlCode))
                {
                    importglAccounts.Value.Add(fGl);
                }
            }



            return true;
        }

        /// <summary>
        /// Parts that are empty strings are skipped, so no leading, trailing or doubled hyphens
        /// appear; when all three are empty the result is an empty string.
        /// </summary>
        private string createHyphenSeperatedCode(string costCentreCode,string ledgerCode,string fundCode)
        {
            List<string> strList = new List<string>();

            if (costCentreCode != "")
            {
                strList.Add(costCentreCode);
            }

            if (ledgerCode != "")
            {
                strList.Add(ledgerCode);
            }

            if (fundCode != "")
            {
                strList.Add(fundCode);
            }

            return string.Join("-", strList.ToArray());
        }

        /// <summary>
        /// Each GL account takes the code of the VAT account whose index equals its own; if several
        /// VAT accounts share that index, the last one in the list wins.
        /// </summary>
        private void loadApprVatAccForGL()
        {
            foreach (FeesGeneralLedger impGLAcc in importglAccounts.Value)
            {
                foreach (FeesGeneralLedger vatAcc in vatglAccounts.Value)
                {
                    if (impGLAcc.DefaultVatCodeIndex == vatAcc.DefaultVatCodeIndex)
                    {
                        impGLAcc.DefaultVatCode = createHyphenSeperatedCode(vatAcc.CostCentreCode, vatAcc.LedgerCode, vatAcc.FundCode);
                    }
                }
            }
        }

        private bool validateAgaintXSD(XmlDocument doc, bool xmlValidate)
        {
            // Schema files are looked up next to the entry assembly's executable, not in the
            // plug-in folder.
            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            try
            {
                XmlSchemaSet schemaSet = new XmlSchemaSet();
               
                if (xmlValidate)
                {
                    schemaSet.Add("http://britevik.co.uk/symetro/fees/GlAccDef", Path.Combine(dir, "FeesGLImport.xsd"));
                }
                else
                {
                    schemaSet.Add("http://britevik.co.uk/symetro/fees/GlAccDef", Path.Combine(dir, "FeesGLCSVImport.xsd"));
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(schemaSet);

                // No validation event handler is set, so the first schema violation is thrown as
                // an exception while reading and caught below.
                XmlReader reader = XmlReader.Create(new MemoryStream(UTF8Encoding.ASCII.GetBytes(doc.OuterXml)), settings);

                // Reading to the end drives the validation; the loop body is empty on purpose.
                while (reader.Read())
                { }

                return true;
            }
            catch (XmlException ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);
                return false;
            }
            catch (XmlSchemaException ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);
                return false;
            }
            catch (Exception ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns false at the first GL account whose non-negative VAT index has no matching VAT
        /// code; for example, with VAT indexes 1 and 3, an account with index 3 passes and one with
        /// index 5 fails.
        /// </summary>
        private bool validateVatCodes()
        {
            foreach (FeesGeneralLedger fGL in importglAccounts.Value)
            {
                // Starting from the -1 test lets an account with no VAT code pass even when the
                // VAT list is empty and the inner loop never runs.
                bool foundValidVatCode = fGL.DefaultVatCodeIndex == -1;

                foreach (FeesGeneralLedger vatAcc in vatglAccounts.Value)
                {
                    // An index of -1 counts as valid whether or not the document has VAT codes.
                    if (fGL.DefaultVatCodeIndex == -1)
                    {
                        foundValidVatCode = true;
                    }
                    else if (fGL.DefaultVatCodeIndex == vatAcc.DefaultVatCodeIndex)
                    {
                        foundValidVatCode = true;
                        break;
                    }
                }

                if (!foundValidVatCode)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
