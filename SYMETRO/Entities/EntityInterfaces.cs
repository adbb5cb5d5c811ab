namespace SYMETRO.Entities
{
    /// <summary>An entity that is read from and written to the database.</summary>
    public interface IEntity
    {
        void Populate(System.Data.DataRow dataRow, System.Data.DataColumnCollection dataColumns);
    }

    /// <summary>An entity known by an ID.</summary>
    public interface IIDEntity
    {
        int ID { get; set; }
        string Description { get; }
    }

    /// <summary>An entity known by an ID, a code and a description, such as a lookup value.</summary>
    public interface IIDCodeDescriptionEntity
    {
        int ID { get; }
        string Code { get; }
        string Description { get; set; }
    }

    /// <summary>A lookup value that may have gone out of use.</summary>
    public interface IIDCodeDescriptionInactiveEntity : IIDCodeDescriptionEntity
    {
        bool Active { get; }
    }

    /// <summary>An entity that can check its own values.</summary>
    public interface IValidateable
    {
        bool Valid();

        bool Changed();
    }

    /// <summary>Turns a protected (encrypted) value back into its text.</summary>
    public interface IProtectedValueDecoder
    {
    }
}
