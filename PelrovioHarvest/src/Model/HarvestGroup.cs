/*
 * Empty class holding no data, with only a parameterless constructor.
 */
using Pelrovio.Core.Helpers;

namespace Pelrovio.Harvest.Model
{
    public class HarvestGroup
    {
        public HarvestGroup() { }
    }
}
