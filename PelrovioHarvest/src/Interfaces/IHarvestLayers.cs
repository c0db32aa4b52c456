using Pelrovio.Harvest.Layers;

namespace Pelrovio.Harvest.Interfaces
{
    /// <summary>
    /// The three harvest layers of the open project; the program hands them to HarvestLayers.Init.
    /// </summary>
    public interface IHarvestLayers
    {
        HarvestLayer HarvestUnits { get; }

        HarvestBindingLayer HarvestBindings { get; }

        HarvestExclusionLayer HarvestExclusions { get; }
    }
}
