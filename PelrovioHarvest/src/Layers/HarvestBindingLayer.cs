/*
 * Adds binding shapes to the bindings shapefile and resolves a binding back to the unit or
 * exclusion it belongs to. Both add methods append the geometry through the base layer's AddShape,
 * then write three attributes on the new row: the parent unit id, the binding type and the
 * exclusion id. GetParentObject works the other way. It finds the binding by shape index and asks
 * the static HarvestLayers registry for the parent layer, so HarvestLayers.Init must have run
 * first.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using Pelrovio.Harvest.Extensions;
using MapWinGIS;
using System.Linq;

namespace Pelrovio.Harvest.Layers
{
    public class HarvestBindingLayer : HarvestLayerBase<HarvestBinding>
    {
        public HarvestBindingLayer(Shapefile sf, int handle) : base(sf, CustomLayerType.HarvestBindings, handle){ }

        /// <summary>
        /// Returns null when AddShape reports -1. Otherwise the new row is tagged as a unit
        /// binding, and ExclusionId is set to -1 because no exclusion applies.
        /// </summary>
        public HarvestBinding AddBinding(Shape shape, int unitId)
        {
            int index = AddShape(shape);
            HarvestBinding result = null;
            if (index != -1)
            {
                result = new HarvestBinding(_shapefile, index)
                {
                    HarvestUnitId = unitId,
                    BindingType = HarvestUnitType.Units,
                    ExclusionId = -1
                };
            }
            return result;
        }

        /// <summary>
        /// Same flow as AddBinding, except that the row is typed Exclusions and keeps the given
        /// exclusion id.
        /// </summary>
        public HarvestBinding AddExclusionBinding(Shape shape, int unitId, int exlusionId)
        {
            int index = AddShape(shape);
            HarvestBinding result = null;
            if (index != -1)
            {
                result = new HarvestBinding(_shapefile, index)
                {
                    HarvestUnitId = unitId,
                    BindingType = HarvestUnitType.Exclusions,
                    ExclusionId = exlusionId
                };
            }
            return result;
        }

        /// <summary>
        /// Every out value starts at null or -1 and keeps it whenever false is returned. That
        /// happens when no binding has that shape index, or when the binding type is neither Units
        /// nor Exclusions.
        /// </summary>
        public bool GetParentObject(int shapeIndex, out MapWinGIS.Shapefile parentShapefile, out int parentIndex, out int layerHandle)
        {
            parentShapefile = null;
            parentIndex = -1;
            layerHandle = -1;
            // Linear scan over the layer's bindings; if several share an index, the first match
            // wins.
            HarvestBinding binding = this.FirstOrDefault(b => b.ShapeIndex == shapeIndex);
            if (binding != null)
            {
                switch (binding.BindingType)
                {
                    case HarvestUnitType.Units:
                        parentShapefile = HarvestLayers.Units.Shapefile;
                        layerHandle = HarvestLayers.Units.LayerHandle;
                        parentIndex = binding.GetParentUnit().ShapeIndex;
                        break;
                    case HarvestUnitType.Exclusions:
                        parentShapefile = HarvestLayers.Exclusions.Shapefile;
                        layerHandle = HarvestLayers.Exclusions.LayerHandle;
                        parentIndex = binding.GetParentExclusion().ShapeIndex;
                        break;
                    default:
                        return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
