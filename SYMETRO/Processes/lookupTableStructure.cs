namespace SYMETRO.Processes
{
    /// <summary>
    /// Store technical information about the lookup table to assist in the identification of table at different ends of business object conversation
    /// </summary>
    struct lookupTableStructure
    {
        /// <summary>
        /// Index into the dataset tables array, used to find the data at the business layer
        /// </summary>
        public int datasetId;
        /// <summary>
        /// Identifier of the category table
        /// </summary>
        public int categoryTableId;
        /// <summary>
        /// Name of the lookup table in the database
        /// </summary>
        public string tablename;
        ///<summary>
        ///Lookup mode of the table
        /// </summary>
        public string mode;
        /// <summary>
        /// Identification of lookup type for both true and group
        /// </summary>
        public string type;
       
    }
}
