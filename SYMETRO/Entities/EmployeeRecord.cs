using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Where a staff record (or one of the records it holds) stands against the database. The
    /// processes name the same four states in several ways: Unchanged is also Original, Current,
    /// Active, None and unchanged; New is also Adding; Deleted is also Delete and deletedNew.
    /// </summary>
    public enum EmployeeState
    {
        Unchanged,
        New,
        Modified,
        Deleted,
        Original = Unchanged,
        Current = Unchanged,
        Active = Unchanged,
        None = Unchanged,
        unchanged = Unchanged,
        Adding = New,
        Delete = Deleted,
        deletedNew = Deleted
    }

    /// <summary>
    /// Helpers for the staff records.
    /// </summary>
    public static class EmployeeUtilities
    {
        /// <summary>
        /// The status the save procedures read: I (insert), U (update), D (delete), or empty for a
        /// record with nothing to save.
        /// </summary>
        public static string ConvertStateToString(EmployeeState state)
        {
            switch (state)
            {
                case EmployeeState.New:
                    return "I";
                case EmployeeState.Modified:
                    return "U";
                case EmployeeState.Deleted:
                    return "D";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// An attribute choosing one of the staff lookup values (see EmployeeCache.GetLookup).
        /// </summary>
        public static EntityAttribute LookupAttribute(string lookup, InformationDomainEnum informationDomain)
        {
            return new EntityAttribute(informationDomain, new AbstractCollectionReference(delegate { return EmployeeCache.GetLookup(lookup); }));
        }
    }

    /// <summary>
    /// A record a staff member's record holds (a contract, an absence, a check, ...). A record is
    /// New until it is loaded or saved; a loaded record turns Modified when one of its own values
    /// changes. Deleted is set by the editor.
    /// </summary>
    public abstract class EmployeeRecord
    {
        private EmployeeState state = EmployeeState.New;

        /// <summary>
        /// The record's own state: changes to the records it holds are saved with those records.
        /// </summary>
        public virtual EmployeeState State
        {
            get
            {
                if (state == EmployeeState.Unchanged)
                {
                    foreach (AbstractAttribute attribute in AbstractAttribute.AttributesOf(this))
                    {
                        if (!(attribute is ListAttribute) && attribute.Changed())
                        {
                            return EmployeeState.Modified;
                        }
                    }
                }
                return state;
            }
            set { state = value; }
        }

        /// <summary>The state, under the name some records use.</summary>
        public EmployeeState Status
        {
            get { return State; }
            set { State = value; }
        }

        public string StateToString()
        {
            return EmployeeUtilities.ConvertStateToString(State);
        }

        /// <summary>True when the record, or a record it holds, has something to save.</summary>
        public virtual bool Changed()
        {
            return State != EmployeeState.Unchanged || AbstractAttribute.Changed(this);
        }

        /// <summary>The values held become the unchanged ones, here and in the records held.</summary>
        public virtual void ClearChangeFlag()
        {
            AbstractAttribute.ClearChangeFlags(this);
            state = EmployeeState.Unchanged;
        }

        public virtual bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>Goes back to the values held when change flags were last cleared.</summary>
        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            if (state != EmployeeState.New)
            {
                state = EmployeeState.Unchanged;
            }
        }
    }

    /// <summary>
    /// The records of one kind a staff record holds. It is Modified when a record was added or
    /// taken out or any record has something to save, else Unchanged.
    /// </summary>
    public class EmployeeRecords<T> : ListAttribute, IEnumerable<T> where T : EmployeeRecord
    {
        public EmployeeRecords(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }

        public int Add(T record)
        {
            return Value.Add(record);
        }

        public void Remove(T record)
        {
            Value.Remove(record);
        }

        public int Count
        {
            get { return Value.Count; }
        }

        public EmployeeState State
        {
            get { return Changed() ? EmployeeState.Modified : EmployeeState.Unchanged; }
        }

        /// <summary>The state, under the name some collections use.</summary>
        public EmployeeState Status
        {
            get { return State; }
        }

        protected override bool isChanged()
        {
            if (base.isChanged())
            {
                return true;
            }
            foreach (T record in Value)
            {
                if (record.Changed())
                {
                    return true;
                }
            }
            return false;
        }

        public override void ClearChangeFlag()
        {
            foreach (T record in Value)
            {
                record.ClearChangeFlag();
            }
            base.ClearChangeFlag();
        }

        /// <summary>Goes back to the records (and their values) held when change flags were last cleared.</summary>
        public override void UndoChanges()
        {
            base.UndoChanges();
            foreach (T record in Value)
            {
                record.UndoChanges();
            }
        }

        /// <summary>Records being deleted are not checked.</summary>
        public override bool Valid()
        {
            bool valid = base.Valid();
            foreach (T record in Value)
            {
                if (record.State != EmployeeState.Deleted)
                {
                    valid &= record.Valid();
                }
            }
            return valid;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T record in Value)
            {
                yield return record;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Value.GetEnumerator();
        }
    }

    /// <summary>
    /// The lists staff records choose from (absence types, check types, post reasons, ...), and
    /// whether staff performance is licensed; loaded once from per_pix_EmployeeCache_Populate.
    /// </summary>
    public static class EmployeeCache
    {
        // The first table holds every list's values, named by its lookup column; the second holds
        // one row of settings.
        private const int TABLE_LOOKUPS = 0;
        private const int TABLE_SETTINGS = 1;

        private static bool initialised;
        private static bool isStaffPerformanceLicensed;
        private static Dictionary<string, AbstractCollection> lookups = new Dictionary<string, AbstractCollection>(StringComparer.OrdinalIgnoreCase);

        public static bool Initialised
        {
            get { return initialised; }
        }

        /// <summary>Whether the school holds the staff performance licence.</summary>
        public static bool IsStaffPerformanceLicensed
        {
            get { return isStaffPerformanceLicensed; }
        }

        public static void Populate(DataSet dataSet)
        {
            Dictionary<string, AbstractCollection> loaded = new Dictionary<string, AbstractCollection>(StringComparer.OrdinalIgnoreCase);
            if (dataSet.Tables.Count > TABLE_LOOKUPS)
            {
                foreach (DataRow row in dataSet.Tables[TABLE_LOOKUPS].Rows)
                {
                    string lookup = Convert.ToString(row["lookup"]);
                    AbstractCollection values;
                    if (!loaded.TryGetValue(lookup, out values))
                    {
                        values = new AbstractCollection();
                        loaded.Add(lookup, values);
                    }
                    values.Add(lookup == NextOfKinRelationshipType.LOOKUP ? new NextOfKinRelationshipType(row) : new EmployeeLookupValue(row));
                }
            }
            isStaffPerformanceLicensed = false;
            if (dataSet.Tables.Count > TABLE_SETTINGS && dataSet.Tables[TABLE_SETTINGS].Rows.Count > 0
                && dataSet.Tables[TABLE_SETTINGS].Columns.Contains("staff_performance_licensed"))
            {
                isStaffPerformanceLicensed = SqlBinding.ToBool(dataSet.Tables[TABLE_SETTINGS].Rows[0]["staff_performance_licensed"]);
            }
            lookups = loaded;
            initialised = true;
        }

        /// <summary>The values of a list (empty for a list the cache does not hold).</summary>
        public static AbstractCollection GetLookup(string lookup)
        {
            AbstractCollection values;
            if (!lookups.TryGetValue(lookup, out values))
            {
                values = new AbstractCollection();
            }
            return values;
        }
    }
}
