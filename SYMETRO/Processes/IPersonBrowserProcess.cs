using System;

using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    /// <summary>
    /// Interface defining a returned Person Collection access
    /// </summary>
    public interface IPersonBrowserProcess
    {
        void Search(string param1, string param2, string param3, string param4, DateTime date);

        PersonSummaryCollection Persons { get; }

        EntityAttribute SelectedRole { get; }

        EntityAttribute Gender { get; }
    }
}
