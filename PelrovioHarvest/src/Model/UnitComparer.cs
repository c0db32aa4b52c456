/*
 * Compares units for equality on a single field chosen at construction, for use with hashing
 * collections or LINQ operations such as Distinct and GroupBy. Equals handles six fields and
 * treats any other field as never equal, so in that case a unit does not even equal itself.
 * GetHashCode falls back to Company for those other fields.
 */
using Pelrovio.Core;
using System.Collections.Generic;

namespace Pelrovio.Harvest.Model
{
    public class UnitComparer : IEqualityComparer<HarvestUnit>
    {
        private readonly HarvestUnitField _field;

        public UnitComparer(HarvestUnitField field)
        {
            _field = field;
        }
        
        /// <summary>
        /// Date fields compare the parsed DateTime values, so two cells that both fail to parse are
        /// equal at default(DateTime).
        /// </summary>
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
        /// Hashes by the field that Equals compares, so equal units always share a hash.
        /// </summary>
        public int GetHashCode(HarvestUnit obj)
        {
            switch (_field)
            {
                case HarvestUnitField.SubCompany: return obj.SubCompany;
                case HarvestUnitField.Block: return obj.Block;
                case HarvestUnitField.UnitNumber: return obj.UnitNumber;
                case HarvestUnitField.CreationDate: return obj.CreationDate.GetHashCode();
                case HarvestUnitField.CutDate: return obj.DateCut.GetHashCode();
                default: return obj.Company;
            }
        }
    }
}
