/*
 * Plots AutoCAD drawings through the COM interop layer and handles the controls of the
 * separate-print dialog. PlotDocument sets up the active layout of a document for a window plot
 * between two corners. It picks the device, the paper (canonical media name) and the rotation from
 * the auto-fit, paper-size and rotation options, then writes a numbered PDF to the output folder
 * or sends the job to the device. PlotDocument reads ComboTarget, PaperSizeCombo and
 * OutputDirectoryBox, and RefreshMediaNames fills PaperSizeCombo for the chosen target, so the
 * target should be chosen before plotting. The other handlers keep groups enabled or visible in
 * step with radio buttons and checkboxes, manage the DWG file list, and fill path boxes from
 * browse dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
namespace syteria
{
    public partial class FormSepPrint : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns the result of PlotToFile or PlotToDevice, or false when any step throws. count
        /// is put into the PDF file name, so several windows plotted from one drawing get separate
        /// files.
        /// </summary>
        private bool PlotDocument(AcadDocument thisDrawing,
                                 Point3d LowLeftCorner,
                                 Point3d UpRightCorner, int count)
        {
            bool success = false;

            try
            {
                // BACKGROUNDPLOT 0 turns background plotting off, so the plot runs in the
                // foreground with the settings made below.
                thisDrawing.SetVariable("BACKGROUNDPLOT", 0);
                thisDrawing.Application.ZoomExtents();
                thisDrawing.ActiveLayout.PlotWithPlotStyles = true;

                // The Z values are dropped because SetWindowToPlot takes 2D corner arrays.
                Point2d ll2d = new Point2d(LowLeftCorner.X, LowLeftCorner.Y);
                Point2d ur2d = new Point2d(UpRightCorner.X, UpRightCorner.Y);

                thisDrawing.ActiveLayout.SetWindowToPlot(ll2d.ToArray(), ur2d.ToArray());
                // The device must be set before GetCanonicalMediaNames, because the media list
                // belongs to the current plot device.
                thisDrawing.ActiveLayout.ConfigName = ComboTarget.Text;
                string[] media;
                media = (string[])thisDrawing.ActiveLayout.GetCanonicalMediaNames();
                bool mediaFound = false;
                string deviceName = ComboTarget.Text.Trim().ToUpper();

                bool landscape = false;
                // A window is landscape only when its width is greater than its height, so a
                // square window counts as portrait. Example: corners (0,0) and (420,297) give 420
                // > 297, which is landscape.
                if (UpRightCorner.X - LowLeftCorner.X > UpRightCorner.Y - LowLeftCorner.Y)
                {
                    landscape = true;
                }

                if (AutoFitRadio.Checked)
                {
                    // File-writing targets are detected by substrings of the upper-cased device
                    // name.
                    if (deviceName.Contains("PDF") || deviceName.Contains("D2PDF") || deviceName.Contains("FILEDD") || deviceName.Contains("BLUEBEAM"))
                    {
                        if (UsePaperSizeCheck.Checked)
                        {
                            thisDrawing.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            // The chosen paper is set as given. The rotation then depends on both
                            // the window's orientation and what ClassPrint.SizeHorizontal reports
                            // for that name.
                            bool isHorizontal = ClassPrint.SizeHorizontal(PaperSizeCombo.Text);
                            // Landscape window: 0 degrees on a size reported horizontal, 270
                            // otherwise. Portrait window: the reverse.
                            if (landscape)
                            {
                                if (isHorizontal)
                                    thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                                else thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                if (isHorizontal) thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                                else thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }

                        }else{
                        bool rotate270 = false;

                        // With no paper size chosen, landscape windows look for an A3 name and
                        // portrait windows for an A4 name.
                        string type = "A3";
                        if (!landscape)
                        {
                            type = "A4";
                        }
                        foreach (string o in media)
                        {
                            if (o.Contains(type))
                            {
                                if (type == "A3")
                                {
                                    // Names that list the short side first are skipped. For
                                    // example, an A3 name with "297 x 420" is passed over, and one
                                    // with "420 x 297" is taken. A name without both numbers is
                                    // accepted as it is.
                                    if (o.Contains("420") && o.Contains("297") && o.IndexOf("297") < o.IndexOf("420")) continue;
                                }
                                else if (type == "A4" && o.Contains("210") && o.Contains("297") && o.IndexOf("297") < o.IndexOf("210")) continue;
                                
                                thisDrawing.ActiveLayout.CanonicalMediaName = o;
                                mediaFound = true;
                                break;
                            }
                        }
                        // If no name matched and the window is landscape, the first A4 name is
                        // used with 270 rotation. For a portrait window with no match, the layout
                        // keeps the media it already had.
                        if (!mediaFound)
                        {
                            foreach (string o in media)
                            {
                                if (o.Contains("A4") && landscape)
                                {
                                    rotate270 = true;
                                    thisDrawing.ActiveLayout.CanonicalMediaName = o;
                                    break;
                                }
                            }
                        }
                        // rotate270 is set only by the A4 fallback. Every other case, including no
                        // media change at all, plots at 0.
                        if (rotate270)
                        {
                            thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                        }
                        else
                        {
                            thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        }
                        }
                    }
                    else
                    {
                        // Other devices with a chosen paper size: landscape windows plot at 270
                        // and portrait at 0. No horizontal check is made here.
                        if (UsePaperSizeCheck.Checked)
                        {
                            thisDrawing.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                            if (landscape) thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            else thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        }
                        else
                        {
                            // The same A3/A4 choice is made, but the first name containing the
                            // type wins, whatever the order of its dimensions.
                            string type = "A3";
                            if (!landscape)
                            {
                                type = "A4";
                            }
                            foreach (string o in media)
                            {
                                if (o.Contains(type))
                                {
                                    thisDrawing.ActiveLayout.CanonicalMediaName = o;
                                    mediaFound = true;
                                    break;
                                }
                            }
                            if (!mediaFound)
                            {
                                foreach (string o in media)
                                {
                                    if (o.Contains("A4") && landscape)
                                    {
                                        thisDrawing.ActiveLayout.CanonicalMediaName = o;
                                        break;
                                    }
                                }
                            }
                            // Here the rotation depends only on the window's orientation, even
                            // when the A4 fallback was taken.
                            if (landscape)
                            {
                                thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            }
                            else
                            {
                                thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                            }
                        }
                    }
                }
                else
                {
                    // In manual mode, the paper comes from the combo and the rotation from the
                    // Rotate0/Rotate90 radios, corrected by the order of sides in the paper name.
                    // If neither radio is checked, the layout keeps its current rotation.
                    thisDrawing.ActiveLayout.CanonicalMediaName = PaperSizeCombo.Text;
                    string size = PaperSizeCombo.Text;
                    // longSideFirst stays true for every size other than A3 or A4. For those two it
                    // is true only when the short side appears after the long side in the name. If a
                    // name holds neither number, both IndexOf calls return -1 and longSideFirst is
                    // false.
                    bool longSideFirst = true;
                    if (size.Contains("A3"))
                    {
                        longSideFirst = false;
                        // Example: "A3 (420 x 297)" has 297 after 420, so longSideFirst is true.
                        // "A4 (210 x 297)" has 210 before 297, so it is false, and Rotate0 then
                        // plots at 270.
                        if (size.IndexOf("297") > size.IndexOf("420")) longSideFirst = true;
                    }
                    else
                        if (size.Contains("A4"))
                        {
                            longSideFirst = false;
                            if (size.IndexOf("210") > size.IndexOf("297")) longSideFirst = true;
                        }
                    if (Rotate0Radio.Checked)
                    {
                        if (longSideFirst)
                            thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        else
                            thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                    }
                    else
                        if (Rotate90Radio.Checked)
                        {
                            if (longSideFirst)
                                thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac270degrees;
                            else
                                thisDrawing.ActiveLayout.PlotRotation = Autodesk.AutoCAD.Interop.Common.AcPlotRotation.ac0degrees;
                        }

                }
                // check centered
                thisDrawing.ActiveLayout.CenterPlot = true;
                // The window is plotted centered and scaled to fit, so it fills whichever paper
                // was chosen above.
                thisDrawing.ActiveLayout.PlotType = Autodesk.AutoCAD.Interop.Common.AcPlotType.acWindow;
                thisDrawing.ActiveLayout.UseStandardScale = true;
                thisDrawing.ActiveLayout.StandardScale = Autodesk.AutoCAD.Interop.Common.AcPlotScale.acScaleToFit;
                try
                {
                    // This has its own try, so a style table that cannot be set does not abort the
                    // plot. The layout then keeps its previous style sheet.
                    thisDrawing.ActiveLayout.StyleSheet = "monochrome.ctb";
                }
                catch
                {
                    // do nothing
                };


                // With an empty output folder, every target goes to PlotToDevice, including PDF
                // targets.
                if (OutputDirectoryBox.Text != "")
                {
                    // Any target whose name contains PDF takes this branch.
                    if (ComboTarget.Text.Trim().ToUpper().Contains("PDF"))
                    {
                        FileInfo file = new FileInfo(thisDrawing.FullName);
                        // The file name is the drawing name minus its last four characters (taken
                        // to be ".dwg"), then "_", count and ".PDF". Example: folder C:\out,
                        // drawing Plan.dwg and count 2 give C:\out\Plan_2.PDF. A name shorter than
                        // four characters throws, and the method returns false.
                        string strFileName = OutputDirectoryBox.Text + "\\" + file.Name.Substring(0, file.Name.Length - 4) +"_"+count+ ".PDF";

                        success = thisDrawing.Plot.PlotToFile(strFileName, ComboTarget.Text);
                    }
                    else if (ComboTarget.Text.Trim().ToUpper().Contains("FILEDD"))
                    {
                      
                        FileInfo file = new FileInfo(thisDrawing.FullName);
                        // Same naming as the PDF branch, for targets whose name contains FILEDD
                        // but not PDF.
                        string strFileName = OutputDirectoryBox.Text + "\\" + file.Name.Substring(0, file.Name.Length - 4) + "_" + count +  ".PDF";

                        success = thisDrawing.Plot.PlotToFile(strFileName, ComboTarget.Text);
                    }
                    else if (ComboTarget.Text.Trim().ToUpper().Contains("D2PDF"))
                    {
                        FileInfo file = new FileInfo(thisDrawing.FullName);
                        string strFileName = OutputDirectoryBox.Text + "\\" + file.Name.Substring(0, file.Name.Length - 4) + "_" + count + ".PDF";

                        success = thisDrawing.Plot.PlotToFile(strFileName, ComboTarget.Text);
                    }
                    else
                    success = thisDrawing.Plot.PlotToDevice(ComboTarget.Text);
                }
                else
                    success = thisDrawing.Plot.PlotToDevice(ComboTarget.Text);
            }
            catch
            {
                // Any exception from the interop calls above, including an invalid media name or
                // rotation, ends this plot with false instead of reaching the caller.
                success = false;
            }
                return success;
        }


        /// <summary>
        /// Whole extents disables both frame groups. They are enabled again by OnByFrameChecked,
        /// not here.
        /// </summary>
        private void OnWholeExtentsChecked(object sender, EventArgs e)
        {
            if (RadioWholeExtents.Checked)
            {
                framesGroup.Enabled = false;
                groupFrameRecognition.Enabled = false;
            }
        }

        /// <summary>
        /// The frames group is re-enabled only when its option box is also checked, keeping it in
        /// step with OnNamedBlocksChanged.
        /// </summary>
        private void OnByFrameChecked(object sender, EventArgs e)
        {
            // Nothing happens when this radio is unchecked; the other radio's handler disables the
            // groups.
            if (byFrameRadio.Checked)
            {
                groupFrameRecognition.Enabled = true;
                if (namedBlocksCheck.Checked)
                    framesGroup.Enabled = true;

            }


        }
     

        /// <summary>
        /// framesGroup follows the checkbox directly, without checking byFrameRadio. Ticking the
        /// box while whole extents is selected therefore enables the group again.
        /// </summary>
        private void OnNamedBlocksChanged(object sender, EventArgs e)
        {
            if (namedBlocksCheck.Checked)
            {
                framesGroup.Enabled = true;
            }
            else
                framesGroup.Enabled = false;
        }

        /// <summary>
        /// The save-as option, the DWG folder box and its browse button are enabled and disabled
        /// together with the export-info checkbox.
        /// </summary>
        private void OnExportInfoToggled(object sender, EventArgs e)
        {
            if (CheckExportInfo.Checked)
            {
                checkSaveAs2000.Enabled = true;
                TextDwgFolder.Enabled = true;
                buttonDwgFolderBrowse.Enabled = true;
            }
            else
            {
                checkSaveAs2000.Enabled = false;
                TextDwgFolder.Enabled = false;
                buttonDwgFolderBrowse.Enabled = false;
            }
        }

        private void ClearDwgFolder(object sender, EventArgs e)
        {
            TextDwgFolder.Text = "";
        }

        /// <summary>
        /// folderBrowser is shared with BrowseOutputFolder. The description set here stays in place
        /// for later uses of that dialog.
        /// </summary>
        private void BrowseDwgFolder(object sender, EventArgs e)
        {
            folderBrowser.Description = "Select Path";
            if (folderBrowser.ShowDialog() == DialogResult.OK)
            {
                TextDwgFolder.Text = folderBrowser.SelectedPath;
            }
        }

        private void OnActiveDrawingChecked(object sender, EventArgs e)
        {
            if (RadioActiveDrawing.Checked)
            {
                // Plotting the active drawing needs no file list, so the list group is disabled.
                filesGroup.Enabled = false;
            }
        }

        private void OnFileListChecked(object sender, EventArgs e)
        {
            if (RadioFileList.Checked)
            {
                filesGroup.Enabled = true;
            }
        }

        private void AddFiles(object sender, EventArgs e)
        {
            
            // The filter and multiselect are set again before each use of the shared dialog.
            fileDialog.Filter = "DWG Autocad |*.DWG";
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string file in fileDialog.FileNames)
                {
                    bool listed = false;
                    // A path is skipped when an item already has exactly the same text. The
                    // comparison is ordinal and case-sensitive, so the same path in a different
                    // case is added again.
                    for (int i = 0; i < FileListView.Items.Count; i++)
                    {
                        if (FileListView.Items[i].Text.Equals(file))
                        {
                            listed = true;
                            break;
                        }
                    }
                    if (!listed)
                    {
                        FileListView.Items.Add(file);
                    }
                }
            }
        }

        private void RemoveSelectedFiles(object sender, EventArgs e)
        {
            // Removes the selected entries from the list only. The DWG files on disk are not
            // touched.
            foreach (ListViewItem item in FileListView.SelectedItems)
            {
                FileListView.Items.Remove(item);

            }
        }

        private void ClearFileList(object sender, EventArgs e)
        {
            // Empties the list of drawings to plot.
            FileListView.Items.Clear();
        }

        private void OnPlaceholderClick2(object sender, EventArgs e)
        {

        }

        private void BrowseOutputFolder(object sender, EventArgs e)
        {
            // The chosen path is only stored in the box; PlotDocument combines it with the drawing
            // name.
            if (folderBrowser.ShowDialog() == DialogResult.OK)
            {
                OutputDirectoryBox.Text = folderBrowser.SelectedPath;
            }
        }

        private void UpdateOptionVisibility(object sender, EventArgs e)
        {
            // In auto-fit mode, the paper-size checkbox is shown, and the media combo is shown
            // only when that box is ticked.
            if (AutoFitRadio.Checked)
            {
                labelPaper.Visible = true;
                UsePaperSizeCheck.Visible = true;
                if (UsePaperSizeCheck.Checked)
                {
                    labelMediaName.Visible = true;
                    PaperSizeCombo.Visible = true;
                }
                else
                {
                    labelMediaName.Visible = false;
                    PaperSizeCombo.Visible = false;
                }
                
            }
            else
            {

                // In manual mode, the checkbox is hidden and the media combo is always shown,
                // because PlotDocument reads the paper from it in that case.
                labelPaper.Visible = false;
                UsePaperSizeCheck.Visible = false;
                labelMediaName.Visible = true;
                PaperSizeCombo.Visible = true;
            }
        }

        private void OnPreviewButtonClick(object sender, EventArgs e)
        {
            RunSeparatePrint();
        }

        private void OnMediaVisibilityChanged(object sender, EventArgs e)
        {

            // Same media rule as in UpdateOptionVisibility, but without checking AutoFitRadio.
            if (UsePaperSizeCheck.Checked)
            {
                labelMediaName.Visible  = true;
                PaperSizeCombo.Visible = true;
            }
            else 
            {
                labelMediaName.Visible = false;
                PaperSizeCombo.Visible = false;
            }
        }

        private void RefreshMediaNames(object sender, EventArgs e)
        {
   
            // Setting ConfigName changes the plot device of the active drawing's current layout,
            // not just this form. A target must be selected, because SelectedIndex is used as an
            // index.
            AcadDocument thisDrawing = acadApplication.ActiveDocument;
            AcadLayout currentPaperSpace = thisDrawing.ActiveLayout;
            currentPaperSpace.ConfigName = ComboTarget.Items[ComboTarget.SelectedIndex].ToString();
            string[] media;
            media = (string[])currentPaperSpace.GetCanonicalMediaNames();
            PaperSizeCombo.Items.Clear();
            foreach (string s in media)
            {
                // Only names containing A0 to A4 are offered, matched as substrings anywhere in
                // the name.
                if (s.Contains("A3") || s.Contains("A2") || s.Contains("A4") || s.Contains("A1") || s.Contains("A0"))
                {
                    PaperSizeCombo.Items.Add(s);
                }
            }
            // When nothing matches, the combo stays empty with no selection.
            if (PaperSizeCombo.Items.Count > 0)
                PaperSizeCombo.SelectedIndex = 0;

            // The output folder is shown only for targets that write files, and CopiesTextBox is
            // disabled for them.
            if(ComboTarget.Text.Trim().ToUpper().Contains("PDF") || ComboTarget.Text.Trim().ToUpper().Contains("FILEDD") || ComboTarget.Text.Trim().ToUpper().Contains("D2PDF"))
            {
                // File-writing targets show the output folder controls, and the copies box is
                // disabled for them.
                labelOutputFolder.Visible = true;
                OutputDirectoryBox.Visible = true;
                browseButton.Visible = true;
                CopiesTextBox.Enabled = false;
            }
            else
            {
                labelOutputFolder.Visible = false;
                OutputDirectoryBox.Visible = false;
                browseButton.Visible = false;
                CopiesTextBox.Enabled = true;
            }
            
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Closing the form ends the dialog without plotting.
            this.Close();
        }

        private void BrowseSaveFile(object sender, EventArgs e)
        {
            // The dialog only picks a CSV path for TextExportPath; no file is written here.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV (Comma delimited) | *.CSV";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                TextExportPath.Text = dialog.FileName;

            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds designer-created parts and is released only on explicit disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
