/*
 * Decides whether a drawing, or a frame-size string, is wider than it is tall. IsHorizontal walks
 * the current space and skips leaders and dimensions. It sends each block reference through
 * ExplodeBlock, which fills the shared curves list recursively, and gives every curve to
 * UpdateExtents to grow one bounding box. SizeHorizontal works only from text: it reads two
 * numbers inside parentheses and compares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Management;

using System.Net.Sockets;
using System.Windows;

using System.Windows.Interop;

using Newtonsoft.Json;


using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using AcWindows = Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;

namespace syteria
{
    public class ClassPrint
    {
        /// <summary>
        /// ExplodeBlock fills this list and IsHorizontal reads it. IsHorizontal clears it before
        /// each block reference and disposes every entry after measuring it, so the contents matter
        /// only while one block is being processed.
        /// </summary>
        static List<Curve> curves = new List<Curve>();
        public static bool IsHorizontal()
        {
            Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                BlockTableRecord blockTableRecord = trans.GetObject(database.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                // These sentinels make the first measured curve set all four bounds.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                foreach (ObjectId objId in blockTableRecord)
                {
                    Entity entity = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                    if (!(entity is Leader) && !(entity is Dimension))
                    {
                        if (entity is BlockReference)
                        {
                            // Clearing here stops curves from an earlier block from being measured
                            // and disposed again.
                            curves.Clear();
                            ExplodeBlock(entity as BlockReference);
                            for (int i = 0; i < curves.Count; i++)
                            {
                                Curve curve1 = curves[i];
                                UpdateExtents(curve1, ref minX, ref minY, ref maxX, ref maxY);
                                // Exploded curves are new objects outside the database, so they
                                // are disposed here. Curves read directly at 56 belong to the
                                // transaction and are left alone.
                                curve1.Dispose();
                            }
                        }
                        else if (entity is Curve)
                        {
                            Curve curve = entity as Curve;
                            UpdateExtents(curve, ref minX, ref minY, ref maxX, ref maxY);
                        }
                    }
                }
                // For example, extents 0..420 by 0..297 return true. Equal spans return false. If
                // nothing was measured, both spans overflow to negative infinity, so the result is
                // also false.
                if ((maxX - minX) > (maxY - minY))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Nested block references are exploded in turn and then disposed. Non-leader curves are
        /// kept in curves, and every other exploded object is disposed at once.
        /// </summary>
        static void ExplodeBlock(BlockReference blck)
        {
            DBObjectCollection tempDBObj = new DBObjectCollection();
            blck.Explode(tempDBObj);
            foreach (DBObject dbObj in tempDBObj)
            {
                Entity entity = dbObj as Entity;
                if (entity is BlockReference)
                {
                    BlockReference tempBlockReference = entity as BlockReference;
                    ExplodeBlock(tempBlockReference);
                    tempBlockReference.Dispose();
                }
                else
                {
                    if (!(entity is Leader) && entity is Curve)
                    {
                        curves.Add(entity as Curve);
                    }
                    else
                    {
                        dbObj.Dispose();
                    }
                }
            }
        }
        static void UpdateExtents(Curve curve, ref double minX, ref double minY, ref double maxX, ref double maxY)
        {
            // Construction lines and rays are unbounded: they have no extents to measure.
            if (curve is Xline || curve is Ray)
            {
                return;
            }
            // Each bound is widened on its own, so the box becomes the union of every extent
            // passed in.
            if (minX > curve.GeometricExtents.MinPoint.X)
            {
                minX = curve.GeometricExtents.MinPoint.X;
            }
            if (minY > curve.GeometricExtents.MinPoint.Y)
            {
                minY = curve.GeometricExtents.MinPoint.Y;
            }
            if (maxX < curve.GeometricExtents.MaxPoint.X)
            {
                maxX = curve.GeometricExtents.MaxPoint.X;
            }
            if (maxY < curve.GeometricExtents.MaxPoint.Y)
            {
                maxY = curve.GeometricExtents.MaxPoint.Y;
            }
        }
        /// <summary>
        /// Only the first "(" and first ")" are used. Input with no parentheses, a failed parse or
        /// any exception gives false, and equal values also give false.
        /// </summary>
        public static bool SizeHorizontal(string framesize)
        {
            bool isHorizontal = false;
            try
            {
                if (framesize.Contains("(") && framesize.Contains(")"))
                {
                    // For "A4 (297x210)", "(" is at index 3 and ")" at index 11, so this takes 8
                    // characters from index 4: "297x210)". The trailing ")" later stops the height
                    // scan.
                    framesize = framesize.Substring(framesize.IndexOf("(") + 1, framesize.IndexOf(")") - framesize.IndexOf("("));
                    int i = 0;
                    string width = "";
                    for (; i < framesize.Length; i++)
                    {
                        if (framesize[i] <= '9' && framesize[i] >= '0' || framesize[i] == '.')
                        {
                            width = width + framesize[i];
                        }
                        else
                        {
                            break;
                        }
                    }

                    string height = "";
                    // The scan goes on from where the width stopped and skips non-digits such as
                    // 'x' until the height starts. The first non-digit after that ends it.
                    for (; i < framesize.Length; i++)
                    {
                        if (framesize[i] <= '9' && framesize[i] >= '0' || framesize[i] == '.')
                        {
                            height = height + framesize[i];
                        }
                        else
                        {
                            if (height != "")
                            {
                                break;
                            }
                        }
                    }
                    if (width != "" && height != "")
                    {
                        double dWidth = 0;
                        double dHeight = 0;
                        // Runs of digits and dots such as "1.2.3" fail to parse here, and the
                        // result stays false.
                        if (double.TryParse(width, out dWidth))
                        {
                            if (double.TryParse(height, out dHeight))
                            {
                                if (dWidth > dHeight)
                                {
                                    isHorizontal = true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return isHorizontal;
        }
    }
}
