/*
 * Ties each StandFieldType to the column name that holds it and builds NamedValue instances for
 * those columns. Decoder also uses FieldNameByType to find the lookup values for a type, so
 * changing a name here changes the decoded texts and combo lists.
 */
namespace Pelrovio.Core.Database
{
    public class StandField : NamedValue
    {
        public StandFieldType Type;

        public StandField(StandFieldType type, string fieldName, Decoder decoder)
            : base(fieldName, decoder)
        {
            this.Type = type;
        }

        /// <summary>
        /// Any value without a case here gives an empty string, which Decoder treats as an unknown
        /// field.
        /// </summary>
        public static string FieldNameByType(StandFieldType type)
        {
            switch (type)
            {
                case StandFieldType.Block:
                    return "KV";
                case StandFieldType.Bonitet:
                    return "BON";
                case StandFieldType.ForestType:
                    return "MTIP";
                case StandFieldType.MainSpecies:
                    return "VMR";
                case StandFieldType.ProtectionClass:
                    return "MK";
                case StandFieldType.ProtectedArea:
                    return "SKP";
                case StandFieldType.AreaType:
                    return "ZK";
                case StandFieldType.Company:
                    return "MUK";
                case StandFieldType.SubCompany:
                    return "GIR";
                case StandFieldType.UnitNumber:
                    return "SKNR";
                case StandFieldType.Area:
                    return "PL";
                case StandFieldType.GrowingConditions:
                    return "DTG";
                case StandFieldType.StandAge:
                    return "_10AMZ";
                case StandFieldType.VolumePerHa:
                    return "_10TUR1H";
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates a value of 0, not null, for the type's column; ReaderHelper.SetNamedValue can
        /// fill it later.
        /// </summary>
        public static StandField GetField(StandFieldType type, Decoder decoder)
        {
            return new StandField(type, FieldNameByType(type), decoder);
        }
    }
}
