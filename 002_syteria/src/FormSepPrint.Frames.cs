/*
 * Finds drawing frames in the current space as axis-aligned boxes, and sets up a plot preview for
 * the active layout through the COM document. CollectEntityExtents uses the form's checkboxes to
 * decide which entities count as frames: block references picked by name, polylines accepted by
 * IsRectangle, and rectangles built from four separate horizontal and vertical lines. It then
 * drops any box that exTension.compareExtends ranks against another. ConfigurePlot reads the
 * plotter, paper and rotation controls, picks a canonical media name and a rotation, sets extents
 * plotting at scale-to-fit, and opens a full preview. Its return value reports whether it got that
 * far.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
namespace syteria
{
    public partial class FormSepPrint : Form
    {
        /// <summary>
        /// Returns one box per frame found in the working database's current space. Block
        /// references and polylines only count when their option is ticked. The line-assembly pass
        /// always runs, on the horizontal and vertical lines gathered in the first loop. The result
        /// keeps discovery order, minus the entries removed in the comparison pass at the end. An
        /// empty space yields an empty list.
        /// </summary>
        private List<Extents3d> CollectEntityExtents()
        {
            List<Extents3d> extentsList = new List<Extents3d>();
            Database database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            // Filled only when the named-blocks option is on, and compared below by exact string
            // equality with block table record names.
            List<string> filterNames = new List<string>();
            if (namedBlocksCheck.Checked==true)
            {
                foreach (ListViewItem item in blockListView.Items)
                {
                    filterNames.Add(item.Text);
                }
            }

            // Every object is opened read-only and nothing is committed. The transaction is
            // disposed before the duplicate pass, which works only on the Extents3d values already
            // collected.
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
               
                    // Enumerating the current space record yields each entity's ObjectId, and each
                    // one is cast to Entity.
                    BlockTableRecord spaceRecord = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForRead);
                    // Candidate frame edges for the rectangle assembly that follows the entity
                    // loop.
                    List<Autodesk.AutoCAD.DatabaseServices.Line> lines = new List<Autodesk.AutoCAD.DatabaseServices.Line>();
                    SeperateClass seperateClass = new SeperateClass();
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objectId in spaceRecord)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity entity = (Autodesk.AutoCAD.DatabaseServices.Entity)transaction.GetObject(objectId, OpenMode.ForRead);
                        if (entity is Autodesk.AutoCAD.DatabaseServices.BlockReference)
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockReference blockReference = (BlockReference)entity;
                            BlockTableRecord blockRecord = (BlockTableRecord)transaction.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead);
                            string blockName = blockRecord.Name;
                            // When the size-name option is on, it alone decides which blocks
                            // count. The named-block list is then not consulted, even if that
                            // option is also ticked.
                            if (a0ToA4BlocksCheck.Checked == true)
                            {
                                
                                // A case-sensitive substring test on the block name. TITLE_A3 and
                                // A10 both match, since A10 contains A1, while a3 does not.
                                if (blockName.Contains("A4") || blockName.Contains("A3") || blockName.Contains("A2") || blockName.Contains("A1") || blockName.Contains("A0"))
                                {
                                    Extents3d extents3D = seperateClass.getExtents(blockReference);
                                    extentsList.Add(extents3D);
                                }
                                

                            }
                            else if (namedBlocksCheck.Checked == true && filterNames.Contains(blockName))
                            {
                                
                                // The block name must equal one of the list view item texts
                                // collected above.
                                Extents3d extents3D = seperateClass.getExtents(blockReference);
                                extentsList.Add(extents3D);
                            }


                        }
                        else if (entity is Autodesk.AutoCAD.DatabaseServices.Polyline)
                        {
                            // A polyline's GeometricExtents becomes the frame box only when
                            // IsRectangle accepts it.
                            if (rectanglePolylinesCheck.Checked==true)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Polyline polyline = (Autodesk.AutoCAD.DatabaseServices.Polyline)entity;
                                if (IsRectangle(polyline))
                                {
                                    Extents3d extents3D = polyline.GeometricExtents;
                                    extentsList.Add(extents3D);
                                }
                            }
                        }
                        else if (entity is Autodesk.AutoCAD.DatabaseServices.Line)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Line line = (Autodesk.AutoCAD.DatabaseServices.Line)entity;
                            Point3d startPoint = line.StartPoint;
                            // Keeps a line if it is vertical (X ends within 0.01) or horizontal (Y
                            // ends within 0.01). Slanted lines never take part in frame assembly.
                            if (Math.Abs(startPoint.X - line.EndPoint.X) < 0.01 || Math.Abs(startPoint.Y - line.EndPoint.Y) < 0.01)
                            {
                                lines.Add(line);
                            }
                        }
                    }
                    // Indexes of lines consumed as sides of an assembled rectangle. The outer loop
                    // skips such an index when it comes up as the base line.
                    List<int> usedIndexes = new List<int>();

                    // 遍历图元列表
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (usedIndexes.Contains(i))
                        {
                            continue;
                        }
                        Autodesk.AutoCAD.DatabaseServices.Line line = lines[i];
                        bool baseIsVertical = false;
                        // The base line's orientation decides which way the two sides must run:
                        // horizontal sides for a vertical base, vertical sides for a horizontal
                        // base.
                        if (Math.Abs(line.StartPoint.X - line.EndPoint.X) < 0.1)
                        {
                            baseIsVertical = true;
                        }
                        Autodesk.AutoCAD.DatabaseServices.Line linesRightToLeft = null;
                        Autodesk.AutoCAD.DatabaseServices.Line linesBottomToTop = null;

                        // Far corners: the end of each side that lies away from the base line. If
                        // no touching line is found they stay at the origin, and the null checks
                        // below skip this base.
                        Point3d linesRightToLeftM = new Point3d();
                        Point3d linesBottomToTopM = new Point3d();

                        // Indexes of the two side lines, kept so the sides can be marked used once
                        // a rectangle closes. They start at i + 1 and change only when a touching
                        // line is seen.
                        int linesBottomToTopIndex = i + 1;
                        int tagLinesIndex = i + 1;
                        for (int j = i + 1; j < lines.Count; j++)
                        {
                            if (usedIndexes.Contains(i))
                            {
                                continue;
                            }

                            Autodesk.AutoCAD.DatabaseServices.Line tagLines = lines[j];

                            // Finds a line touching the base line's start point at either of its
                            // ends, within 0.1. Its other end becomes the far corner on that side.
                            // Once a perpendicular side is found, later lines at that point no
                            // longer replace it.
                            if (linesRightToLeft == null && (tagLines.StartPoint.DistanceTo(line.StartPoint) < 0.1 || tagLines.EndPoint.DistanceTo(line.StartPoint) < 0.1))
                            {
                                if (tagLines.StartPoint.DistanceTo(line.StartPoint) < 0.1)
                                {
                                    linesRightToLeftM = tagLines.EndPoint;
                                }
                                else
                                {
                                    linesRightToLeftM = tagLines.StartPoint;
                                }
                                if (baseIsVertical && Math.Abs(tagLines.StartPoint.Y - tagLines.EndPoint.Y) < 0.01)
                                {
                                    linesRightToLeft = tagLines;
                                }
                                else if (!baseIsVertical && Math.Abs(tagLines.StartPoint.X - tagLines.EndPoint.X) < 0.01)
                                {
                                    linesRightToLeft = tagLines;
                                }

                                tagLinesIndex = j;
                            }

                            // Same search as the one above, but for a line touching the base
                            // line's end point.
                            if (linesBottomToTop == null && (tagLines.StartPoint.DistanceTo(line.EndPoint) < 0.1 || tagLines.EndPoint.DistanceTo(line.EndPoint) < 0.1))
                            {
                                if (tagLines.StartPoint.DistanceTo(line.EndPoint) < 0.1)
                                {
                                    linesBottomToTopM = tagLines.EndPoint;
                                }
                                else
                                {
                                    linesBottomToTopM = tagLines.StartPoint;
                                }
                                if (baseIsVertical && Math.Abs(tagLines.StartPoint.Y - tagLines.EndPoint.Y) < 0.01)
                                {
                                    linesBottomToTop = tagLines;
                                }
                                else if (!baseIsVertical && Math.Abs(tagLines.StartPoint.X - tagLines.EndPoint.X) < 0.01)
                                {
                                    linesBottomToTop = tagLines;
                                }
                                linesBottomToTopIndex = j;
                            }

                        }

                        // Both perpendicular sides must exist, or this line cannot serve as the
                        // base of a rectangle.
                        if (linesRightToLeft == null || linesBottomToTop == null)
                        {
                            continue;
                        }
                        // The two far corners must line up opposite the base. Example: base
                        // (0,0)-(0,10) is vertical; sides reaching (20,0) and (20,10) share X =
                        // 20, so this passes. Sides reaching (20,0) and (15,10) differ by 5, so
                        // this base is skipped.
                        if ((baseIsVertical && Math.Abs(linesRightToLeftM.X - linesBottomToTopM.X) >= 0.1) || (!baseIsVertical && Math.Abs(linesRightToLeftM.Y - linesBottomToTopM.Y) >= 0.1))
                        {
                            continue;
                        }
                        // 遍历图元列表
                        for (int j = i + 1; j < lines.Count; j++)
                        {
                            if (usedIndexes.Contains(i))
                            {
                                continue;
                            }
                            //两条边连接点坐标一致。
                            Autodesk.AutoCAD.DatabaseServices.Line Line = lines[j];
                            // A closing line must join the two far corners within 0.01, in either
                            // direction. In the example, a line from (20,10) to (20,0) closes the
                            // rectangle.
                            if ((Line.StartPoint.DistanceTo(linesRightToLeftM) < 0.01 && Line.EndPoint.DistanceTo(linesBottomToTopM) < 0.01)
                               || (Line.EndPoint.DistanceTo(linesRightToLeftM) < 0.01 && Line.StartPoint.DistanceTo(linesBottomToTopM) < 0.01))
                            {
                                // The box spans the min and max over the base endpoints and both
                                // far corners, which gives (0,0) to (20,10) in the example. Z is
                                // set to 0 whatever the elevation of the lines.
                                double minX = Math.Min(Math.Min(Math.Min(line.StartPoint.X, line.EndPoint.X), linesRightToLeftM.X), linesBottomToTopM.X);
                                double minY = Math.Min(Math.Min(Math.Min(line.StartPoint.Y, line.EndPoint.Y), linesRightToLeftM.Y), linesBottomToTopM.Y);
                                double maxX = Math.Max(Math.Max(Math.Max(line.StartPoint.X, line.EndPoint.X), linesRightToLeftM.X), linesBottomToTopM.X);
                                double maxY = Math.Max(Math.Max(Math.Max(line.StartPoint.Y, line.EndPoint.Y), linesRightToLeftM.Y), linesBottomToTopM.Y);
                                Point3d minPoint = new Point3d(minX, minY, 0);
                                Point3d maxPoint = new Point3d(maxX, maxY, 0);
                                Extents3d extents3D = new Extents3d(minPoint, maxPoint);
                                extentsList.Add(extents3D);

                                // Marks the two sides and the closing line so none of them is used
                                // later as a base. The base index i itself is not added.
                                usedIndexes.Add(tagLinesIndex);
                                usedIndexes.Add(linesBottomToTopIndex);
                                usedIndexes.Add(j);
                            }

                        }
                    }
                     

            }
            // Each pair of boxes is compared once. Indexes to drop are collected rather than
            // removed at once, so positions in extentsList stay valid during both loops.
            List<int> removedIndexes = new List<int>();
            // 遍历矩形列表
            for (int i = 0; i < extentsList.Count - 1; i++)
            {
                if (removedIndexes.Contains(i))
                {
                    continue;
                }
                Extents3d extents3D1 = extentsList[i];
                for (int j = i + 1; j < extentsList.Count; j++)
                {
                    if (removedIndexes.Contains(j))
                    {
                        continue;
                    }
                    Extents3d extents3D2 = extentsList[j];
                    // A result of 1 drops the later box j, and -1 drops the earlier box i. Any
                    // other value keeps both.
                    int compareResult = exTension.compareExtends(extents3D1, extents3D2);
                    if (compareResult == 1)
                    {
                        removedIndexes.Add(j);
                    }
                    else if (compareResult == -1)
                    {
                        removedIndexes.Add(i);

                    }

                }
            }
            // Builds the result from the boxes never marked, in their original order. With zero or
            // one box the comparison loop does not run, so every box is returned.
            List<Extents3d> extents3Ds = new List<Extents3d>();
            for (int i = 0; i < extentsList.Count; i++)
            {
                //这个是排除掉过滤掉重复的图框
                if (!removedIndexes.Contains(i))
                {
                    extents3Ds.Add(extentsList[i]);
                }
            }

            return extents3Ds;
        }



        /// <summary>
        /// Treats a polyline as a rectangle when it has non-zero area and at least four vertices.
        /// Its first four vertices must also alternate between vertical and horizontal edges within
        /// 0.1, including the edge from vertex four back to vertex one. Example:
        /// (0,0),(0,5),(8,5),(8,0) passes through the vertical-first branch. Only the first four
        /// vertices are read.
        /// </summary>
        private bool IsRectangle(Autodesk.AutoCAD.DatabaseServices.Polyline polyline1)
        {
            bool rightAngleQuadrilateral = false;


            if (polyline1.Area != 0 && polyline1.NumberOfVertices >= 4)
            {
                Point3d point1 = polyline1.GetPoint3dAt(0);
                Point3d point2 = polyline1.GetPoint3dAt(1);
                Point3d point3 = polyline1.GetPoint3dAt(2);
                Point3d point4 = polyline1.GetPoint3dAt(3);
                // Vertical-first order: edge 2-3 must then be horizontal, 3-4 vertical, and 4-1
                // horizontal.
                if (Math.Abs(point1.X - point2.X) < 0.1)
                {
                    if (Math.Abs(point2.Y - point3.Y) < 0.1 && Math.Abs(point3.X - point4.X) < 0.1 && Math.Abs(point4.Y - point1.Y) < 0.1)
                    {
                        rightAngleQuadrilateral = true;
                    }

                }
                else if (Math.Abs(point1.Y - point2.Y) < 0.1)
                {
                    // Horizontal-first order is the same pattern turned. A first edge that is
                    // neither vertical nor horizontal leaves the result false.
                    if (Math.Abs(point2.X - point3.X) < 0.1 && Math.Abs(point3.Y - point4.Y) < 0.1 && Math.Abs(point4.X - point1.X) < 0.1)
                    {
                        rightAngleQuadrilateral = true;
                    }
                }
                else
                {
                    rightAngleQuadrilateral = false;
                }

            }

            return rightAngleQuadrilateral;

        }

        /// <summary>
        /// Configures the active layout of the COM document and opens a full plot preview. Returns
        /// true only if every step up to the preview call ran without an exception. Any other
        /// exception returns false, and layout settings made before it stay changed.
        /// </summary>
        private bool ConfigurePlot(Autodesk.AutoCAD.Interop.AcadDocument acadDocument)
        {
            bool isPreview = false;
            try
            {
                // BACKGROUNDPLOT 0 makes plotting run in the foreground. The view is zoomed to
                // extents before the layout is configured.
                acadDocument.SetVariable("BACKGROUNDPLOT", 0);
                acadDocument.Application.ZoomExtents();
                acadDocument.ActiveLayout.PlotWithPlotStyles = false;
                // The plotter is set before the media list is read, because GetCanonicalMediaNames
                // returns names for the layout's current configuration.
                acadDocument.ActiveLayout.ConfigName = ComboTarget.Text;
                string[] names = (string[])acadDocument.ActiveLayout.GetCanonicalMediaNames();
                bool hasPaper = false;
                // Upper-cased plotter name, tested below for A1 to A4 to choose between the two
                // auto-fit strategies.
                string selectedPaperString = ComboTarget.Text.Trim().ToUpper();
                // Flag from ClassPrint. In auto-fit mode it picks the default paper token (A4 when
                // true, A3 when false) and takes part in every rotation choice.
                bool isHorizontal = ClassPrint.IsHorizontal();
                if (AutoFitRadio.Checked == true)
                {
                    // Plotter names containing A1 to A4 take this branch, and all others take the
                    // simpler one further down. A0 is not part of this test.
                    if (selectedPaperString.Contains("A4") || selectedPaperString.Contains("A3") || selectedPaperString.Contains("A2") || selectedPaperString.Contains("A1"))
                    {
                        if (UsePaperSizeCheck.Checked == true)
                        {
                            acadDocument.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            // Rotation is 0 when this paper flag and the flag from ClassPrint
                            // agree, and 270 when they differ. For example, true with a paper flag
                            // of false gives 270.
                            bool sizeHorizontal = ClassPrint.SizeHorizontal(PaperSizeCombo.Text);
                            if (isHorizontal)
                            {
                                if (sizeHorizontal==true)
                                {
                                    acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                                }
                                else
                                {
                                    acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                                }
                            }
                            else
                            {
                                if (sizeHorizontal == true)
                                {
                                    acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                                }
                                else
                                {
                                    acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                                }

                            }
                        }
                        else
                        {
                            // With no chosen size, the first media name containing the default
                            // token is used. Names where 横 comes before the token are skipped: 横
                            // followed by A4 is passed over, while A4 followed by 横 is taken.
                            bool need90 = false;
                            string checkString = "A4";
                            if (!isHorizontal)
                            {
                                checkString = "A3";
                            }
                            foreach (string name in names)
                            {
                                if (name.Contains(checkString))
                                {
                                    if (checkString == "A4")
                                    {
                                        if (name.Contains("A4") && name.Contains("横") && name.IndexOf("横") < name.IndexOf("A4"))
                                        {
                                            continue;
                                        }
                                    }
                                    else if (checkString == "A3")
                                    {
                                        if (name.Contains("A3") && name.Contains("横") && name.IndexOf("横") < name.IndexOf("A3"))
                                        {
                                            continue;
                                        }
                                    }
                                    acadDocument.ActiveLayout.CanonicalMediaName = name;
                                    hasPaper = true;
                                    break;
                                }
                            }
                            // This fallback applies only when the flag is true: the first name
                            // containing A3 is used and rotated 270. When the flag is false and
                            // nothing matched, the media name stays as the layout had it.
                            if (!hasPaper)
                            {
                                foreach (string name in names)
                                {
                                    if (name.Contains("A3") & isHorizontal)
                                    {
                                        need90 = true;
                                        acadDocument.ActiveLayout.CanonicalMediaName = name;
                                        break;
                                    }
                                }
                            }

                            // A size found by the first search is plotted at 0 degrees, whatever
                            // the flag.
                            if (need90)
                            {
                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }

                        }

                    }
                    else
                    {
                        // Plotter name without A1 to A4: a chosen size is used as is, and rotation
                        // follows the flag alone (270 when true, 0 when false).
                        if (UsePaperSizeCheck.Checked == true)
                        {
                            acadDocument.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (isHorizontal)
                            {
                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {

                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                        else
                        {
                            // Same token search as in the branch above, but with no 横 test, so the
                            // first name containing the token is taken.
                            string checkString = "A4";
                            if (!isHorizontal)
                            {
                                checkString = "A3";
                            }

                            foreach (string name in names)
                            {
                                if (name.Contains(checkString))
                                {
                                    acadDocument.ActiveLayout.CanonicalMediaName = name;
                                    hasPaper = true;
                                    break;
                                }
                            }
                            if (!hasPaper)
                            {
                                foreach (string name in names)
                                {
                                    if (name.Contains("A3") & isHorizontal)
                                    {
                                        acadDocument.ActiveLayout.CanonicalMediaName = name;
                                        break;
                                    }
                                }
                            }
                            // Here the rotation follows only the flag, whether the first search or
                            // the A3 fallback supplied the media name.
                            if (isHorizontal)
                            {
                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {

                                acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }
                }
                else
                {
                    // Manual mode: the chosen size is used directly. The rotation radios set the
                    // angle, adjusted by whether the paper name counts as upright.
                    acadDocument.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                    string selectPaper = PaperSizeCombo.Text;
                    // Traced through IndexOf, which returns -1 when a token is absent. An A4 name
                    // is upright only if 横 comes after A4, so a plain A4 name gives false. An A3
                    // name is upright unless 横 comes after A3: plain A3 gives true, while A3
                    // followed by 横 gives false. The A4 test runs first, and any other name stays
                    // upright.
                    bool positiveSize = true;
                    if (selectPaper.Contains("A4"))
                    {
                        positiveSize = false;
                        if (selectPaper.IndexOf("横") > selectPaper.IndexOf("A4"))
                        {
                            positiveSize = true;
                        }
                    }
                    else if (selectPaper.Contains("A3"))
                    {
                        positiveSize = false;
                        if (selectPaper.IndexOf("A3") > selectPaper.IndexOf("横"))
                        {
                            positiveSize = true;
                        }
                    }

                    // Rotate0 plots upright paper at 0 and other paper at 270, and Rotate90 swaps
                    // these. With neither radio checked, the rotation is left as the layout had
                    // it.
                    if (Rotate0Radio.Checked)
                    {
                        if (positiveSize)
                        {
                            acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        }
                        else
                        {
                            acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                        }
                    }
                    else if (Rotate90Radio.Checked)
                    {
                        if (positiveSize)
                        {
                            acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                        }
                        else
                        {
                            acadDocument.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        }
                    }
                }

                // Settings shared by every branch: a centred plot of the drawing extents, scaled
                // to fit the chosen media.
                acadDocument.ActiveLayout.CenterPlot = true;
                acadDocument.ActiveLayout.PlotType = Autodesk.AutoCAD.Interop.Common.AcPlotType.acExtents;
                acadDocument.ActiveLayout.UseStandardScale = true;
                acadDocument.ActiveLayout.StandardScale = Autodesk.AutoCAD.Interop.Common.AcPlotScale.acScaleToFit;
                // If setting the plot style table throws, the error is ignored and the preview
                // still opens.
                try
                {
                    acadDocument.ActiveLayout.StyleSheet = "peldeno.stb";
                }
                catch
                {
                }
                // isPreview becomes true only after DisplayPlotPreview returns without throwing.
                acadDocument.Plot.DisplayPlotPreview(Autodesk.AutoCAD.Interop.Common.AcPreviewMode.acFullPreview);
                isPreview = true;
            }
            catch
            {
                // Any exception outside the style-sheet block ends up here, including one from the
                // preview call, and yields false.
                isPreview = false;
            }
            return isPreview;

        }

    }


}
