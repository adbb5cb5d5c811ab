/*
 * An entity that answers dotted field names with text through its string indexer. The constructor
 * ignores its argument and Populate does nothing, so no member of this class assigns the billing
 * address it reports.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class InstalmentArrangement : AbstractEntity
	{
        StringAttribute billingAddress = new StringAttribute(InformationDomainEnum.Write);

        public InstalmentArrangement(FeesFinancialRelationship arrangement)
		{
		}

		public override void Populate(DataRow dataRow)
		{
		}

		public string this[string description]
		{
			get
			{
				string result = string.Empty;				
				// Only the first two parts are read. "Payer.Address" gives the billing address.
				// Any other name, including one without a dot or one starting with "School", gives
				// an empty string.
				string[] fqualifiedname = description.Split(new char[]{'.'});
				if (fqualifiedname.GetLength(0) > 1)
				{
					switch (fqualifiedname[0])
					{
						case "Payer":
							switch (fqualifiedname[1])
							{
								case "Address":
                                    result = billingAddress.Value.ToString();
									break;
								default:
									break;
							}
							break;
						case "School":
							break;
						default:
							break;
					}
				}
				return result;
			}
		}
	}
}
