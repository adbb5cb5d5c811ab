/*
 * Base class for DinnerMoney processes: GetTypeName ignores the discriminator and returns
 * "DinnerMoney." plus the runtime class name.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney {
	public class AbstractProcess: SYMETRO.Processes.AbstractProcess {
		protected AbstractProcess() {}
		protected AbstractProcess(object discriminator) : base(discriminator) {}
		protected override string GetTypeName(object discriminator) {
			return "DinnerMoney." + GetType().Name;
		}
	}
}
