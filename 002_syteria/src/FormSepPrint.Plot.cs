/*
 * Sets AutoCAD plot settings on the active layout of a COM document from this form's controls. It
 * then either shows a partial preview of a picked window or plots the drawing extents to a device
 * or a file. Both methods follow the same steps: turn off background plotting, zoom to extents,
 * set the device from ComboTarget, choose a paper name and rotation, then set centering,
 * scale-to-fit and the style table. Paper is chosen one of three ways: straight from
 * PaperSizeCombo in manual mode, from the same combo when UsePaperSizeCheck is ticked in auto-fit
 * mode, or by searching the device's canonical media names for LANDSCAPE or PORTRAIT. Every
 * setting is written to document.ActiveLayout, so any setting a call leaves unset keeps its value
 * from before. Each method returns false on any exception instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace syteria
{
    public partial class FormSepPrint : Form
    {
        
        /// <summary>
        /// Shows a partial preview of the window between two picked corners, with paper and
        /// rotation chosen from the window's shape and plot styles turned off. Returns true once
        /// the preview call returns. Returns false if any step throws, in which case the layout may
        /// hold only some of the new settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PreviewWindow(Autodesk.AutoCAD.Interop.AcadDocument document, Point3d firstCorner, Point3d secondCorner)
        {
            try
            {
                // Background plotting is switched off, so the preview runs in the foreground
                // within this call.
                document.SetVariable("BACKGROUNDPLOT", 0);
                document.Application.ZoomExtents();
                document.ActiveLayout.PlotWithPlotStyles = false;

                Point2d firstPoint = new Point2d(firstCorner.X, firstCorner.Y);
                Point2d secondPoint = new Point2d(secondCorner.X, secondCorner.Y);
                // Only X and Y are passed to the layout; the Z of both picked points is dropped.
                document.ActiveLayout.SetWindowToPlot(firstPoint.ToArray(), secondPoint.ToArray());

                // The device is set before the media names are read, because
                // GetCanonicalMediaNames lists the papers of the layout's current device.
                document.ActiveLayout.ConfigName = ComboTarget.Text;
                string[] currentMediaNameList = (string[])document.ActiveLayout.GetCanonicalMediaNames();
                bool mediaFound = false;

                // Trimmed and upper-cased only for the driver-name tests below; the layout itself
                // is given the raw ComboTarget.Text.
                String devicename = ComboTarget.Text.Trim().ToUpper();

                bool isLandscape = false;
                // Sizes of the window, whatever order its corners come in: (0,0) to (420,297) or
                // (420,297) to (0,0) gives 420 > 297, so landscape. Equal width and height counts
                // as portrait.
                if (Math.Abs(secondCorner.X - firstCorner.X) > Math.Abs(secondCorner.Y - firstCorner.Y))
                {
                    isLandscape = true;
                }

                // Auto-fit mode picks paper and rotation from the window shape; the else branch
                // takes the paper from PaperSizeCombo and the rotation from the two rotate radio
                // buttons.
                if (AutoFitRadio.Checked)
                {
                    // These four driver names get their own rotation rule; any other device falls
                    // to the else branch, where rotation follows the window shape alone.
                    if (devicename.Contains("AUTOCAD PDF") || devicename.Contains("AUTODESK PDF") || devicename.Contains("PDF995") || devicename.Contains("ADOBE PDF"))
                    {
                        // Paper fixed by the user: rotation is 0 degrees when the window shape and
                        // ClassPrint.SizeHorizontal for that paper agree, and 270 when they
                        // differ. For example, a landscape window on a paper for which
                        // SizeHorizontal returns true gives 0 degrees.
                        if (UsePaperSizeCheck.Checked)
                        {
                            document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (isLandscape)
                            {
                                if (ClassPrint.SizeHorizontal(PaperSizeCombo.Text))
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                                }
                                else
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                                }
                            }
                            else
                            {
                                if (ClassPrint.SizeHorizontal(PaperSizeCombo.Text))
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                                }
                                else
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                                }
                            }
                        }
                        else
                        {
                            // need90 is set only by the fallback search below, so a paper found by
                            // the first search is always plotted at 0 degrees.
                            bool need90 = false;
                            string sizeOrientation = "LANDSCAPE";
                            if (!isLandscape)
                            {
                                sizeOrientation = "PORTRAIT";
                            }


                            // Takes the first name holding the wanted orientation word. For a
                            // landscape window it skips names where MAT comes before HOKU, and for
                            // a portrait window names where MAT comes before TATE. For example, a
                            // landscape search skips "X_MAT_HOKU_LANDSCAPE" and takes the next
                            // LANDSCAPE name.
                            foreach (string s in currentMediaNameList)
                            {
                                if (s.Contains(sizeOrientation))
                                {
                                    if (sizeOrientation == "LANDSCAPE")
                                    {
                                        if (s.Contains("HOKU") && s.Contains("MAT") && s.IndexOf("MAT") < s.IndexOf("HOKU"))
                                        {
                                            continue;
                                        }
                                    }
                                    else if (sizeOrientation == "PORTRAIT")
                                    {
                                        if (s.Contains("TATE") && s.Contains("MAT") && s.IndexOf("MAT") < s.IndexOf("TATE"))
                                        {
                                            continue;
                                        }
                                    }
                                   
                                    document.ActiveLayout.CanonicalMediaName = s;
                                    mediaFound = true;
                                    break;
                                }

                            }
                            // The fallback runs only for landscape windows: it takes the first
                            // PORTRAIT paper and turns the drawing 270 degrees to fit it. A
                            // portrait window with no PORTRAIT name leaves CanonicalMediaName
                            // unchanged and plots at 0 degrees.
                            if (!mediaFound)
                            {
                                foreach (string s in currentMediaNameList)
                                {
                                    if (s.Contains("PORTRAIT") && isLandscape)
                                    {
                                        need90 = true;
                                        document.ActiveLayout.CanonicalMediaName = s;

                                        break;
                                    }
                                }
                            }
                            if (need90)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }
                    else
                    {
                        // For other devices, the paper comes from the combo and rotation depends
                        // on window shape alone: landscape gives 270 degrees, portrait gives 0.
                        if (UsePaperSizeCheck.Checked)
                        {
                            document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (isLandscape)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                        else
                        {
                            string sizeOrientation = "LANDSCAPE";

                            if (!isLandscape)
                            {
                                sizeOrientation = "PORTRAIT";
                            }


                            // This is the same search as in the PDF branch, but without the MAT
                            // skip rule.
                            foreach (string s in currentMediaNameList)
                            {
                                if (s.Contains(sizeOrientation))
                                {
                                    document.ActiveLayout.CanonicalMediaName = s;
                                    mediaFound = true;
                                    break;
                                }

                            }
                            if (!mediaFound)
                            {
                                foreach (string s in currentMediaNameList)
                                {
                                    if (s.Contains("PORTRAIT") && isLandscape)
                                    {

                                        document.ActiveLayout.CanonicalMediaName = s;
                                        break;
                                    }
                                }
                            }
                            // Rotation here depends only on the window shape, not on which paper
                            // the search chose: landscape gives 270 degrees, portrait gives 0.
                            if (isLandscape)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }

                }
                else
                {
                    // Manual mode: the paper name is taken straight from the combo, and
                    // needLandscape is derived from that name's text.
                    document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;

                    string sizeOrientation = PaperSizeCombo.Text;
                    // A name with neither LANDSCAPE nor PORTRAIT keeps true. A LANDSCAPE name
                    // gives true only if MAT's index is greater than HOKU's, and a PORTRAIT name
                    // only if TATE's index is greater than MAT's. IndexOf returns -1 for a missing
                    // word, so "A4 LANDSCAPE" compares -1 > -1 and gives false, while a LANDSCAPE
                    // name holding MAT but not HOKU gives true.
                    bool needLandscape = true;
                    if (sizeOrientation.Contains("LANDSCAPE"))
                    {
                        needLandscape = false;
                        if (sizeOrientation.IndexOf("MAT") > sizeOrientation.IndexOf("HOKU"))
                        {
                            needLandscape = true;
                        }
                    }
                    else if (sizeOrientation.Contains("PORTRAIT"))
                    {
                        needLandscape = false;
                        if (sizeOrientation.IndexOf("TATE") > sizeOrientation.IndexOf("MAT"))
                        {
                            needLandscape = true;
                        }
                    }
                    // Rotate0Radio maps needLandscape true to 0 degrees and false to 270;
                    // Rotate90Radio reverses that mapping. If neither button is checked,
                    // PlotRotation keeps its earlier value.
                    if (Rotate0Radio.Checked)
                    {
                        if (needLandscape)
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                        }
                        else
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                        }
                    }

                    else if (Rotate90Radio.Checked)
                    {

                        if (needLandscape)
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                        }
                        else
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                        }
                    }
                }
                // Shared by every branch: a centred window plot, scaled to fit whichever paper was
                // chosen.
                document.ActiveLayout.CenterPlot = true;
                document.ActiveLayout.PlotType = Autodesk.AutoCAD.Interop.Common.AcPlotType.acWindow;
                document.ActiveLayout.UseStandardScale = true;
                document.ActiveLayout.StandardScale = Autodesk.AutoCAD.Interop.Common.AcPlotScale.acScaleToFit;

                // If setting the style table throws, the error is ignored and the preview still
                // opens with the table the layout already had.
                try
                {
                    document.ActiveLayout.StyleSheet = PlotStyleTable();
                }
                catch
                {
                }
                // Partial preview mode; this call returns only after the preview closes, because
                // background plotting was turned off above.
                document.Plot.DisplayPlotPreview(Autodesk.AutoCAD.Interop.Common.AcPreviewMode.acPartialPreview);

                return true;
            }
            catch
            {
                // Any exception from the COM calls above ends here, and the caller sees only
                // false.
                return false;
            }
        }

        /// <summary>
        /// Plots the drawing extents with plot styles on and copies as the copy count. Output goes
        /// to the selected device or, for three PDF-style drivers when an output folder is given,
        /// to a file named after the drawing. Orientation comes from ClassPrint.IsHorizontal()
        /// instead of a picked window; the paper and rotation branches match PreviewWindow's step
        /// for step. Returns the plot call's result, or false if any step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PlotDocument(Autodesk.AutoCAD.Interop.AcadDocument document, int copies)
        {
            try
            {
                document.SetVariable("BACKGROUNDPLOT", 0);
                document.Application.ZoomExtents();
                // Unlike the preview, this plot applies plot styles.
                document.ActiveLayout.PlotWithPlotStyles = true;

                document.ActiveLayout.ConfigName = ComboTarget.Text;
                string[] currentMediaNameList = (string[])document.ActiveLayout.GetCanonicalMediaNames();
                bool mediaFound = false;

                String devicename = ComboTarget.Text.Trim().ToUpper();
                // With no picked window, the landscape test comes from ClassPrint instead of
                // corner coordinates.
                bool isLandscape = ClassPrint.IsHorizontal();
                if (AutoFitRadio.Checked)
                {
                    if (devicename.Contains("AUTOCAD PDF") || devicename.Contains("AUTODESK PDF") || devicename.Contains("PDF995") || devicename.Contains("ADOBE PDF"))
                    {
                        if (UsePaperSizeCheck.Checked)
                        {
                            document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (isLandscape)
                            {
                                if (ClassPrint.SizeHorizontal(PaperSizeCombo.Text))
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                                }
                                else
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                                }
                            }
                            else
                            {
                                if (ClassPrint.SizeHorizontal(PaperSizeCombo.Text))
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                                }
                                else
                                {
                                    document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                                }
                            }
                        }
                        else
                        {
                            bool need90 = false;
                            string sizeOrientation = "LANDSCAPE";
                            if (!isLandscape)
                            {
                                sizeOrientation = "PORTRAIT";
                            }


                            // Takes the first name with the wanted orientation word, skipping
                            // names where MAT comes before HOKU (landscape) or before TATE
                            // (portrait), as in PreviewWindow.
                            foreach (string s in currentMediaNameList)
                            {
                                if (s.Contains(sizeOrientation))
                                {
                                    if (sizeOrientation == "LANDSCAPE")
                                    {
                                        if (s.Contains("HOKU") && s.Contains("MAT") && s.IndexOf("MAT") < s.IndexOf("HOKU"))
                                        {
                                            continue;
                                        }
                                    }
                                    else if (sizeOrientation == "PORTRAIT")
                                    {
                                        if (s.Contains("TATE") && s.Contains("MAT") && s.IndexOf("MAT") < s.IndexOf("TATE"))
                                        {
                                            continue;
                                        }
                                    }
                                   
                                    document.ActiveLayout.CanonicalMediaName = s;
                                    mediaFound = true;
                                    break;
                                }

                            }
                            // Only a landscape drawing falls back, to the first PORTRAIT paper
                            // turned 270 degrees; otherwise the media stays as it was.
                            if (!mediaFound)
                            {
                                foreach (string s in currentMediaNameList)
                                {
                                    if (s.Contains("PORTRAIT") && isLandscape)
                                    {
                                        need90 = true;
                                        document.ActiveLayout.CanonicalMediaName = s;

                                        break;
                                    }
                                }
                            }
                            if (need90)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }
                    else
                    {
                        if (UsePaperSizeCheck.Checked)
                        {
                            document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (isLandscape)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                        else
                        {
                            string sizeOrientation = "LANDSCAPE";

                            if (!isLandscape)
                            {
                                sizeOrientation = "PORTRAIT";
                            }


                            foreach (string s in currentMediaNameList)
                            {
                                if (s.Contains(sizeOrientation))
                                {
                                    document.ActiveLayout.CanonicalMediaName = s;
                                    mediaFound = true;
                                    break;
                                }

                            }
                            if (!mediaFound)
                            {
                                foreach (string s in currentMediaNameList)
                                {
                                    if (s.Contains("PORTRAIT") && isLandscape)
                                    {

                                        document.ActiveLayout.CanonicalMediaName = s;
                                        break;
                                    }
                                }
                            }
                            // Rotation depends only on the orientation from ClassPrint here,
                            // whichever paper the search chose.
                            if (isLandscape)
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }

                }
                else
                {
                    document.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;


                    // needLandscape is derived from the paper name's text exactly as in
                    // PreviewWindow, with -1 from IndexOf for any missing word.
                    string sizeOrientation = PaperSizeCombo.Text;
                    bool needLandscape = true;
                    if (sizeOrientation.Contains("LANDSCAPE"))
                    {
                        needLandscape = false;
                        if (sizeOrientation.IndexOf("MAT") > sizeOrientation.IndexOf("HOKU"))
                        {
                            needLandscape = true;
                        }
                    }
                    else if (sizeOrientation.Contains("PORTRAIT"))
                    {
                        needLandscape = false;
                        if (sizeOrientation.IndexOf("TATE") > sizeOrientation.IndexOf("MAT"))
                        {
                            needLandscape = true;
                        }
                    }
                    if (Rotate0Radio.Checked)
                    {
                        if (needLandscape)
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                        }
                        else
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                        }
                    }

                    else if (Rotate90Radio.Checked)
                    {

                        if (needLandscape)
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;

                        }
                        else
                        {
                            document.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;

                        }
                    }
                }
                document.ActiveLayout.CenterPlot = true;
                // Extents rather than a window: the whole drawing is plotted, centred and scaled
                // to fit the chosen paper.
                document.ActiveLayout.PlotType = Autodesk.AutoCAD.Interop.Common.AcPlotType.acExtents;
                document.ActiveLayout.UseStandardScale = true;
                document.ActiveLayout.StandardScale = Autodesk.AutoCAD.Interop.Common.AcPlotScale.acScaleToFit;

                try
                {
                    document.ActiveLayout.StyleSheet = PlotStyleTable();
                }
                catch
                {
                }
                // Quiet error mode is set before the copy count and the plot call.
                document.Plot.QuietErrorMode = true;
                document.Plot.NumberOfCopies = copies;
                // Refreshes the device information after the device, media and rotation changes
                // and before plotting.
                document.ActiveLayout.RefreshPlotDeviceInfo();
                // An empty folder box sends the job to the device whatever the driver is; a filled
                // box writes a file only for the three names tested below.
                if (OutputDirectoryBox.Text != "")
                {
                    // The names are tested in this order, and PlotToFile receives the untrimmed
                    // ComboTarget.Text as the device.
                    if (ComboTarget.Text.Trim().ToUpper().Contains("AUTOCAD PDF"))
                    {
                        FileInfo fileinfo = new System.IO.FileInfo(document.FullName);
                        // The output path is the folder, a backslash, then the drawing's file name
                        // with its last four characters cut and .pdf added. For example, "C:\out"
                        // and "plan.dwg" give "C:\out\plan.pdf". A file name shorter than four
                        // characters makes Substring throw, and the outer catch turns that into
                        // false.
                        String filename = OutputDirectoryBox.Text + "\\" + fileinfo.Name.Substring(0, fileinfo.Name.Length - 4) + ".pdf";
                        return document.Plot.PlotToFile(filename, ComboTarget.Text);

                    }
                    else if (ComboTarget.Text.Trim().ToUpper().Contains("PDF995"))
                    {
                        FileInfo fileinfo = new System.IO.FileInfo(document.FullName);
                        // Built the same way as the .pdf path, ending in .prn for this driver.
                        String filename = OutputDirectoryBox.Text + "\\" + fileinfo.Name.Substring(0, fileinfo.Name.Length - 4) + ".prn";

                        return document.Plot.PlotToFile(filename, ComboTarget.Text);
                    }
                    else if (ComboTarget.Text.Trim().ToUpper().Contains("AUTODESK PDF"))
                    {
                        FileInfo fileinfo = new System.IO.FileInfo(document.FullName);
                        // Built the same way as the .pdf path, ending in .ps for this driver.
                        String filename = OutputDirectoryBox.Text + "\\" + fileinfo.Name.Substring(0, fileinfo.Name.Length - 4) + ".ps";

                        return document.Plot.PlotToFile(filename, ComboTarget.Text);
                    }
                    else
                    {

                        // Any other device ignores the folder and prints straight to
                        // ComboTarget.Text.
                        return document.Plot.PlotToDevice(ComboTarget.Text);
                    }
                }
                else
                {
                    return document.Plot.PlotToDevice(ComboTarget.Text);
                }

            }
            catch
            {
                // Any exception, including one from the plot calls, returns false.
                return false;
            }

        }

    }
}
