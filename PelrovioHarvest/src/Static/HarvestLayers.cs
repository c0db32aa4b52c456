/*
 * Static access point for the three harvest layers, backed by whichever IHarvestLayers instance
 * was passed to Init. Init must run before any property or display method is used; otherwise the
 * properties throw on the null field. The display methods pass shape indexes to ShapefileHelper,
 * covering either all shapes of each layer or just one unit with its bindings and exclusions.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest.Interfaces;
using Pelrovio.Harvest.Layers;
using Pelrovio.Harvest.Model;
using System.Collections.Generic;
using System.Linq;

namespace Pelrovio.Harvest.Static
{
    public static class HarvestLayers
    {
        private static IHarvestLayers _layers;

        public static HarvestBindingLayer Bindings => _layers.HarvestBindings;
        public static HarvestExclusionLayer Exclusions => _layers.HarvestExclusions;
        public static HarvestLayer Units => _layers.HarvestUnits;

        public static void DisplayAllUnits()
        {
            ShapefileHelper.ShowAllShapes(Units.Shapefile);
            ShapefileHelper.ShowAllShapes(Bindings.Shapefile);
            ShapefileHelper.ShowAllShapes(Exclusions.Shapefile);
        }

        /// <summary>
        /// Collects the unit's own index plus the indexes of its bindings and exclusions, one list
        /// per shapefile.
        /// </summary>
        public static void DisplaySingleUnit(HarvestUnit unit)
        {
            ShapefileHelper.ShowShapes(Units.Shapefile, new List<int> { unit.ShapeIndex });

            var selectedBindings = unit.GetBindings()
                .Select(b => b.ShapeIndex)
                .ToList();
            ShapefileHelper.ShowShapes(Bindings.Shapefile, selectedBindings);

            var selectedExclusions = unit.GetExclusions()
                .Select(b => b.ShapeIndex)
                .ToList();
            ShapefileHelper.ShowShapes(Exclusions.Shapefile, selectedExclusions);
        }

        public static void Init(IHarvestLayers layers)
        {
            _layers = layers;
        }
    }
}
