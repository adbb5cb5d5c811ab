/*
 * Keeps a list of FeesBill entries built from query result tables and turns them into XML
 * parameter text. The nine-table Populate picks which table drives the bills from the
 * singleBillPerPayer flag, and hands each driving row, with the other tables, to a FeesBill
 * constructor. The counting and XML methods then walk each bill's pupils, so their results grow
 * per pupil rather than per bill. GetSaveXMLContent also reads the ShouldSave flag that each bill
 * carries.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    /// <summary>
    ///  Holds a set of FeesBill objects.
    /// </summary>
    public class FeesBills : AbstractCollectionBase
    {
		public FeesBills()
		{
		}

		#region Attributes

		public override InformationDomainEnum InformationDomain{ get{ return InformationDomainEnum.Database; } }

		#endregion

		#region Methods

        protected override System.Type MemberEntityType
        {
            get{ return typeof (FeesBill); }
        }

        public override void Populate(DataTable dataTable)
        {
            FeesBill fbill;

            foreach (DataRow dRow in dataTable.Rows){
            
                fbill = new FeesBill();
                Add(fbill);
            }
            ClearChangeFlags();
        }

        /// <summary>
        /// With singleBillPerPayer true, one bill is made per payer row and the pupils table goes
        /// in as a lookup. Otherwise one bill is made per pupil row, with the payer table as the
        /// lookup and a constructor overload that takes no flag. Example: 3 payer rows and 7 pupil
        /// rows give 3 bills in the first case and 7 in the second. Bills are appended, so a second
        /// call keeps the earlier ones.
        /// </summary>
        public void Populate(DataTable dataTablePayer, DataTable dataTableTransactions, DataTable dataTablePupils, 
            DataTable dataCharges, DataTable total, DataTable bfBalance, DataTable instlaments, bool singleBillPerPayer, String billNotes)
        {
            FeesBill bill;
            //if user want to generate payer bill
            if (singleBillPerPayer)
            {
                foreach (DataRow dRow in dataTablePayer.Rows)
                {
                    bill = new FeesBill(dRow, dataTableTransactions, dataTablePupils, dataCharges, total, bfBalance, instlaments, singleBillPerPayer, billNotes);
                    Add(bill);
                }
            }
            else
            {
                foreach (DataRow dRow in dataTablePupils.Rows)
                {
                    bill = new FeesBill(dRow, dataTableTransactions, dataTablePayer, dataCharges, total, bfBalance, instlaments, billNotes);
                    Add(bill);
                }
            }
        }
        
        public XmlDocument ToXml()
        {
            XmlDocument document = new XmlDocument();
            XmlElement el = document.CreateElement("DataElemets");
            document.AppendChild(el);

            foreach(FeesBill fb in this)
            {
            }

            return document;
        }

        public int Add(FeesBill bill)
        {
            return List.Add(bill);
        }

        /// <summary>
        /// Appends only bills that IndexOf does not find here, so merging the same collection twice
        /// adds nothing the second time. Duplicates already in this list are left as they are.
        /// </summary>
        public void Add(FeesBills bills)
        {
            foreach (FeesBill bill in bills.List)
            {
                if (List.IndexOf(bill) < 0)
                    List.Add(bill);
            }
        }
        public void Remove(FeesBill bill)
        {
            List.Remove(bill);
        }

        /// <summary>
        /// Counts the total number of bills for all payers.
        /// Single bills for multiple payers will be counted multiple times.
        /// </summary>
        public int CountOfShouldSave()
        {
            // The counter grows once for each FeesPupil of each bill whose ShouldSave is true.
            // Example: a saved bill with two pupils and an unsaved bill with five give 2.
            int counter = 0;
            foreach (FeesBill fb in this)
            {
                if (fb.ShouldSave)
                {
                    foreach(FeesPupil fp in fb.pupils)
                    {
                        counter++;
                    }
                }
            }
            return counter;

        }
        /// <summary>
        /// Counts the total number for single bills for all payers.
        /// </summary>
        public int CountOfSingleBills()
        {
            // This is the same walk as CountOfShouldSave without the ShouldSave filter, so every
            // pupil of every bill counts.
            int counter = 0;
            foreach (FeesBill fb in this)
            {
                foreach (FeesPupil fp in fb.pupils)
                {
                    counter++;
                }
            }
            return counter;

        }
        /// <summary>
        /// Returns the underlying list through an as-cast, which yields null instead of throwing if
        /// the cast does not hold.
        /// </summary>
        public CollectionBase GetList()
        {
            return List as CollectionBase;
        }

        #region "Generate xml for save / saveas"

        /// <summary>
        /// Only pupils of bills flagged ShouldSave add rows, and each pupil writes its own row
        /// through BuildSaveXML. The column names come from FeesBill rather than from the pupils.
        /// With nothing flagged, the text is built from an empty parameter.
        /// </summary>
        public String GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            foreach (FeesBill fb in this)
            {
                if (fb.ShouldSave)
                {
                    foreach (FeesPupil fp in fb.pupils)
                    {
                        fp.BuildSaveXML(xmlParam);
                    }
                }
            }

            return xmlParam.XMLContent(FeesBill.GetBillsXMLColumnNames());
        }

        /// <summary>
        /// Unlike the save text, every bill is included whatever its ShouldSave value. Each pupil
        /// row is given its bill's payer reference, and useGiroNo is passed through unchanged.
        /// </summary>
        public String GetSaveXMLContentForAuditLog(int useGiroNo)
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (FeesBill fb in this)
            {
                foreach (FeesPupil fp in fb.pupils)
                {
                    fp.BuildSaveXMLForAuditLog(xmlParam, fb.payer.PayerRef, useGiroNo);
                }
            }
            return xmlParam.XMLContent(FeesBill.GetSaveXMLColumnNamesForAuditLog());
        }
	
		#endregion

        public int IndexOf(object obj)
        {
            return List.IndexOf(obj);
        }

        #endregion

        #region Indexer

        /// <summary>
        /// The getter uses an as-cast, so a slot holding anything but a FeesBill reads back as
        /// null. The setter stores the value without a type check.
        /// </summary>
        public FeesBill this[int index]
        {
            get { return List[index] as FeesBill; }
            set { List[index] = value; }
        }

        #endregion
    }
}
