/*
 * Application record that also holds a BAVAddress read from the same row. The address's postcode
 * is exposed directly on the summary.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Entities
{
	public class BAVApplicationSummary : SYMETRO.Entities.Admissions.Application
	{
		private BAVAddress bavAddress = new BAVAddress();
		
		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}
		
		/// <summary>
		/// The postcode passes through to the held address, so replacing BAVAddress changes what
		/// these members return.
		/// </summary>
		public StringAttribute PostcodeAttribute
		{
			get{ return bavAddress.PostcodeAttribute; }
		}
		
		public string Postcode
		{
			get{ return bavAddress.Postcode; }
			set{ bavAddress.Postcode = value; }
		}
		
		public BAVApplicationSummary()
		{}
		
		public BAVApplicationSummary(DataRow row) : base(row)
		{
			//Laod the info related to BAV Address.
			bavAddress.Load(row);
		}
		
		/// <summary>
		/// Reloads the address as well, so a repopulated summary keeps its address in step with the
		/// row.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			base.Populate(dataRow);
			
			//Laod the info related to BAV Address.
			bavAddress.Load(dataRow);
		}
	}
}
