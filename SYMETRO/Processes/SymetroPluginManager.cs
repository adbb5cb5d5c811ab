/*
 * Builds plugin instances, giving each one a persister tied to its own PluginInfo.
 */
using SYMETRO.Plugins;

namespace SYMETRO.Processes {
	public class SymetroPluginManager : AbstractPluginManager {

		public SymetroPluginManager(string pathtoplugins)
			: base(pathtoplugins)
		{
		}

		public object createInstanceOf(PluginInfo pinfo) {
			return base.createInstanceOf(
				pinfo.ContainingAssembly,
				pinfo.PluginType,
				new SymetroPersister(pinfo)
			);
		}
	}
}
