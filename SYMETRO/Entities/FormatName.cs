namespace SYMETRO.Entities
{
    /// <summary>
    /// <para>Entity use to control different options regarding the way the Full Name is generated</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>

    public class FormatName
    {
        /// <summary>
        /// <para>Gets and sets the status of whether or not students should be processe.</para>
        /// </summary>
        public bool ProcessStudents
        {
            get { return processStudents.Value; }
            set { processStudents.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the status of whether or not staff should be processed.</para>
        /// </summary>
        public bool ProcessStaff
        {
            get { return processStaff.Value; }
            set { processStaff.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the status of whether or not contacts should be processed.</para>
        /// </summary>
        public bool ProcessContacts
        {
            get { return processContacts.Value; }
            set { processContacts.Value = value; }
        }

        /// <summary>
        /// <para>Gets and sets the status of whether or not agent contacts should be processed.</para>
        /// </summary>
        public bool ProcessAgents
        {
            get { return processAgents.Value; }
            set { processAgents.Value = value; }
        }

        /// <summary>
        /// <para>A bool atribute to set student name.</para>
        /// </summary>
        /// 
        public BoolAttribute processStudentsAttribute
        {
            get { return processStudents; }
        }

        /// <summary>
        /// <para>A bool attribute to set staff name.</para>
        /// </summary>
        /// 
        public BoolAttribute processStaffAttribute
        {
            get { return processStaff; }
        }

        /// <summary>
        /// <para>A bool attribute to set contact name.</para>
        /// </summary>
        /// 
        public BoolAttribute processContactsAttribute
        {
            get { return processContacts; }
        }

        /// <summary>
        /// <para>A bool attribute to set agent name.</para>
        /// </summary>
        /// 
        public BoolAttribute processAgentsAttribute
        {
            get { return processAgents; }
        }


        private BoolAttribute processStudents = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute processStaff = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute processContacts = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);
        private BoolAttribute processAgents = new BoolAttribute(InformationDomainEnum.WRITE_IN_32_BIT);

        /// <summary>
        ///  Initialises a new instance of the <c> format name </c> class.
        /// </summary>
        public FormatName()
        {
        }

        /// <summary>
        /// <para>Clears all the attribute of FormatName.</para>
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// <para>Validates all the attribute of FormatName.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the attribute is valid or not. It is valid if it returns true.</para>
        /// </returns>
        /// 
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// <para>Gets the changes occur in the FormatteName attributes.</para>
        /// </summary>
        /// <returns>
        /// <para>The result of whether the FormatName attribute changed or not.</para>
        /// </returns>
        /// 
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// <para>Undos the changes in the current instance of all the change flags.</para>
        /// </summary>
        /// 
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// <para>Determines if the option to generate the ChosenName part of the FullNameFormat is available</para>
        /// </summary>
        public bool ChosenNameAvaliable
        {
            // Computed from the four process flags on every read and never stored, so it cannot go
            // stale.
            get { return extraNamesAvaliable; }
        }

        /// <summary>
        /// <para>Determines if the option to generate the MidName part of the FullNameFormat is available</para>
        /// </summary>
        public bool MidNameAvaliable
        {
            get { return midNamesAvaliable; }
        }

        /// <summary>
        /// Middle names are offered unless agents are the only group selected, including when
        /// nothing is selected. Example: agents only gives false, and agents plus staff gives true.
        /// </summary>
        private bool midNamesAvaliable
        {
            get { return !processAgents.Value || processStaff.Value || processStudents.Value || processContacts.Value; }
        }

        /// <summary>
        /// Chosen names are offered unless agents or contacts are selected without staff or
        /// students. Example: contacts only gives false, and contacts plus students gives true.
        /// </summary>
        private bool extraNamesAvaliable
        {
            get { return (!processAgents.Value && !processContacts.Value) || processStaff.Value || processStudents.Value; }
        }
	}
}
