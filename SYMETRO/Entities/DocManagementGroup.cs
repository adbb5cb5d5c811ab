/*
 * Represents one user-to-base-group row as five typed attributes, creating them for a given
 * information domain and then filling them from a DataRow by column name. The constructors chain
 * so that the DataRow constructor first runs the domain constructor, which creates the attributes,
 * before Populate binds values into them. The parameterless constructor leaves every attribute
 * field null, so Populate and the value properties can only be used after one of the other
 * constructors.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class DocManagementGroup
    {
        IntegerAttribute userId;
        StringAttribute userName;
        IntegerAttribute basegroupId;
        StringAttribute basegroupCode;
        StringAttribute description;

        public DocManagementGroup()
        {
        }

        public DocManagementGroup(InformationDomainEnum informationDomainEnum)
            : this()
		{
			createAttributes( informationDomainEnum );
        }

        /// <summary>
        /// Order matters: the attributes must exist before Populate binds to them, which the
        /// chained domain constructor ensures.
        /// </summary>
        public DocManagementGroup(InformationDomainEnum informationDomainEnum, DataRow row)
            : this(informationDomainEnum)
        {
            this.Populate(row);
        }

        public IntegerAttribute UserIdAttribute
        {
            get { return userId; }
        }
        public IntegerAttribute BasegroupIdAttribute
        {
            get { return basegroupId; }
        }
        public StringAttribute BasegroupCodeAttribute
        {
            get { return basegroupCode; }
        }
        public StringAttribute BasegroupDescriptionAttribute
        {
            get { return description; }
        }
        public StringAttribute UserNameAttribute
        {
            get { return userName; }
        }

        /// <summary>
        /// The value properties read and write through the attribute objects, so each value is
        /// stored only in its attribute.
        /// </summary>
        public int UserID
        {
            get { return userId.Value; }
            set { userId.Value = value; }
        }
        public int BasegroupID
        {
            get { return basegroupId.Value; }
            set { this.basegroupId.Value = value; }
        }
        public string BasegroupCode
        {
            get { return basegroupCode.Value; }
            set { this.basegroupCode.Value = value; }
        }
        public string BasegroupDescription
        {
            get { return description.Value; }
            set { this.description.Value = value; }
        }
        public string UserName
        {
            get { return userName.Value; }
            set { this.userName.Value = value; }
        }

        private void createAttributes( InformationDomainEnum informationDomainEnum )
        {
            userId = new IntegerAttribute( informationDomainEnum );
            basegroupId = new IntegerAttribute( informationDomainEnum );
            basegroupCode = new StringAttribute(0, 10, informationDomainEnum);
            description = new StringAttribute(0, 32, informationDomainEnum);
            userName = new StringAttribute( 0, 255, informationDomainEnum );
        }
        /// <summary>
        /// Maps each column onto its attribute by name; the code and description columns feed
        /// BasegroupCode and BasegroupDescription.
        /// </summary>
        public void Populate(DataRow row)
        {
            SqlBinding.BindAttribute(row, "user_id", userId);
            SqlBinding.BindAttribute(row, "base_group_id", basegroupId);
            SqlBinding.BindAttribute(row, "code", basegroupCode);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "user_name", userName);
        }
    }
}
