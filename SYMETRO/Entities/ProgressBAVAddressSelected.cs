namespace SYMETRO.Entities
{
    /// <summary>
    /// <para>The delegate for the event which is called when a BAV address selection list is selected.</para>
    /// </summary>
    /// <param name="selectedBAVAgents">
    /// <para>Event argument consisting of list of selected BAV agents and no. of selected BAV address.</para>
    /// </param>
    public delegate void BAVAddressesSelectedEventHandler(BAVAddressesSelectedEventArgs selectedBAVAgents);
}
