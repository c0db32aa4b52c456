// Stand-in for the MapWinGIS map control and its Windows Forms wrapper (a native renderer that cannot
// be had here): a Control that draws nothing but keeps the layers, the view extents, the edit and
// active shapes and the settings written to it.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MapWinGIS;

namespace MapWinGIS
{
    /// <summary>
    /// The map's layers as CloseAllIcons reaches them.
    /// </summary>
    public interface Map
    {
        int NumLayers { get; }

        int get_LayerHandle(int layerPosition);

        Shapefile get_Shapefile(int layerHandle);
    }
}

namespace AxMapWinGIS
{
    public class AxMap : Control, Map
    {
        private const double MetresPerPixel = 0.0254 / 96;

        private readonly List<Layer> _layers = new List<Layer>();
        private Extents _view = new ExtentsClass();
        private tkKnownExtents _knownExtents;

        public AxMap()
        {
            EditShape = new EditShape();
            ActiveShapes = new ActiveShapes();
            Tiles = new Tiles(() => (int)Math.Round(Math.Log(2 * Math.PI * WebMercator.Radius / 256 / UnitsPerPixel, 2)));
        }

        public int NumLayers
        {
            get { return _layers.Count; }
        }

        public EditShape EditShape { get; private set; }

        public ActiveShapes ActiveShapes { get; private set; }

        public Tiles Tiles { get; private set; }

        /// <summary>
        /// The view, a new Extents on each read.
        /// </summary>
        public object Extents
        {
            get
            {
                var ext = new ExtentsClass();
                ext.SetBounds(_view.xMin, _view.yMin, 0, _view.xMax, _view.yMax, 0);
                return ext;
            }
            set
            {
                var ext = (Extents)value;
                _view = new ExtentsClass();
                _view.SetBounds(ext.xMin, ext.yMin, 0, ext.xMax, ext.yMax, 0);
            }
        }

        /// <summary>
        /// Scale denominator of the view on a 96 dpi screen.
        /// </summary>
        public double CurrentScale
        {
            get { return UnitsPerPixel / MetresPerPixel; }
        }

        /// <summary>
        /// Setting Belarus puts its bounding box in the view.
        /// </summary>
        public tkKnownExtents KnownExtents
        {
            get
            {
                return _knownExtents;
            }
            set
            {
                _knownExtents = value;
                // Any value sets the view to this one fixed degree box in Web Mercator, unlike
                // MapWinGIS, which shows the extents of the country the value names.
                double xMin = 23.17, yMin = 51.26, xMax = 32.78, yMax = 56.17;
                WebMercator.FromDegrees(WebMercator.Radius, ref xMin, ref yMin);
                WebMercator.FromDegrees(WebMercator.Radius, ref xMax, ref yMax);
                var ext = new ExtentsClass();
                ext.SetBounds(xMin, yMin, 0, xMax, yMax, 0);
                Extents = ext;
            }
        }

        public tkCustomState AnimationOnZooming { get; set; }

        public tkResizeBehavior MapResizeBehavior { get; set; }

        public tkScalebarUnits ScalebarUnits { get; set; }

        public tkMapProjection Projection { get; set; }

        public bool GrabProjectionFromData { get; set; }

        public tkZoomBehavior ZoomBehavior { get; set; }

        public tkCoordinatesDisplay ShowCoordinates { get; set; }

        public bool ScalebarVisible { get; set; }

        public tkCustomState InertiaOnPanning { get; set; }

        public tkZoomBarVerbosity ZoomBarVerbosity { get; set; }

        public bool TrapRMouseDown { get; set; }

        public bool SendMouseDown { get; set; }

        public bool SendMouseMove { get; set; }

        public bool SendMouseUp { get; set; }

        public bool SendSelectBoxFinal { get; set; }

        private double UnitsPerPixel
        {
            get { return (_view.xMax - _view.xMin) / ClientSize.Width; }
        }

