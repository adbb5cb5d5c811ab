using System;
using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A list of entities held by another entity. It knows whether entries were added or removed
    /// since change flags were last cleared and can undo that; subclasses add their entries'
    /// own changes and checks.
    /// </summary>
    public abstract class ListAttribute : AbstractAttribute
    {
        private ArrayList clearedEntries = new ArrayList();
        protected int minLength;
        protected int maxLength;
        protected bool minLengthSet;
        protected bool maxLengthSet;

        protected ListAttribute() : this(noDomain)
        {
        }

        protected ListAttribute(InformationDomainEnum informationDomain) : base(informationDomain)
        {
            SetValue(createEmptyList());
        }

        public IList Value
        {
            get { return (IList)RawValue; }
        }

        /// <summary>The entries the list held when change flags were last cleared.</summary>
        public IList PreviousValue
        {
            get { return clearedEntries; }
        }

        /// <summary>The fewest entries the list may hold; subclasses check it.</summary>
        public new int MinLength
        {
            get { return minLength; }
            set { minLength = value; minLengthSet = true; }
        }

        /// <summary>A copy with a list of its own holding the same entries.</summary>
        public override AbstractAttribute CloneAttribute()
        {
            ListAttribute copy = (ListAttribute)base.CloneAttribute();
            copy.clearedEntries = new ArrayList(clearedEntries);
            copy.SetValue(createEmptyList());
            foreach (object entry in Value)
            {
                copy.Value.Add(entry);
            }
            return copy;
        }

        protected virtual IList createEmptyList()
        {
            return new ArrayList();
        }

        protected override object DefaultValue()
        {
            return createEmptyList();
        }

        protected override object Parse(string text)
        {
            throw new NotSupportedException("A list has no text form.");
        }

        protected override bool isChanged()
        {
            if (clearedEntries.Count != Value.Count)
            {
                return true;
            }
            for (int index = 0; index < Value.Count; index++)
            {
                if (!Equals(clearedEntries[index], Value[index]))
                {
                    return true;
                }
            }
            return false;
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();
            clearedEntries = new ArrayList(Value);
        }

        public override void UndoChanges()
        {
            Value.Clear();
            foreach (object entry in clearedEntries)
            {
                Value.Add(entry);
            }
        }

        /// <summary>A required list must hold an entry.</summary>
        public override bool Valid()
        {
            if (Required && Value.Count == 0)
            {
                ValidationFailureDescription = "{0} must have an entry.";
                return false;
            }
            return base.Valid();
        }
    }
}
