/*
 * Collects FeesStatement entries built from payer, pupil, transaction, brought-forward and total
 * tables, one statement per payer or one per pupil as the caller chooses. It also turns every
 * pupil of every statement into a payer_id and amount row for a database XML parameter. The rest
 * of the class is a thin typed wrapper over the base list.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    /// <summary>
    ///  Holds a set of FeesStatements objects.
    /// </summary>
    public class FeesStatements : AbstractCollectionBase
    {
        public FeesStatements()
        {
        }

        #region Attributes

        public override InformationDomainEnum InformationDomain{ get{ return InformationDomainEnum.Database; } }

        #endregion

        #region Methods

        protected override System.Type MemberEntityType
        {
            get{ return typeof (FeesStatement); }
        }

        public override void Populate(DataTable dataTable)
        {
            FeesStatement fst;

            foreach (DataRow dRow in dataTable.Rows){
                
                fst = new FeesStatement();
                Add(fst);
            }
            ClearChangeFlags();
        }

        /// <summary>
        /// With singleStatementPerPayer true, each payer row drives a statement that gathers its
        /// pupils. Otherwise each pupil row drives its own statement, and its payer is looked up in
        /// the payers table. New statements are appended to those already held.
        /// </summary>
        public void Populate(DataTable dataTablePayers, DataTable dataTablePupils,
                             DataTable dataTableTransactions, DataTable dataTableBfbalance, DataTable dataTableTotals, bool singleStatementPerPayer)
        {
            FeesStatement tmpStatement;
            //if user want to generate payer statemenet
            if (singleStatementPerPayer)
            {
                foreach (DataRow dRow in dataTablePayers.Rows)
                {
                    tmpStatement = new FeesStatement(dRow, dataTablePupils, dataTableTransactions, dataTableBfbalance, dataTableTotals);
                    Add(tmpStatement);
                }
            }
            else
            {
                foreach (DataRow dRow in dataTablePupils.Rows)
                {
                    tmpStatement = new FeesStatement(dRow, dataTablePayers, dataTableTransactions,dataTableBfbalance,dataTableTotals, false);
                    Add(tmpStatement);
                }
            }
        }

        private bool contains(int payerId, int payerStudentLinkId)
        {
            foreach (FeesStatement fst in this)
            {
                foreach (FeesPupil fp in fst.pupils)
                {
                    if (fp.PayerID == payerId && fp.PayerStudentLinkID == payerStudentLinkId)
                        return true;
                }
            }

            return false;

        }

        public int Add(FeesStatement st)
        {
            return List.Add(st);
        }

        /// <summary>
        /// Skips any statement IndexOf already finds here, so merging the same collection twice
        /// adds each statement only once.
        /// </summary>
        public void Add(FeesStatements statements)
        {
            foreach (FeesStatement st in statements.List)
            {
                if (List.IndexOf(st) < 0)
                    List.Add(st);
            }
        }

        public void Remove(FeesStatement st)
        {
            List.Remove(st);
        }

        public System.Collections.CollectionBase GetList()
        {
            return List as CollectionBase;
        }

        public int IndexOf(object obj)
        {
            return List.IndexOf(obj);
        }
        #endregion

        #region Indexer

        public FeesStatement this[int index]
        {
            get { return List[index] as FeesStatement; }
            set { List[index] = value; }
        }

        #endregion

        #region "Save PayerId XML"

        /// <summary>
        /// The order must line up with the two values GeneratePayerIDXML puts in each row: the
        /// payer id first, then the amount.
        /// </summary>
        public static String[] GetPayerIDXmlColumnName()
        {
            return new string[] { "payer_id","amount"};
        }

        /// <summary>
        /// Writes one row per pupil, not per statement, so a payer with three pupils gives three
        /// rows with the same payer_id. The amount is the pupil's gross statement total plus its
        /// brought-forward balance. Example: 150 and -30 give 120.
        /// </summary>
        public void GeneratePayerIDXML(DatabaseXMLParameter xmlParam)
        {
            
            foreach (FeesStatement fst in this)
            {
                foreach (FeesPupil fp in fst.pupils)
                {
                    object[] col;
                    col = new object[2];
                    col[0] = fp.PayerID;
                    col[1] = (fp.TotalSatement + fp.BFbalance);                   
                    xmlParam.AppendData(col);
                }
            }
        }

        public String GetSaveXMLPayerIDContent()
        {
            // The parameter is fresh for each call, so the text covers only this collection.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            GeneratePayerIDXML(xmlParam);
            return xmlParam.XMLContent(GetPayerIDXmlColumnName());
        }
        #endregion
    }
}