        /// <summary>
        /// Handles are 0, 1, 2... in the order of adding, and so are positions.
        /// </summary>
        public int AddLayer(object obj, bool visible)
        {
            _layers.Add(new Layer { Object = obj, Visible = visible });
            return _layers.Count - 1;
        }

        public int get_LayerHandle(int layerPosition)
        {
            return IsLayer(layerPosition) ? layerPosition : -1;
        }

        public int get_LayerPosition(int layerHandle)
        {
            return IsLayer(layerHandle) ? layerHandle : -1;
        }

        public Shapefile get_Shapefile(int layerHandle)
        {
            return IsLayer(layerHandle) ? _layers[layerHandle].Object as Shapefile : null;
        }

        public string get_LayerName(int layerHandle)
        {
            return IsLayer(layerHandle) ? _layers[layerHandle].Name : string.Empty;
        }

        public void set_LayerName(int layerHandle, string name)
        {
            if (IsLayer(layerHandle))
            {
                _layers[layerHandle].Name = name;
            }
        }

        public bool get_LayerVisible(int layerHandle)
        {
            return IsLayer(layerHandle) && _layers[layerHandle].Visible;
        }

        public bool get_LayerDynamicVisibility(int layerHandle)
        {
            return IsLayer(layerHandle) && _layers[layerHandle].DynamicVisibility;
        }

        public void set_LayerDynamicVisibility(int layerHandle, bool value)
        {
            _layers[layerHandle].DynamicVisibility = value;
        }

        public double get_LayerMinVisibleScale(int layerHandle)
        {
            return _layers[layerHandle].MinVisibleScale;
        }

        public void set_LayerMinVisibleScale(int layerHandle, double value)
        {
            _layers[layerHandle].MinVisibleScale = value;
        }

        public double get_LayerMaxVisibleScale(int layerHandle)
        {
            return _layers[layerHandle].MaxVisibleScale;
        }

        public void set_LayerMaxVisibleScale(int layerHandle, double value)
        {
            _layers[layerHandle].MaxVisibleScale = value;
        }

        public int get_LayerMinVisibleZoom(int layerHandle)
        {
            return _layers[layerHandle].MinVisibleZoom;
        }

        public void set_LayerMinVisibleZoom(int layerHandle, int value)
        {
            _layers[layerHandle].MinVisibleZoom = value;
        }

        public int get_LayerMaxVisibleZoom(int layerHandle)
        {
            return _layers[layerHandle].MaxVisibleZoom;
        }

        public void set_LayerMaxVisibleZoom(int layerHandle, int value)
        {
            _layers[layerHandle].MaxVisibleZoom = value;
        }

        /// <summary>
        /// Client pixels to map units, linearly over the view; screen y grows downward.
        /// </summary>
        public void PixelToProj(double pixelX, double pixelY, ref double projX, ref double projY)
        {
            projX = _view.xMin + pixelX * (_view.xMax - _view.xMin) / ClientSize.Width;
            projY = _view.yMax - pixelY * (_view.yMax - _view.yMin) / ClientSize.Height;
        }

        /// <summary>
        /// Web Mercator to longitude and latitude in degrees.
        /// </summary>
        public void ProjToDegrees(double projX, double projY, ref double degreesLngX, ref double degreesLatY)
        {
            // The point is always taken as Web Mercator here, whatever Projection holds; MapWinGIS
            // converts through the map's own projection.
            WebMercator.ToDegrees(WebMercator.Radius, ref projX, ref projY);
            degreesLngX = projX;
            degreesLatY = projY;
        }

        /// <summary>
        /// Redraw does nothing here, while MapWinGIS repaints the map.
        /// </summary>
        public void Redraw()
        {
        }

        private bool IsLayer(int index)
        {
            return index >= 0 && index < _layers.Count;
        }

        private sealed class Layer
        {
            public object Object;
            public string Name = string.Empty;
            public bool Visible;
            public bool DynamicVisibility;
            public double MinVisibleScale;
            public double MaxVisibleScale;
            public int MinVisibleZoom;
            public int MaxVisibleZoom;
        }
    }
}
