using System;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Binds the columns of result rows into entity attributes.
    /// </summary>
    public static class SqlBinding
    {
        /// <summary>
        /// Sets an attribute from the column of that name; DBNull makes it null. A row without
        /// the column leaves the attribute as it is.
        /// </summary>
        public static void BindAttribute(DataRow row, string columnName, AbstractAttribute attribute)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                Bind(row[columnName], attribute);
            }
        }

        /// <summary>As BindAttribute, but DBNull binds as the value given for null.</summary>
        public static void BindAttribute(DataRow row, string columnName, AbstractAttribute attribute, object nullValue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object value = row[columnName];
                Bind(value is DBNull ? nullValue : value, attribute);
            }
        }

        /// <summary>
        /// As BindAttribute with a value for null, where the column may also hold a marker that
        /// stands for "no value" (e.g. an empty string): DBNull and the marker bind as nullValue.
        /// </summary>
        public static void BindAttribute(DataRow row, string columnName, AbstractAttribute attribute, object nullValue, object databaseNullValue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object value = row[columnName];
                Bind(value is DBNull || object.Equals(value, databaseNullValue) ? nullValue : value, attribute);
            }
        }

        public static void BindAttribute(DataRow row, DataColumn column, AbstractAttribute attribute)
        {
            Bind(row[column], attribute);
        }

        private static void Bind(object value, AbstractAttribute attribute)
        {
            if (attribute is EntityAttribute)
            {
                ((EntityAttribute)attribute).BindDatabaseValue(value);
            }
            else if (value == null || value is DBNull)
            {
                attribute.IsNull = true;
            }
            else if (attribute is BoolAttribute)
            {
                ((BoolAttribute)attribute).Value = ToBool(value);
            }
            else if (attribute is StringAttribute)
            {
                ((StringAttribute)attribute).Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (attribute is ObjectAttribute)
            {
                ((ObjectAttribute)attribute).Value = value;
            }
            else if (attribute is TimeAttribute)
            {
                ((TimeAttribute)attribute).Value = value is TimeSpan ? (TimeSpan)value : Convert.ToDateTime(value, CultureInfo.InvariantCulture).TimeOfDay;
            }
            else if (attribute is IntegerAttribute)
            {
                ((IntegerAttribute)attribute).Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            else if (attribute is DoubleAttribute)
            {
                ((DoubleAttribute)attribute).Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else if (attribute is DateAttribute)
            {
                ((DateAttribute)attribute).Value = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            else if (attribute is DateTimeAttribute)
            {
                ((DateTimeAttribute)attribute).Value = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            else
            {
                attribute.FromString(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The database's form of a yes/no value.</summary>
        public static string BoolToTF(bool value)
        {
            return value ? "T" : "F";
        }

        /// <summary>Reads a yes/no value: a bit, a number, or "T"/"F", "Y"/"N", "true"/"false".</summary>
        public static bool ToBool(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            switch (text.ToUpperInvariant())
            {
                case "T":
                case "Y":
                case "TRUE":
                case "YES":
                    return true;
                case "F":
                case "N":
                case "FALSE":
                case "NO":
                case "":
                    return false;
                default:
                    return Convert.ToDouble(text, CultureInfo.InvariantCulture) != 0;
            }
        }
    }
}
