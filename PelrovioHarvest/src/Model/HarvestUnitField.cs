namespace Pelrovio.Harvest.Model
{
    /// <summary>
    /// Attributes of a harvest unit; HarvestUnit.FieldNameByType gives each one's column.
    /// </summary>
    public enum HarvestUnitField
    {
        Company,
        SubCompany,
        Block,
        UnitNumber,
        CreationDate,
        CutDate,
        MagnetAngle,
        InputType,
        Area,
    }
}
