/*
 * Orders units by Company, then SubCompany, then Block, then UnitNumber, and sorts null before any
 * unit. For example, two units sharing Company 1 and SubCompany 2, with Blocks 5 and 7, compare as
 * -1 at the Block step. Dates never affect the order.
 */
using System.Collections.Generic;

namespace Pelrovio.Harvest.Model
{
    public class HarvestUnitComparer : IComparer<HarvestUnit>
    {
        public int Compare(HarvestUnit x, HarvestUnit y)
        {
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            if (x.Company < y.Company) return -1;
            if (x.Company > y.Company) return 1;

            if (x.SubCompany < y.SubCompany) return -1;
            if (x.SubCompany > y.SubCompany) return 1;

            if (x.Block < y.Block) return -1;
            if (x.Block > y.Block) return 1;

            if (x.UnitNumber < y.UnitNumber) return -1;
            if (x.UnitNumber > y.UnitNumber) return 1;

            return 0;
        }
    }
}
