/*
 * Collection of weekday frequency intervals, built in one of three ways: the fixed Sunday to
 * Saturday list, one entry for each data row, or the days whose bits are set in a packed code. The
 * row and packed-code forms build their entries through BAVCache, which needs the fixed list to be
 * loaded there first.
 */
using System;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
	public class  BAVFrequencyIntervals : AbstractCollection
	{
		public BAVFrequencyIntervals()
		{
			Populate();
		}
		
		public BAVFrequencyIntervals(DataRowCollection rows)
		{
			Populate(rows);
		}

		public BAVFrequencyIntervals(int freqIntervalCode)
		{
			Populate(freqIntervalCode);	
		}
		
		public void Populate(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
			{
				Add(new BAVFrequencyInterval(row));
			}
		}

		/// <summary>
		/// Bit i of the code selects the interval with ID i+1, which matches the codes 1, 2, 4 … 64
		/// in the fixed list. Example: 34 = 2 + 32 sets bits 1 and 5, giving IDs 2 and 6, Monday
		/// and Friday. Bits above the seventh are ignored.
		/// </summary>
		public void Populate(int freqIntervalCode)
		{
			for(int i=0; i<7; i++)
			{
				if((freqIntervalCode & Convert.ToInt16(Math.Pow(2, i)))>0)
				{
					Add(new BAVFrequencyInterval(i+1));
				}
			}
		}

		/// <summary>
		/// Entries come from the constants below rather than the cache, and each code doubles the
		/// one before it, so each day has its own bit.
		/// </summary>
		public void Populate()
		{
			//ID, CODE, DESCRIPTION
			Add(new BAVFrequencyInterval(1, 1, DayOfWeek.Sunday.ToString()));
			Add(new BAVFrequencyInterval(2, 2, DayOfWeek.Monday.ToString()));
			Add(new BAVFrequencyInterval(3, 4, DayOfWeek.Tuesday.ToString()));
			Add(new BAVFrequencyInterval(4, 8, DayOfWeek.Wednesday.ToString()));
			Add(new BAVFrequencyInterval(5, 16, DayOfWeek.Thursday.ToString()));
			Add(new BAVFrequencyInterval(6, 32, DayOfWeek.Friday.ToString()));
			Add(new BAVFrequencyInterval(7, 64, DayOfWeek.Saturday.ToString()));
		}
	}
}
