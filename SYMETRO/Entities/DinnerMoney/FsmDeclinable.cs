/*
 * Lets a user mark pupils as declining free school meals and then saves those marks. FsmDeclinable
 * wraps a TransactionLine, reads the person, name and registration group from it, and keeps its
 * own declined flag. FsmDeclinableCollection maps each person ID to a declined flag. Its loading
 * constructor sets every flag to false. Update copies the flags back from a list of FsmDeclinable
 * items. GetFsmDeclinableCollectionSaveXMLContent then writes only the person IDs whose flag is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{

    public class FsmDeclinable
    {
        readonly private TransactionLine transactionLine;
        /// <summary>
        /// Starts as false and is changed only through the Declined setter.
        /// </summary>
        private bool declined;


        public FsmDeclinable(TransactionLine transactionLine)
        {
            this.transactionLine = transactionLine;
            this.declined = false;
        }

        public int PersonID
        {
            get { return this.transactionLine.PersonID; }
        }

        public string StudentName
        {
            get { return this.transactionLine.ChosenListName; }
        }

        public string RegistrationGroupName
        {
            get { return this.transactionLine.RegistrationGroup; }
        }

        public bool Declined
        {
            get { return this.declined; }
            set { this.declined = value; }
        }
    }

    public class FsmDeclinableCollection : IEnumerable<KeyValuePair<int, bool>>
    {
        private Dictionary<int, bool> data;

        public FsmDeclinableCollection()
        {
            InitialiseData(0);
        }

        public FsmDeclinableCollection(DataTable dataTable)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");

            InitialiseData(dataTable.Rows.Count);

            // One attribute is reused for every row; each BindAttribute call overwrites the value
            // bound from the previous row.
            IntegerAttribute personIDAttribute = new IntegerAttribute(InformationDomainEnum.DinnerMoney);
            foreach (DataRow dataRow in dataTable.Rows)
            {
                SqlBinding.BindAttribute(dataRow, "person_id", personIDAttribute);

                // Rows whose person_id is null are skipped, so those people are never eligible.
                if (!personIDAttribute.IsNull)
                {
                    // Dictionary.Add throws ArgumentException if the table holds the same
                    // person_id twice.
                    this.data.Add(personIDAttribute.Value, false);
                }
            }
        }

        private void InitialiseData(int capacity)
        {
            this.data = new Dictionary<int, bool>(capacity);
        }

        /// <summary>
        /// True for every person loaded from the table, and also for any person that Update has
        /// added.
        /// </summary>
        public bool Eligible(int personID)
        {
            return data.ContainsKey(personID);
        }

        public void Update(List<FsmDeclinable> students)
        {
            foreach (FsmDeclinable forSaveStudent in students)
            {
                // The indexer adds a missing key instead of throwing, so a student who was not
                // loaded becomes an entry here.
                data[forSaveStudent.PersonID] = forSaveStudent.Declined;
            }
        }

        public int Count
        {
            get { return data.Count; }
        }

        /// <summary>
        /// Build XML schema for save.
        /// </summary>
        public string GetFsmDeclinableCollectionSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (KeyValuePair<int, bool> kvp in data)
            {
                // Example: the data {12: false, 34: true} produces one XML row, holding 34.
                if (kvp.Value) // the FSM decline field is true
                {
                    xmlParameter.AppendData(kvp.Key);   // the person ID
                }
            }

            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }

        /// <summary>
        /// One column, which matches the single value appended for each declined person.
        /// </summary>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] { "person_id" };
        }

        #region IEnumerable<KeyValuePair<int, bool>> Members

        IEnumerator<KeyValuePair<int, bool>> IEnumerable<KeyValuePair<int, bool>>.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        #endregion


        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        #endregion
    }
}
