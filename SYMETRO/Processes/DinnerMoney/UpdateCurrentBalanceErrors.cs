using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Processes.DinnerMoney {
	/// <summary>
	/// The rows the balance recalculation sends back for the user to see, from every table of its
	/// result.
	/// </summary>
	public class UpdateCurrentBalanceErrors : List<DataRow> {
		public UpdateCurrentBalanceErrors(DataSet results) {
			foreach (DataTable table in results.Tables) {
				foreach (DataRow row in table.Rows) {
					Add(row);
				}
			}
		}

		public bool NothingToShow() {
			return Count == 0;
		}
	}
}
