using Pelrovio.Core;
using System.Collections.Generic;

namespace Pelrovio.Harvest.Model
{
    /// <summary>
    /// Equality on one chosen field; fields without a case, such as InputType, never compare equal.
    /// </summary>
    public class UnitComparer : IEqualityComparer<HarvestUnit>
    {
        private readonly HarvestUnitField _field;

        public UnitComparer(HarvestUnitField field)
        {
            _field = field;
        }
        
        public bool Equals(HarvestUnit x, HarvestUnit y)
        {
            switch (_field)
            {
                case HarvestUnitField.Company:
                    return x.Company == y.Company;
                case HarvestUnitField.SubCompany: return x.SubCompany == y.SubCompany;
                case HarvestUnitField.Block:
                    return x.Block == y.Block;
                case HarvestUnitField.UnitNumber:
                    return x.UnitNumber == y.UnitNumber;
                case HarvestUnitField.CreationDate:
                    return x.CreationDate == y.CreationDate;
                case HarvestUnitField.CutDate:
                    return x.DateCut == y.DateCut;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Hashes by Company for every field choice, so equal units always share a hash, though
        /// unequal units often collide.
        /// </summary>
        public int GetHashCode(HarvestUnit obj)
        {
            return obj.Company;
        }
    }
}
