/*
 * Builds the lists of service terms, posts, superannuation schemes and financial subgroups that
 * contracts choose from, and holds them in static fields. ServiceTermCache.Populate reads up to
 * four tables of a DataSet by position and turns each row into a ServiceTermSummary, Post,
 * SuperannuationSummary or FinancialSubgroup. It fills new collections first and only then
 * replaces the shared fields, sets Initialised and clears DataChanged. Until the first Populate,
 * the getters return the empty collections the fields start with. Month wraps a month number with
 * invariant-culture names, and GetMonths builds the twelve months once, on its first call.
 */
using System;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A service term as a search or a list of choices shows it.
    /// </summary>
    public class ServiceTermSummary : IIDCodeDescriptionEntity
    {
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute code = new StringAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private StringAttribute description = new StringAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);
        private ObjectAttribute timeStamp = new ObjectAttribute(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY);

        public ServiceTermSummary(DataRow row)
        {
            SqlBinding.BindAttribute(row, "service_term_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "rowversion", timeStamp);
        }

        public int ID { get { return id.Value; } }
        public string Code { get { return code.Value; } }

        /// <summary>
        /// Only Description has a setter; ID, Code and TimeStamp keep the values bound from the
        /// row.
        /// </summary>
        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        /// <summary>The term's row version, which a contract save sends to show which version of the term it was made under.</summary>
        public object TimeStamp
        {
            get { return timeStamp.Value; }
        }
    }

    /// <summary>
    /// Service terms as a search lists them.
    /// </summary>
    public class ServiceTermSummaryCollection : AbstractCollection
    {
    }

    /// <summary>
    /// A month of the year, as a service term's increment month.
    /// </summary>
    public class Month : IIDCodeDescriptionEntity
    {
        private readonly int number;
        private string description;

        /// <summary>
        /// GetMonthName throws ArgumentOutOfRangeException for numbers outside 1 to 13, so a bad
        /// number fails here rather than later. The invariant culture gives the same English names
        /// on every machine: 3 gives "March", and Code gives "Mar".
        /// </summary>
        public Month(int number)
        {
            this.number = number;
            // The name is stored once here so the setter can replace it, while Code is worked out
            // again from the number on every read.
            description = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(number);
        }

        public int ID { get { return number; } }
        public string Code { get { return CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(number); } }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }

    /// <summary>
    /// The service term lists contracts choose from (terms, posts, superannuation schemes,
    /// financial subgroups), loaded once and again after a save marks them changed.
    /// </summary>
    public static class ServiceTermCache
    {
        // The tables per_pix_ServiceTermCache_Populate returns.
        private const int TABLE_SERVICE_TERMS = 0;
        private const int TABLE_POSTS = 1;
        private const int TABLE_SUPERANNUATIONS = 2;
        private const int TABLE_FINANCIAL_SUBGROUPS = 3;

        /// <summary>
        /// Stays false until the first Populate runs to its end; nothing shown sets it back to
        /// false.
        /// </summary>
        private static bool initialised;
        private static bool dataChanged;
        private static ServiceTermSummaryCollection serviceTerms = new ServiceTermSummaryCollection();
        private static AbstractCollection posts = new AbstractCollection();
        private static SuperannuationSummaryCollection superannuations = new SuperannuationSummaryCollection();
        private static AbstractCollection financialSubgroups = new AbstractCollection();
        private static AbstractCollection months;

        public static bool Initialised
        {
            get { return initialised; }
        }

        /// <summary>Set by a save of service term data, so the next Populate reloads the lists.</summary>
        public static bool DataChanged
        {
            get { return dataChanged; }
            set { dataChanged = value; }
        }

        /// <summary>
        /// Tables are found by position, so the DataSet must list them in the order of the TABLE_
        /// constants. A missing trailing table gives an empty list rather than an error.
        /// </summary>
        public static void Populate(DataSet dataSet)
        {
            ServiceTermSummaryCollection newServiceTerms = new ServiceTermSummaryCollection();
            AbstractCollection newPosts = new AbstractCollection();
            SuperannuationSummaryCollection newSuperannuations = new SuperannuationSummaryCollection();
            AbstractCollection newFinancialSubgroups = new AbstractCollection();
            foreach (DataRow row in rows(dataSet, TABLE_SERVICE_TERMS))
            {
                newServiceTerms.Add(new ServiceTermSummary(row));
            }
            foreach (DataRow row in rows(dataSet, TABLE_POSTS))
            {
                newPosts.Add(new Post(row));
            }
            foreach (DataRow row in rows(dataSet, TABLE_SUPERANNUATIONS))
            {
                newSuperannuations.Add(new SuperannuationSummary(row));
            }
            foreach (DataRow row in rows(dataSet, TABLE_FINANCIAL_SUBGROUPS))
            {
                newFinancialSubgroups.Add(new FinancialSubgroup(row));
            }
            // The fields are replaced only after every row has been read. If a row constructor
            // throws, the previous lists stay in place and both flags keep their old values.
            serviceTerms = newServiceTerms;
            posts = newPosts;
            superannuations = newSuperannuations;
            financialSubgroups = newFinancialSubgroups;
            initialised = true;
            dataChanged = false;
        }

        /// <summary>
        /// A table index past the end yields the rows of a new empty table. For example, a DataSet
        /// with two tables gives empty superannuation and financial subgroup lists.
        /// </summary>
        private static DataRowCollection rows(DataSet dataSet, int table)
        {
            return dataSet.Tables.Count > table ? dataSet.Tables[table].Rows : new DataTable().Rows;
        }

        /// <summary>
        /// Returns the shared collection itself, not a copy. A later Populate assigns a new object
        /// to the field, so a reference held from an earlier call keeps the older list.
        /// </summary>
        public static AbstractCollection GetServiceTerms()
        {
            return serviceTerms;
        }

        public static AbstractCollection GetPosts()
        {
            return posts;
        }

        public static AbstractCollection GetSuperannuations()
        {
            return superannuations;
        }

        public static AbstractCollection GetFinancialSubgroups()
        {
            return financialSubgroups;
        }

        /// <summary>The twelve months, January (ID 1) to December (ID 12).</summary>
        public static AbstractCollection GetMonths()
        {
            // Populate never touches the months, and nothing else sets the field, so one list of
            // twelve Month objects is built and then reused.
            if (months == null)
            {
                AbstractCollection all = new AbstractCollection();
                for (int month = 1; month <= 12; month++)
                {
                    all.Add(new Month(month));
                }
                months = all;
            }
            return months;
        }
    }
}
