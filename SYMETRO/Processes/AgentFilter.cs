/*
 * Lists the choices for narrowing a set of agents by staff category.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes {
    public enum AgentFilter { Unknown = 0, CurrentPersonnel, CurrentTeachers, CurrentNonTeachers, Everyone };

}
