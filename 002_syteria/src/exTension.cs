/*
 * Tests whether one box lies inside another in the XY plane, with shared edges counting as inside
 * and Z ignored. Because second-in-first is checked first, two equal boxes give 1.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace syteria
{
    public static class exTension
    {
        /// <summary>
        /// 比较两个图框：第二个在第一个之内返回1，第一个在第二个之内返回-1，否则返回0
        /// </summary>
        public static int compareExtends(Extents3d first, Extents3d second)
        {
            if (inside(second, first))
            {
                return 1;
            }
            if (inside(first, second))
            {
                return -1;
            }
            return 0;
        }

        static bool inside(Extents3d inner, Extents3d outer)
        {
            return inner.MinPoint.X >= outer.MinPoint.X && inner.MinPoint.Y >= outer.MinPoint.Y
                && inner.MaxPoint.X <= outer.MaxPoint.X && inner.MaxPoint.Y <= outer.MaxPoint.Y;
        }
    }
}
