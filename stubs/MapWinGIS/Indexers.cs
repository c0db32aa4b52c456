// Stand-in for the MapWinGIS component: what its COM indexed properties (sf.Shape[i],
// sf.CellValue[f, i], ...) return here, an object whose indexer reads through to the owner.
using System;

namespace MapWinGIS
{
    public sealed class IndexedProperty<TIndex, TValue>
    {
        private readonly Func<TIndex, TValue> _get;

        internal IndexedProperty(Func<TIndex, TValue> get)
        {
            _get = get;
        }

        public TValue this[TIndex index]
        {
            get { return _get(index); }
        }
    }

    public sealed class IndexedProperty<TIndex1, TIndex2, TValue>
    {
        private readonly Func<TIndex1, TIndex2, TValue> _get;

        internal IndexedProperty(Func<TIndex1, TIndex2, TValue> get)
        {
            _get = get;
        }

        public TValue this[TIndex1 index1, TIndex2 index2]
        {
            get { return _get(index1, index2); }
        }
    }
}
