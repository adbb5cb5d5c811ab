/*
 * Keeps an ordered list of LookupValue items in which position and DisplayOrder stay together. Add
 * numbers unnumbered items by their position, Move shifts an item and renumbers every item from 1,
 * and Sort reorders by DisplayOrder through Compare. Changed, Valid and UndoChanges fan out to the
 * items, and ListOrderChanged reports whether any DisplayOrder attribute is flagged as changed.
 * ActiveOnly and its delegate wrapper give filtered lists that hold the same item instances.
 */
using System;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Builds the list an active-only reference hands out.
	/// </summary>
	public delegate AbstractCollection DoExtendActivList();

	/// <summary>
	/// Summary description for LookupValues.
	/// </summary>
	/// 
	public class LookupValues : AbstractCollection, System.Collections.IComparer
	{
		private bool canExtend;
		#region Properties

		public bool CanExtend
		{
			get{return canExtend;}
			set{canExtend = value;}
		}
		#endregion

		#region Standard Methods
		
		public bool Changed()
		{
			bool
				changed = false;
			
			foreach (LookupValue item in this.List)
			{
				changed = changed || item.Changed();
				// Stops at the first changed item, so the rest are not checked.
				if (changed){break;}
			}
			return changed;
		}
		
		public bool Valid()
		{
			bool
				valid = true;
			
			foreach (LookupValue item in this.List)
			{
				valid = valid && item.Valid();
			}
			return valid;
		}
		public void UndoChanges()
		{
			foreach (LookupValue item in this.List)
			{
				item.UndoChanges();
			}
		}
		
		#endregion

		public LookupValues()
		{
			// making it visible
		}

		public AbstractCollectionReference ActiveOnlyReference()
		{
			// The reference gets a delegate to activeOnly, which builds a new filtered list each
			// time it is invoked.
			return new 
				AbstractCollectionReference(
				new DoExtendActivList(this.activeOnly));
		}

		public LookupValues(bool extendable)
		{
			this.canExtend = extendable;
		}
		
		public LookupValues(LookupValues valueToClone) :this()
		{
			// The copy holds the same LookupValue instances, not clones, so edits through either
			// collection show in both.
			foreach (LookupValue value in valueToClone.List)
			{
				this.Add(value);
			}
		}
		
		public void Add(LookupValue lookupValue)
		{
			base.Add(lookupValue);
			// The check runs after base.Add, so Count already includes the new item. The first
			// unnumbered item gets 1 and the third gets 3, matching reNumber's i + 1.
			if (lookupValue.DisplayOrderAttribute.IsNull)
			{
				lookupValue.DisplayOrder = this.Count;
			}
		}
		
		public LookupValue  Item(string code)
		{
			if (code == null)
			{
				// A null code is looked up as the empty string.
				return base.ItemByCode("") as LookupValue;
			}
			else
			{
				return base.ItemByCode(code) as LookupValue;
			}
		}
		
		public LookupValues ActiveOnly()
		{
			LookupValues 
				activeOnlyValues = new LookupValues();
			
			foreach (LookupValue item in this.List)
			{
				if (item.Active)
				{
					activeOnlyValues.Add(item);
				}
			}
			return activeOnlyValues;
		}

		private AbstractCollection activeOnly()
		{
			return this.ActiveOnly();
		}
		
		private int getMin(int a, int b)
		{
			if (a > b)
			{
				return b;
			}
			else
			{
				return a;
			}
		}

		/// <summary>
		/// Builds a code not yet used in this collection from the value's ExternalCode. The first
		/// candidate is "U" plus the code, cut to at most 9 characters. While a candidate is taken,
		/// it tries "U1", "U2" and so on in front of the code, cut the same way. For example, "ABC"
		/// gives "UABC", then "U1ABC" if that exists. Returns an empty string if a new candidate
		/// equals the one just tried.
		/// </summary>
		public string  GetUniqueUserCode(LookupValue 
			lookupValue)
		{
			// Assumes that all codes (including user codes) are 10 chars or less.
			int 
				index = 0;

			string 
				userCode = lookupValue.ExternalCode;

			string 
				newUserCode = "U" + userCode;

			string 
				lastCode = "";

            
			// ensure padded user codes and user codes = 10 chars.
			newUserCode = newUserCode.Substring(0, 
				this.getMin(9, newUserCode.Length));
						
			while (this.ItemByCode(newUserCode) 
				!= null)
			{
				lastCode = newUserCode;
				index++;

				newUserCode = "U" + index.ToString() 
					+ userCode;

				// ensure padded user codes and user codes = 10 chars.
				newUserCode = newUserCode.Substring(0, 
					this.getMin(9, newUserCode.Length 
					));

				if (newUserCode == lastCode)
				{
					return "";
				}
			}

			return newUserCode;
		}

        public int Move(LookupValue lookupValue, int moveby)
		{
            //Early exit
            if (moveby == 0)
                return 0;

            int existingIndex = this.Index(lookupValue);
		    int newIndex = existingIndex + moveby;

			// Clamps the target into the list. With 5 items, index 3 moved by +4 gives 7, clamped
			// to 4. Moved by -10 it gives 0.
			if (newIndex < 0) 
				newIndex = 0;
			if (newIndex > this.Count - 1) 
				newIndex = this.Count -1;
           
            if (newIndex - existingIndex != 0)
			{
                this.List.RemoveAt(existingIndex);
                this.List.Insert(newIndex, lookupValue);
                lookupValue.DisplayOrder += (newIndex - existingIndex);
				// reNumber then sets every DisplayOrder to its position plus one.
				this.reNumber();
			}
			
			return newIndex;
		}
		
		private void reNumber()
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				LookupValue 
					thisLV = (LookupValue)this.ItemByIndex(i);
				
				thisLV.DisplayOrder = i + 1;
				// Only entries whose DisplayOrder attribute reports no change have their flag
				// cleared. Moved entries keep theirs, which ListOrderChanged depends on.
				if (thisLV.DisplayOrderAttribute.Changed() == 
					false)
				{
					thisLV.DisplayOrderAttribute.ClearChangeFlag();
				}
			}
		}

		public void Sort()
		{
			// Uses this collection as the IComparer, so items end up in ascending DisplayOrder.
			this.InnerList.Sort(this);
		}

		public bool ListOrderChanged()
		{
			foreach (LookupValue lookupValue in this.List)
			{
				if (lookupValue.DisplayOrderAttribute.Changed())
				{return true;}
			}
			return false;
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			LookupValue comparedLookupValue = (LookupValue) x;
			return comparedLookupValue.CompareTo(y);

		}
		#endregion
	}
}
