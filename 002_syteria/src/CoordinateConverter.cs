/*
 * Turns a WCS point into coordinates of the active document's current UCS by applying the inverse
 * of the UCS-to-WCS matrix; an active document must exist.
 */
using Autodesk.AutoCAD.Geometry;

namespace syteria
{
    public static class CoordinateConverter
    {
        /// <summary>
        /// 世界坐标转为当前用户坐标系坐标
        /// </summary>
        public static Point3d Wcs2Ucs(Point3d point)
        {
            Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            return point.TransformBy(ucs.Inverse());
        }
    }
}
