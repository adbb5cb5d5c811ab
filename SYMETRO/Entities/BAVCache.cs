/*
 * Holds process-wide lookup collections for batches and addresses in static fields. Populate fills
 * them from a data set whose tables are read by fixed index. Until Populate runs, each collection
 * property returns null and Initialised is false. The wrapper methods wrap the current collection
 * in a CollectionBaseWrapper for callers that take an AbstractCollection. BAVFrequencyInterval
 * reads its entries back from this cache, so Populate must have run before any interval is built
 * from an ID or a row.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class BAVCache
	{
		// Required Tool BAV
		private const int TABLE_STATUSES			= 0;
		/// <summary>
		/// Positions of the tables in the data set that Populate reads; the caller must supply the
		/// tables in this order, with statuses at index 0.
		/// </summary>
		private const int TABLE_CATEGORIES			= 1;
		private const int TABLE_ADDRESS_TYPES		= 2;
		private const int TABLE_TIME_INTERVALS		= 3;

		public static string BAV_MESSAGE_CAPTION = Cache.ApplicationName;
		
		
		private static BAVBatchStatuses				bAVBatchStatuses;
		private static BAVBatchCategorys			bAVBatchCategorys;
		private static BAVAddressValidatedTypes		bAVAddressTypes;
		private static BAVFrequencyIntervals		bAVFrequencyIntervals;
		private static BAVTimeIntervals				bAVTimeIntervals;

		/// <summary>
		/// Set at the start of Populate, before any table is read, so it is already true if a later
		/// step throws.
		/// </summary>
		private static bool initialised = false;
	
		public static BAVBatchStatuses			BAVBatchStatuses 		{ get { return bAVBatchStatuses; } }
		public static BAVBatchCategorys			BAVBatchCategorys 		{ get { return bAVBatchCategorys; } }
		public static BAVAddressValidatedTypes	BAVAddressTypes 		{ get { return bAVAddressTypes; } }
		public static BAVFrequencyIntervals		BAVFrequencyIntervals	{ get { return bAVFrequencyIntervals; } }
		public static BAVTimeIntervals			BAVTimeIntervals 		{ get { return bAVTimeIntervals; } }

		public static bool Initialised 
		{ 
			get { return initialised; } 
		}
		

		/// <summary>
		/// Wraps whatever the field holds at the time of the call; the field is still null if
		/// Populate never filled it.
		/// </summary>
		public static AbstractCollection BAVBatchStatus() 
		{ 
			return new CollectionBaseWrapper(BAVBatchStatuses); 
		}
		
		public static AbstractCollection BAVBatchCategory() 
		{ 
			return new CollectionBaseWrapper(BAVBatchCategorys); 
		}
		
		public static AbstractCollection BAVAddressType() 
		{ 
			return new CollectionBaseWrapper(BAVAddressTypes); 
		}
		
		public static AbstractCollection BAVFrequencyInterval() 
		{ 
			return new CollectionBaseWrapper(BAVFrequencyIntervals); 
		}
		
		public static AbstractCollection BAVTimeInterval() 
		{ 
			return new CollectionBaseWrapper(BAVTimeIntervals); 
		}

		
		/// <summary>
		/// A table with no rows leaves its field unchanged, which means null on the first call,
		/// instead of storing an empty collection. Frequency intervals do not use the data set and
		/// are rebuilt from the fixed weekday list on each call.
		/// </summary>
		public static void Populate(DataSet dataSet)
		{
			initialised = true;
			
			// Required Tool BAV
			if (dataSet.Tables[TABLE_STATUSES].Rows.Count > 0)
			{
				bAVBatchStatuses = new BAVBatchStatuses(dataSet.Tables[TABLE_STATUSES]);
			}
			
			if (dataSet.Tables[TABLE_CATEGORIES].Rows.Count > 0)
			{
				bAVBatchCategorys = new BAVBatchCategorys(dataSet.Tables[TABLE_CATEGORIES]);
			}
			
			if (dataSet.Tables[TABLE_ADDRESS_TYPES].Rows.Count > 0)
			{
				bAVAddressTypes = new BAVAddressValidatedTypes(dataSet.Tables[TABLE_ADDRESS_TYPES]);
			}
			
			bAVFrequencyIntervals = new BAVFrequencyIntervals();

			if (dataSet.Tables[TABLE_TIME_INTERVALS].Rows.Count > 0)
			{
				// Time intervals are given the row collection rather than the table.
				bAVTimeIntervals = new BAVTimeIntervals(dataSet.Tables[TABLE_TIME_INTERVALS].Rows);
			}
		}
	
	}
}
