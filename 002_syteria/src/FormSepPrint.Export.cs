/*
 * Drives this form's export run and its interactive text picking inside AutoCAD. RunExport is
 * started by the print button and hides the form while it works on either the active drawing or
 * each listed file that exists. For each drawing it either plots the whole extents once, or plots
 * and reads each frame found by CollectEntityExtents, and it gathers drawingInfo records that can
 * end up in a spreadsheet. CollectTextRecords asks for a page rectangle, saves it in selectionMin
 * and selectionMax, and then records picked texts, each with a box stored as fractions of that
 * rectangle. The three radio handlers switch which settings group is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;

namespace syteria
{
    public partial class FormSepPrint : Form
    {
        /// <summary>
        /// Returns an empty list if either range corner is cancelled; otherwise it returns texts
        /// with distinct contents, each with its box relative to the range. The transaction is only
        /// used to open entities for reading and is disposed without a commit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<recText> CollectTextRecords()
        {
            List<recText> list = new List<recText>();
            Database workingDatabase = HostApplicationServices.WorkingDatabase;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction transaction = workingDatabase.TransactionManager.StartTransaction())
            {
                PromptPointOptions rangeOptions = new PromptPointOptions(Language.GetString("PickPageRangeFirstHint"));
                PromptPointResult rangeFirstResult = editor.GetPoint(rangeOptions);
                if (rangeFirstResult.Status != PromptStatus.OK)
                {
                    return list;
                }
                Point3d rangeFirst = rangeFirstResult.Value;
                PromptCornerOptions rangeCornerOptions = new PromptCornerOptions(Language.GetString("PickPageRangeSecondHint"), rangeFirst);
                PromptPointResult rangeSecondResult = editor.GetCorner(rangeCornerOptions);
                if (rangeSecondResult.Status != PromptStatus.OK)
                {
                    return list;
                }
                Point3d rangeSecond = rangeSecondResult.Value;
                // The two corners may be picked in any order, because min and max per axis give a
                // normalized rectangle with Z set to zero. Example: picking (500,200) then
                // (100,500) gives min (100,200) and max (500,500).
                Point3d minPoint = new Point3d(Math.Min(rangeFirst.X, rangeSecond.X), Math.Min(rangeFirst.Y, rangeSecond.Y), 0.0);
                Point3d maxPoint = new Point3d(Math.Max(rangeFirst.X, rangeSecond.X), Math.Max(rangeFirst.Y, rangeSecond.Y), 0.0);
                // The range is stored on the form, so it outlives this call.
                selectionMin = minPoint;
                selectionMax = maxPoint;
                // Width and height are the divisors for the box ratios computed further down.
                double width = maxPoint.X - minPoint.X;
                double height = maxPoint.Y - minPoint.Y;
                bool picking = true;
                PromptEntityOptions options = new PromptEntityOptions(Language.GetString("selectProtectionText"));
                options.SetRejectMessage(Language.GetString("selectionTypeNonSupport"));
                options.AddAllowedClass(typeof(MText), false);
                options.AddAllowedClass(typeof(DBText), false);
                // Any non-OK status in a pick round, such as a cancel, ends the whole loop. Texts
                // gathered before that stay in the result.
                while (picking)
                {
                    PromptEntityResult pick = editor.GetEntity(options);
                    if (pick.Status != PromptStatus.OK)
                    {
                        picking = false;
                        continue;
                    }
                    Entity entity = (Entity)transaction.GetObject(pick.ObjectId, OpenMode.ForRead);
                    Point3d pickedPoint = pick.PickedPoint;
                    // The test uses the point the user clicked, not the text's extents, so a text
                    // that lies partly outside the range is accepted if it is clicked inside.
                    // Points on the edges count as inside.
                    if (pickedPoint.X > maxPoint.X || pickedPoint.X < minPoint.X || pickedPoint.Y > maxPoint.Y || pickedPoint.Y < minPoint.Y)
                    {
                        editor.WriteMessage(Language.GetString("selectedTextOutofPagSetupRange"));
                        // The prompt is rebuilt with the reselect hint and the loop asks again
                        // without adding anything.
                        options = new PromptEntityOptions(Language.GetString("reselectProtectionText"));
                        options.SetRejectMessage(Language.GetString("selectionTypeNonSupport"));
                        options.AddAllowedClass(typeof(MText), false);
                        options.AddAllowedClass(typeof(DBText), false);
                        continue;
                    }
                    recText item = new recText();
                    // Only MText and DBText pass the allowed-class filter, so text is set by one
                    // of the two branches.
                    string text = "";
                    if (entity is MText)
                    {
                        MText mText = (MText)entity;
                        text = mText.Text;
                    }
                    else if (entity is DBText)
                    {
                        DBText dBText = (DBText)entity;
                        text = dBText.TextString;
                    }
                    bool flag = false;
                    // Duplicates are found by exact, case-sensitive string equality against texts
                    // already kept. A repeated text is dropped, and the repeat hint becomes the
                    // next prompt.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].textContent == text)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        options = new PromptEntityOptions(Language.GetString("textRepeatHint"));
                        options.SetRejectMessage(Language.GetString("selectionTypeNonSupport"));
                        options.AddAllowedClass(typeof(MText), false);
                        options.AddAllowedClass(typeof(DBText), false);
                        continue;
                    }
                    // A good pick restores the first prompt after a reselect or repeat hint.
                    options = new PromptEntityOptions(Language.GetString("selectProtectionText"));
                    options.SetRejectMessage(Language.GetString("selectionTypeNonSupport"));
                    options.AddAllowedClass(typeof(MText), false);
                    options.AddAllowedClass(typeof(DBText), false);
                    item.textContent = text;
                    // After a valid text, a second rectangle marks where that text sits.
                    // Cancelling either of its corners drops this text and ends picking.
                    PromptPointOptions pto = new PromptPointOptions(Language.GetString("PickRelativeTextPostionPointFirstHint"));
                    PromptPointResult promptPointResult = editor.GetPoint(pto);
                    if (promptPointResult.Status != PromptStatus.OK)
                    {
                        picking = false;
                        continue;
                    }
                    Point3d boxFirst = promptPointResult.Value;
                    PromptCornerOptions pco = new PromptCornerOptions(Language.GetString("PickRelativeTextPostionPointSecondHint"), boxFirst);
                    PromptPointResult corner = editor.GetCorner(pco);
                    if (corner.Status != PromptStatus.OK)
                    {
                        picking = false;
                        continue;
                    }
                    Point3d boxSecond = corner.Value;
                    Point3d boxMin = new Point3d(Math.Min(boxFirst.X, boxSecond.X), Math.Min(boxFirst.Y, boxSecond.Y), 0.0);
                    Point3d boxMax = new Point3d(Math.Max(boxFirst.X, boxSecond.X), Math.Max(boxFirst.Y, boxSecond.Y), 0.0);
                    // Box corners are stored as fractions of the range, measured from its lower
                    // left. Example: range min (100,200), width 400, height 300 and box min
                    // (200,350) give minScaleX 0.25 and minScaleY 0.5. A box beyond the range
                    // gives values outside 0 to 1, and a range with zero width or height gives
                    // infinite or NaN ratios.
                    item.minScaleX = (boxMin.X - minPoint.X) / width;
                    item.minScaleY = (boxMin.Y - minPoint.Y) / height;
                    item.maxScaleX = (boxMax.X - minPoint.X) / width;
                    item.maxScaleY = (boxMax.Y - minPoint.Y) / height;
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Does nothing when its radio is unchecked; when it is checked, only the attributes group
        /// is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAttributesRadioChanged(object sender, EventArgs e)
        {
            if (RadioSplitAttributes.Checked)
            {
                GroupBoxTexts.Visible = false;
                GroupBoxAttributes.Visible = true;
            }
        }

        /// <summary>
        /// When its radio is checked, only the texts group is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTextsRadioChanged(object sender, EventArgs e)
        {
            if (RadioSplitTexts.Checked)
            {
                GroupBoxTexts.Visible = true;
                GroupBoxAttributes.Visible = false;
            }
        }

        /// <summary>
        /// With no split chosen, both settings groups are hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNoSplitRadioChanged(object sender, EventArgs e)
        {
            if (RadioSplitNone.Checked)
            {
                GroupBoxTexts.Visible = false;
                GroupBoxAttributes.Visible = false;
            }
        }

        /// <summary>
        /// The button only forwards to RunExport.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnPrint_Click(object sender, EventArgs e)
        {
            RunExport();
        }

        /// <summary>
        /// Works through drawings according to the form's radio choices. All plotting, reading and
        /// spreadsheet output happen between Hide and Show.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunExport()
        {
            int copies = 1;
            // A non-number stops the run before the form hides. The copy count is only passed on
            // when whole extents are plotted.
            if (!int.TryParse(CopiesTextBox.Text, out copies))
            {
                MessageBox.Show(Language.GetString("scaleNotANumberHint"));
                return;
            }
            // The form is hidden while the drawing is plotted and read. It is shown again at the
            // end on every path, because the catch below takes every exception. After a failure,
            // the error is shown instead of the spreadsheet and the completion message.
            Hide();
            try
            {
                List<drawingInfo> list = new List<drawingInfo>();
                // The COM application object does the zooming, opening and closing of documents.
                // drawingDocument starts as the active document and is replaced by each opened
                // file.
                AcadApplication acadApplication = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
                AcadDocument drawingDocument = acadApplication.ActiveDocument;
                // Active drawing mode works on the current document without opening or closing
                // anything.
                if (RadioActiveDrawing.Checked)
                {
                    if (RadioWholeExtents.Checked)
                    {
                        acadApplication.ZoomExtents();
                        // Plotting is skipped when no target is chosen or when the target equals
                        // the localized no-page-setup entry. Collecting info does not depend on
                        // plotting.
                        if (ComboTarget.Text != "" && ComboTarget.Text != Language.GetString("NonPageSetup"))
                        {
                            PlotDocument(drawingDocument, copies);
                        }
                        if (CheckExportInfo.Checked)
                        {
                            drawingInfo item = new drawingInfo();
                            ProcessDrawing(item);
                            list.Add(item);
                        }
                    }
                    else
                    {
                        // In frame mode each extents box from CollectEntityExtents is plotted and
                        // read on its own, numbered from 1 in list order. If there are no boxes,
                        // nothing is plotted or recorded for this drawing.
                        List<Extents3d> boundBoxList = CollectEntityExtents();
                        for (int i = 0; i < boundBoxList.Count; i++)
                        {
                            Extents3d extents3d = boundBoxList[i];
                            acadApplication.ZoomExtents();
                            if (ComboTarget.Text != "" && ComboTarget.Text != Language.GetString("NonPageSetup"))
                            {
                                PlotDocument(drawingDocument, extents3d.MinPoint, extents3d.MaxPoint, i + 1);
                            }
                            // Details are collected whether or not a DWG folder is given;
                            // CollectDrawingInfo writes the frame's DWG only into a given folder.
                            if (CheckExportInfo.Checked)
                            {
                                drawingInfo item2 = new drawingInfo();
                                CollectDrawingInfo(item2, extents3d.MinPoint, extents3d.MaxPoint, i + 1);
                                list.Add(item2);
                            }
                        }
                    }
                }
                else if (RadioFileList.Checked)
                {
                    foreach (ListViewItem fileItem in FileListView.Items)
                    {
                        string path = fileItem.Text;
                        // Paths that do not exist are skipped without a message. Each existing
                        // file is opened read-only and handled with the same whole-extents or
                        // frame logic as the active drawing.
                        if (System.IO.File.Exists(path))
                        {
                            drawingDocument = acadApplication.Documents.Open(path, true, "");
                            acadApplication.ZoomExtents();
                            if (RadioWholeExtents.Checked)
                            {
                                if (ComboTarget.Text != "" && ComboTarget.Text != Language.GetString("NonPageSetup"))
                                {
                                    PlotDocument(drawingDocument, copies);
                                }
                                if (CheckExportInfo.Checked)
                                {
                                    drawingInfo item4 = new drawingInfo();
                                    ProcessDrawing(item4);
                                    list.Add(item4);
                                }
                            }
                            else
                            {
                                List<Extents3d> boundBoxList2 = CollectEntityExtents();
                                for (int j = 0; j < boundBoxList2.Count; j++)
                                {
                                    Extents3d extents3d2 = boundBoxList2[j];
                                    acadApplication.ZoomExtents();
                                    if (ComboTarget.Text != "" && ComboTarget.Text != Language.GetString("NonPageSetup"))
                                    {
                                        PlotDocument(drawingDocument, extents3d2.MinPoint, extents3d2.MaxPoint, j + 1);
                                    }
                                    if (CheckExportInfo.Checked)
                                    {
                                        drawingInfo item5 = new drawingInfo();
                                        CollectDrawingInfo(item5, extents3d2.MinPoint, extents3d2.MaxPoint, j + 1);
                                        list.Add(item5);
                                    }
                                }
                            }
                            // Missing.Value passes the default for both optional arguments of
                            // Close.
                            drawingDocument.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                        }
                    }
                }
                // The spreadsheet is written only when info was requested, at least one record
                // exists and the path is not blank. Otherwise the run still ends with the
                // completion message.
                if (CheckExportInfo.Checked && list.Count > 0 && TextExportPath.Text.Trim().Length > 0)
                {
                    Utility.exportExcel2(TextExportPath.Text, list);
                }
                MessageBox.Show(Language.GetString("printComplete"));
            }
            catch (Exception ex)
            {
                // The failure text is a fixed literal prefix plus the exception message, not a
                // localized string.
                MessageBox.Show("打印导出失败：" + ex.Message);
            }
            Show();
        }
    }
}
