/*
 * Holds one FeesBillPayer for editing and passes undo, validation, change tracking and flag
 * clearing on to it. Subclasses decide how students are added and how the payer is populated from
 * an entity. The constructor fills the lookup and person caches before any subclass constructor
 * body runs.
 */
using System;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Export)]
	public abstract class AbstractBillPayerProcess : ProcessBase, IValidateable
	{
        protected bool readOnly;
        private FeesBillPayer billPayer;

		public abstract FeesBillPayerStudent AddNewFeesStudent(int studentId);
		public abstract void Populate(IIDEntity des);

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
		
		[DatabaseCommand("symetro.fees_pix_lookups_maintain_PersonCache_Contact")]
		public AbstractBillPayerProcess()
		{
			LookupCache.Populate();
			PersonCache.Populate();
		}

        public FeesBillPayer BillPayer
        {
            get { return billPayer; }
            set { billPayer = value; }
        }

        /// <summary>
		/// Get either the database null if attribute is null or the value passed in
		/// </summary>
        private object getParameterValue(AbstractAttribute attribute, object thisValue)
		{
			// An attribute marked as null is sent as DBNull.Value, so the parameter reaches the
			// database as SQL NULL rather than as the raw value.
			if (attribute.IsNull)
				return DBNull.Value;

			return thisValue;
		}

		public void Undo()
		{
			billPayer.UndoChanges();
		}

		public bool Valid()
		{
            return billPayer.Valid();
		}

		public void ClearChangeFlags()
		{
            billPayer.ClearChangeFlags();
		}

        public virtual bool Changed()
        {
            bool changed = false;
            if (billPayer != null)
            {
                changed = billPayer.Changed();
            }

            return changed;
        }
	}
}
