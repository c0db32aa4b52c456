/*
 * Adds exclusion polygons to the exclusions shapefile and removes them together with their
 * binding. AddExclusion appends the shape and writes unit id, magnetic angle and input type on the
 * new row, returning null if AddShape gives -1.
 */
using Pelrovio.Core;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using Pelrovio.Harvest.Extensions;
using MapWinGIS;
using Pelrovio.Core.Helpers;

namespace Pelrovio.Harvest.Layers
{
    public class HarvestExclusionLayer : CustomLayer<HarvestExclusion>
    {
        public HarvestExclusionLayer(Shapefile sf, int handle) : base(sf, CustomLayerType.HarvestExclusions, handle) { }

        public HarvestExclusion AddExclusion(Shape shape, int unitId, double magnetAngle, PolygonInput inputType)
        {
            int index = AddShape(shape);
            HarvestExclusion result = null;
            if (index != -1)
            {
                result = new HarvestExclusion(_shapefile, index)
                {
                    HarvestUnitId = unitId,
                    MagnetAngle = magnetAngle,
                    InputType = inputType
                };
            }
            return result;
        }

        public void RemoveExclusion(int shapeIndex)
        {
            // The binding is looked up while the exclusion row still exists. The exclusion shape
            // is deleted only after the binding has removed itself.
            HarvestBinding b = this[shapeIndex].GetBinding();
            if (b != null)
            {
                b.SelfRemove();
            }
            _shapefile.EditDeleteShape(shapeIndex);
        }
    }
}
