using System;
using System.Collections.Generic;
using Pelrovio.Utilities;
using MapWinGIS;

namespace Pelrovio.Core.Model
{
    /// <summary>
    /// Точка с координатами типа double. Используется для подвода под линии
    /// Координаты в проекции EPSG-3857
    /// https://epsg.io/3857
    /// </summary>
    public class DoublePoint
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// Класс описывает элемент слоя точек выбранного шейпфайла.
    /// Такие же классы необходимо создавать под любые элементы других слоев. Назовем их "нодами".
    /// Например, класс LineLayerItem - нода линейного шейпфайла, класс TextLayerItem - нода текстов и т.д.
    /// Обозначение для них - элементы шейпфайла
    /// </summary>
    public class LayerObjectBase
    {
        /// <summary>
        /// Index of the shape in the shapefile; it is not adjusted when earlier shapes are deleted.
        /// </summary>
        protected int _index; //индекс точки в _shapefile

        protected MapWinGIS.Shapefile _shapefile; //шейпфайл точек, в котором лежит данная точка

        protected LayerObjectBase(MapWinGIS.Shapefile sf, int index)
        {
            _shapefile = sf;
            _index = index;
        }

        public Shape Shape
        {
            get { return _shapefile.Shape[_index]; }
        }

        public int ShapeIndex
        {
            get { return _index; }
        }

        public Shapefile Shapefile
        {
            get { return _shapefile; }
        }

        /// <summary>
        /// Coordinates of the first point of the shape, in EPSG-3857.
        /// </summary>
        public double X
        {
            get { return _shapefile.Shape[_index].Point[0].x; }
            set
            {
                var shape = _shapefile.Shape[_index];
                shape.put_XY(0, value, shape.Point[0].y);
            }
        }

        /// <summary>
        /// Converts the point to WGS-84 degrees; a failed transform returns (0, 0) instead of
        /// throwing.
        /// </summary>
        public DoublePoint XyDegrees
        {
            get
            {
                double x = X, y = Y;
                if (!Projections.GoogleMercatorToWgs84.Transform(ref x, ref y))
                {
                    x = 0;
                    y = 0;
                }
                return new DoublePoint { X = x, Y = y };
            }
            // When the transform fails the point is left unchanged.
            set
            {
                double x = value.X, y = value.Y;
                if (Projections.Wgs84ToGoogleMercator.Transform(ref x, ref y))
                {
                    X = x;
                    Y = y;
                }
            }
        }

        public double Y
        {
            get { return _shapefile.Shape[_index].Point[0].y; }
            set
            {
                var shape = _shapefile.Shape[_index];
                shape.put_XY(0, shape.Point[0].x, value);
            }
        }

        /// <summary>
        /// After deletion this object and others with higher indices point at the wrong shapes.
        /// </summary>
        public void SelfRemove()
        {
            _shapefile.EditDeleteShape(_index);
        }

        protected int GetFieldIndex(string fieldName)
        {
            return _shapefile.Table.FieldIndexByName[fieldName];
        }

        public virtual string GetKey()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Обобщенный класс для работы с шейпфайлами, имеющими однотипные данные во всех ячейках по столбцу
    /// Такие шейпфайлы описаны как элементы перечисления CustomLayerType
    /// Стоит заметить, что если в шейпфайле данные распределены по нескольким столбцам, то такой шейпфайл нельзя считать однотипным по значениям столбца
    /// </summary>
    public class CustomLayerBase
    {
        public EventHandler<EventArgs> LayerChanged;

        private int _handle;

        private CustomLayerType _layerType;
        protected MapWinGIS.Shapefile _shapefile;

        /// <summary>
        /// A null shapefile is rejected at once so later members can use _shapefile without checks.
        /// </summary>
        protected CustomLayerBase(MapWinGIS.Shapefile sf, CustomLayerType layerType, int handle)
        {
            if (sf == null)
            {
                throw new NullReferenceException();
            }
            _shapefile = sf;
            _layerType = layerType;
            _handle = handle;
        }

        public int Count
        {
            get { return _shapefile.NumShapes; }
        }

        public int LayerHandle
        {
            get { return _handle; }
        }

        public CustomLayerType LayerType
        {
            get { return _layerType; }
        }

        public Shapefile Shapefile
        {
            get { return _shapefile; }
        }

