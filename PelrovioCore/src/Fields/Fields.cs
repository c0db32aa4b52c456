/*
 * Column names for the sub-company, block and unit number, the same strings
 * StandField.FieldNameByType returns for those types.
 */
namespace Pelrovio.Core.Fields
{
    public static class Fields
    {
        public const string SUB_COMPANY_FIELD = "GIR";
        public const string BLOCK_FIELD = "KV";
        public const string UNIT_NUMBER_FIELD = "SKNR";
    }
}
