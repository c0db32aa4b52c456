/*
 * Extension methods on DbDataReader that turn database nulls into defaults (0, 0.0 or an empty
 * string), classify a column's .NET type, and copy a column into a NamedValue. Decoder uses
 * GetNotNullString while it loads its tables.
 */
namespace Pelrovio.Core.Database
{
    using System.Data.Common;

    public static class ReaderHelper
    {
        public static double GetNotNullDouble(this DbDataReader reader, int fieldIndex)
        {
            return reader.IsDBNull(fieldIndex) ? 0.0 : reader.GetDouble(fieldIndex);
        }

        public static int GetNotNullInt32(this DbDataReader reader, int fieldIndex)
        {
            return reader.IsDBNull(fieldIndex) ? 0 : reader.GetInt32(fieldIndex);
        }

        public static string GetNotNullString(this DbDataReader reader, int fieldIndex)
        {
            // Uses the indexer and ToString, so a non-text column is returned as text too, for
            // example the integer 5 as "5".
            return reader.IsDBNull(fieldIndex) ? string.Empty : reader[fieldIndex].ToString();
        }

        /// <summary>
        /// Matches the type's full name, so any other type, such as Int64 or Single, gives Unknown.
        /// </summary>
        public static DbValueType GetValueType(this DbDataReader reader, int fieldIndex)
        {
            var t = reader.GetFieldType(fieldIndex);
            if (t != null)
            {
                switch (t.ToString())
                {
                    case "System.Int32":
                        return DbValueType.Int;
                    case "System.Double":
                        return DbValueType.Double;
                    case "System.String":
                        return DbValueType.String;
                }
            }

            return DbValueType.Unknown;
        }

        /// <summary>
        /// A null column makes the value null; Int and Double columns set it as an integer or a
        /// fractional number; String and Unknown columns leave the value unchanged.
        /// </summary>
        public static void SetNamedValue(this DbDataReader reader, int fieldIndex, NamedValue value)
        {
            if (reader.IsDBNull(fieldIndex))
            {
                value.SetNullValue();
                return;
            }

            switch (reader.GetValueType(fieldIndex))
            {
                case DbValueType.Int:
                    value.SetValue(reader.GetNotNullInt32(fieldIndex));
                    break;
                case DbValueType.Double:
                    value.SetValue(reader.GetNotNullDouble(fieldIndex));
                    break;
            }
        }
    }
}