        /// <summary>
        /// Получение списка значений для конкретного столбца таблицы аттрибутов
        /// </summary>
        public List<T> GetUniqueValues<T>(int fieldIndex)
        {
            var list = new List<T>();
            for (var i = 0; i < _shapefile.NumShapes; i++)
            {
                var val = _shapefile.CellValue[fieldIndex, i];
                list.Add((T)val);
            }

            return list;
        }

        /// <summary>
        /// Удаление точки из слоя
        /// </summary>
        public bool RemoveItem(int index)
        {
            return _shapefile.EditDeleteShape(index);
        }

        /// <summary>
        /// Добавление новой геометрии
        /// </summary>
        protected int AddPointShape(double xLng, double yLat, bool degrees = true)
        {
            var shape = new ShapeClass();
            shape.Create(ShpfileType.SHP_POINT);

            //координаты в проекции EPSG-3857
            if (degrees)
            {
                if (!Projections.Wgs84ToGoogleMercator.Transform(ref xLng, ref yLat))
                {
                    return -1;
                }
            }
            shape.AddPoint(xLng, yLat);

            return _shapefile.EditAddShape(shape);
        }

        public int AddShape(Shape shape)
        {
            // Listeners are notified after the shape is added, so they see it.
            int index = _shapefile.EditAddShape(shape);
            FireLayerChanged();
            return index;
        }

        protected void FireLayerChanged()
        {
            if (LayerChanged != null)
            {
                LayerChanged(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// Румб для измерения линии. На данный момент используется только в формате PolylinePoint
    /// </summary>
    public class Rumb
    {
        public double Angle;

        public RumbDirection Direction;

        public string LocalName
        {
            get
            {
                switch (Direction)
                {
                    case RumbDirection.NE:
                        return "СВ";
                    case RumbDirection.SE:
                        return "ЮВ";
                    case RumbDirection.SW:
                        return "ЮЗ";
                    case RumbDirection.NW:
                        return "СЗ";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Создание нового румба из градусной меры
        /// </summary>
        public static Rumb AzimuthToRumb(double azimuth)
        {
            double revcnt;
            double dAngle;
            var rumb = new Rumb();

            // Removes whole turns, e.g. 370° becomes 10°; integer division of the floored value
            // keeps the count whole.
            revcnt = (int)Math.Floor(azimuth) / 360;
            dAngle = azimuth - (revcnt * 360);
            // Quadrant number 0..3 for an angle within 0..360.
            revcnt = ((int)Math.Floor(dAngle) / 90);
            if (revcnt == 0 || revcnt == 2)
            {
                dAngle = dAngle - (revcnt * 90);
            }
            else
            {
                // In the SE and NW quadrants the bearing is measured back from the next axis, e.g.
                // 300° gives 360 − 300 = 60.
                dAngle = ((revcnt + 1) * 90) - dAngle;
            }
            rumb.Angle = dAngle;
            switch ((int)revcnt)
            {
                case 0:
                    rumb.Direction = RumbDirection.NE;
                    break;
                case 1:
                    rumb.Direction = RumbDirection.SE;
                    break;
                case 2:
                    rumb.Direction = RumbDirection.SW;
                    break;
                case 3:
                    rumb.Direction = RumbDirection.NW;
                    break;
            }
            return rumb;
        }

        /// <summary>
        /// Any unrecognised text defaults to NE.
        /// </summary>
        public static RumbDirection DirectionByLocalString(string localString)
        {
            switch (localString.ToUpper())
            {
                case "СВ":
                    return RumbDirection.NE;
                case "ЮВ":
                    return RumbDirection.SE;
                case "ЮЗ":
                    return RumbDirection.SW;
                case "СЗ":
                    return RumbDirection.NW;
                default:
                    return RumbDirection.NE;
            }
        }

        /// <summary>
        /// Азимут измеряемой линии через градусную меру. 
        /// Внимание: координаты обязательно в WGS-84 проекции
        /// </summary>
        public double ToAzimuth()
        {
            switch (Direction)
            {
                case RumbDirection.NE:
                    return Angle;
                case RumbDirection.SE:
                    return 180 - Angle;
                case RumbDirection.SW:
                    return 180 + Angle;
                case RumbDirection.NW:
                    return 360 - Angle;
                default:
                    return 0;
            }
        }

        public string ToLocalString(tkAngleFormat format)
        {
            return LocalName + " " + Helpers.DegreeHelper.FormatAngle(format, Angle);
        }
    }
}
