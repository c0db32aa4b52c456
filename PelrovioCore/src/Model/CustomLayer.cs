using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelrovio.Core.Model
{
    /// <summary>
    /// Слой, элементы которого - объекты шейпфайла типа T, по одному на каждую геометрию.
    /// An item is made on each read from the shapefile and its shape index, so it always reflects
    /// the current row.
    /// </summary>
    public class CustomLayer<T> : CustomLayerBase, IEnumerable<T> where T : LayerObjectBase
    {
        protected CustomLayer(MapWinGIS.Shapefile sf, CustomLayerType layerType, int handle)
            : base(sf, layerType, handle)
        {
        }

        public T this[int shapeIndex]
        {
            get { return (T)Activator.CreateInstance(typeof(T), _shapefile, shapeIndex); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
