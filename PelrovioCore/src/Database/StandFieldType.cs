/*
 * The attributes that StandField.FieldNameByType maps to column names; every member has a case
 * there, so a new member needs one too.
 */
namespace Pelrovio.Core.Database
{
    public enum StandFieldType
    {
        Block,
        Bonitet,
        ForestType,
        MainSpecies,
        ProtectionClass,
        ProtectedArea,
        AreaType,
        Company,
        SubCompany,
        UnitNumber,
        Area,
        GrowingConditions,
        StandAge,
        VolumePerHa
    }
}
