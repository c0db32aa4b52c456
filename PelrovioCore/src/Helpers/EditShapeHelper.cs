/*
 * Extension methods for a MapWinGIS EditShape. GetInnerAngle reads the vertex at vertexIndex and
 * its neighbours before and after, then passes them to GeometryHelper.GetInnerAngle, so the vertex
 * needs a point on each side. UpdateMagnetCorrection stores the negated magnetic angle as the
 * shape's AngleCorrection.
 */
using Pelrovio.Core.Model;
using MapWinGIS;

namespace Pelrovio.Core.Helpers
{
    public static class EditShapeHelper
    {
        public static double GetInnerAngle(this EditShape editShape, int vertexIndex, bool clockwise)
        {
            double xPnt, yPnt;
            editShape.get_PointXY(vertexIndex - 1, out xPnt, out yPnt);
            DoublePoint pntBefore = new DoublePoint();
            pntBefore.X = xPnt;
            pntBefore.Y = yPnt;
            editShape.get_PointXY(vertexIndex, out xPnt, out yPnt);
            DoublePoint pntThis = new DoublePoint { X = xPnt, Y = yPnt };
            editShape.get_PointXY(vertexIndex + 1, out xPnt, out yPnt);
            DoublePoint pntAfter = new DoublePoint { X = xPnt, Y = yPnt };

            return GeometryHelper.GetInnerAngle(pntBefore, pntThis, pntAfter, clockwise);
        }

        public static void UpdateMagnetCorrection(this EditShape editShape, double magnetAngle, PolygonInput inputType)
        {
            editShape.AngleCorrection = -magnetAngle;
        }
    }
}
