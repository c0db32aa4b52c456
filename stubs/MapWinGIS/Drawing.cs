// Stand-in for the MapWinGIS component's drawing side (a renderer, not rebuilt here): these objects
// only hold the settings written to them and draw nothing.
using System.Collections.Generic;

namespace MapWinGIS
{
    public class ShapeDrawingOptions
    {
        public ShapeDrawingOptions()
        {
            FillVisible = true;
            PointSize = 10;
            PictureScaleY = 1;
        }

        public bool FillVisible { get; set; }

        public tkFillType FillType { get; set; }

        public uint FillColor { get; set; }

        public float FillTransparency { get; set; }

        public float LineWidth { get; set; }

        public uint LineColor { get; set; }

        public Image Picture { get; set; }

        public float PointSize { get; set; }

        public tkPointSymbolType PointType { get; set; }

        public double PictureScaleY { get; set; }
    }

    public class Labels
    {
        public uint FontColor { get; set; }

        /// <summary>
        /// Nothing is drawn, so no label exists.
        /// </summary>
        public Label get_Label(int shapeIndex, int partIndex)
        {
            return null;
        }
    }

    public class Label
    {
        public Extents ScreenExtents { get; set; }
    }

    public class ShapefileCategory
    {
        public ShapefileCategory()
        {
            DrawingOptions = new ShapeDrawingOptions();
        }

        public string Name { get; set; }

        public ShapeDrawingOptions DrawingOptions { get; set; }
    }

    public class Categories
    {
        private readonly List<ShapefileCategory> _items = new List<ShapefileCategory>();

        public int Count
        {
            get { return _items.Count; }
        }

        public ShapefileCategory this[int index]
        {
            get { return _items[index]; }
        }

        public ShapefileCategory Add(string name)
        {
            var category = new ShapefileCategory { Name = name };
            _items.Add(category);
            return category;
        }
    }

    /// <summary>
    /// An icon: its size, until it is closed.
    /// </summary>
    public class Image
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool CreateNew(int width, int height)
        {
            Width = width;
            Height = height;
            return true;
        }

        public bool Close()
        {
            Width = 0;
            Height = 0;
            return true;
        }
    }

    public class Tiles
    {
        private readonly System.Func<int> _currentZoom;

        internal Tiles(System.Func<int> currentZoom)
        {
            _currentZoom = currentZoom;
        }

        public int CurrentZoom
        {
            get { return _currentZoom(); }
        }

        /// <summary>
        /// No tiles are loaded here, so there is no proxy to find.
        /// </summary>
        public bool AutodetectProxy()
        {
            return false;
        }
    }

    public class Measuring
    {
    }
}
