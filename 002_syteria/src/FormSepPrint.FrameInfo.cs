/*
 * Reads title-block values out of one drawing frame and can write that frame's contents to a
 * separate DWG. It also walks the active drawing or a list of files and hands each drawing, or
 * each region from CollectEntityExtents, to ConfigurePlot or PreviewWindow. CollectDrawingInfo
 * selects everything crossing the frame, then fills a drawingInfo record in one of two ways: from
 * the attributes of a matching block reference, or from TEXT and MTEXT found in cells placed as
 * fractions of the frame. It then builds the output path from either the drawing name or the
 * collected text. Both methods take their options from form controls, so radio buttons, check
 * boxes, the grid and the text boxes decide which branches run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;



namespace syteria
{
    public partial class FormSepPrint : Form
    {
        /// <summary>
        /// Reads the title-block fields of the frame between Start and End into drawingInfo. When
        /// CheckExportInfo is checked and a DWG folder is given, it also writes the entities crossing
        /// that frame to their own DWG there. dID is stored on the record and, unless nameByTextCheck
        /// is checked, becomes part of the output file name.
        /// </summary>
        private void CollectDrawingInfo(drawingInfo drawingInfo, Point3d Start, Point3d End, int dID)
        {
            // The working database is the one searched, wblocked from and read for text styles, so
            // it must be the drawing the frame points belong to.
            Database database = HostApplicationServices.WorkingDatabase;
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The COM application object is needed only for ZoomWindow, which is called before
            // each on-screen selection.
            AcadApplication acadApplication = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            Editor editor = document.Editor;
            // Set before the try, so the record carries this id even when reading fails and an
            // alert is shown.
            drawingInfo.dID = dID;
            // The document name is kept for the output file name and is later cut down to its file
            // name without extension.
            string name = document.Name;
            try
            {
                // The transaction opens for read every block reference, attribute, text entity and
                // text style record used below, and the document lock is held while those reads
                // and the Wblock run.
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    using (DocumentLock documentLock = document.LockDocument())
                    {
                        try
                        {
                            string text = "";
                            // Left at its default, so it is the origin (0,0,0). It is used as the
                            // Wblock base point, so the exported entities keep their original
                            // coordinates.
                            Point3d basePoint = default(Point3d);
                            double width = End.X - Start.X;
                            double height = End.Y - Start.Y;
                            bool landscape = false;
                            // A frame wider than it is tall sets landscape, which later adds "-"
                            // before the extension. Example: Start (0,0), End (420,297) gives width
                            // 420 > height 297, so landscape is true. A square frame leaves it false.
                            if (End.X - Start.X > End.Y - Start.Y)
                            {
                                landscape = true;
                            }
                            // The frame corners become plain coordinate arrays because the COM
                            // ZoomWindow takes arrays, not Point3d values.
                            double[] startCoords = Start.ToArray();
                            double[] endCoords = End.ToArray();
                            // On-screen window selection in AutoCAD only finds objects in view, so
                            // the frame is zoomed to first.
                            acadApplication.ZoomWindow(startCoords, endCoords);
                            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
                            // Editor selection takes points in the current UCS, which is why the
                            // world-coordinate corners pass through CoordinateConverter.Wcs2Ucs
                            // first.
                            PromptSelectionResult promptSelectionResult = editor.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(Start), CoordinateConverter.Wcs2Ucs(End));
                            // With any status other than OK, for example when nothing crosses the
                            // frame, the collection stays empty. Both reading branches then find
                            // nothing, and Wblock receives an empty set.
                            if (promptSelectionResult.Status == PromptStatus.OK)
                            {
                                ObjectId[] objectIds = promptSelectionResult.Value.GetObjectIds();
                                foreach (ObjectId item in objectIds)
                                {
                                    objectIdCollection.Add(item);
                                }
                            }
                            // Opened here, in the source transaction, so that the export step can
                            // copy each style's font settings into the new database.
                            TextStyleTable sourceTextStyles = (TextStyleTable)transaction.GetObject(database.TextStyleTableId, OpenMode.ForRead);
                            if (RadioSplitAttributes.Checked)
                            {
                                // Maps each attribute tag in column 0 to a field label in column
                                // 2, and an empty label maps to "". SortedList.Add throws on a
                                // repeated or null tag. The outer catch then shows that, and the
                                // method ends with nothing read and nothing committed.
                                SortedList<string, string> sortedList = new SortedList<string, string>();
                                // Every grid row is read, so column 0 must hold a value in each
                                // row; a null there makes ToString throw, and the outer catch ends
                                // the method.
                                for (int j = 0; j < attributeGrid.Rows.Count; j++)
                                {
                                    DataGridViewRow dataGridViewRow = attributeGrid.Rows[j];
                                    string value = "";
                                    if (dataGridViewRow.Cells[2].Value != null)
                                    {
                                        value = dataGridViewRow.Cells[2].Value.ToString();
                                    }
                                    sortedList.Add(dataGridViewRow.Cells[0].Value.ToString(), value);
                                }
                                foreach (ObjectId objectId in objectIdCollection)
                                {
                                    // Only block references can carry title-block attributes, so
                                    // every other entity in the frame is skipped.
                                    if (!objectId.ObjectClass.Equals(RXObject.GetClass(typeof(BlockReference))))
                                    {
                                        continue;
                                    }
                                    BlockReference blockReference = (BlockReference)transaction.GetObject(objectId, OpenMode.ForRead);
                                    string blockName = blockReference.Name;
                                    // The first four characters of the label are dropped before
                                    // matching. Contains does a substring test, so the block name
                                    // "TB" would match a remaining label text of "TB_A3". A label
                                    // shorter than four characters makes Substring throw, which
                                    // ends the method in the outer catch.
                                    if (!blockNameLabel.Text.Substring(4).Contains(blockName))
                                    {
                                        continue;
                                    }
                                    // In this branch text is still "", so dSize is set to an empty
                                    // string.
                                    drawingInfo.dSize = text;
                                    Autodesk.AutoCAD.DatabaseServices.AttributeCollection attributeCollection = blockReference.AttributeCollection;
                                    // Each attribute's tag is looked up in the grid map. When the
                                    // mapped label equals one of the fixed labels below, the
                                    // attribute's text goes to the matching drawingInfo field, and
                                    // tags with any other label are ignored.
                                    foreach (ObjectId item2 in attributeCollection)
                                    {
                                        AttributeReference attributeReference = (AttributeReference)transaction.GetObject(item2, OpenMode.ForRead);
                                        // The indexer throws KeyNotFoundException for a tag
                                        // missing from the grid. That is not an AutoCAD exception,
                                        // so it skips the commit and ends in the outer catch,
                                        // which shows it. Every attribute tag of the matched block
                                        // must therefore be listed in the grid.
                                        if (sortedList[attributeReference.Tag] == "否订")
                                        {
                                            drawingInfo.drawingNumber = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "模具名称")
                                        {
                                            drawingInfo.drawingName = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "材料规格")
                                        {
                                            drawingInfo.dMaterial = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "版次")
                                        {
                                            drawingInfo.version = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "比例")
                                        {
                                            drawingInfo.dscale = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "设计")
                                        {
                                            drawingInfo.drawer = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "日期")
                                        {
                                            drawingInfo.drawdate = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "客户1")
                                        {
                                            drawingInfo.customer1 = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "客户2")
                                        {
                                            drawingInfo.customer2 = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "客户3")
                                        {
                                            drawingInfo.customer3 = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "客户4")
                                        {
                                            drawingInfo.customer4 = attributeReference.TextString;
                                        }
                                        else if (sortedList[attributeReference.Tag] == "客户5")
                                        {
                                            drawingInfo.customer5 = attributeReference.TextString;
                                        }
                                    }
                                    // Only the first block reference whose name passes the label
                                    // test is read. Any further matches in the same frame are
                                    // ignored.
                                    break;
                                }
                            }
                            else if (RadioSplitTexts.Checked)
                            {
                                // Each selected cell is a rectangle whose corners are fractions of
                                // the frame, and cells with no imeName are skipped. Field
                                // assignment and text collection happen only for cells that have a
                                // name.
                                for (int k = 0; k < selectedTexts.Count; k++)
                                {
                                    recText recText = selectedTexts[k];
                                    if (recText.imeName == null)
                                    {
                                        continue;
                                    }
                                    // The fractions are scaled by the frame size from Start.
                                    // Example: Start (0,0), width 420, height 297, minScale (0.5,
                                    // 0) and maxScale (1, 0.1) give corners (210,0) and
                                    // (420,29.7).
                                    Point3d minCorner = Start.Add(new Vector3d(width * recText.minScaleX, height * recText.minScaleY, 0.0));
                                    Point3d maxCorner = Start.Add(new Vector3d(width * recText.maxScaleX, height * recText.maxScaleY, 0.0));
                                    double[] maxCoords = maxCorner.ToArray();
                                    double[] minCoords = minCorner.ToArray();
                                    // Zooms to the cell so the following window selection can see
                                    // the small area inside it.
                                    acadApplication.ZoomWindow(maxCoords, minCoords);
                                    // The DXF filter keeps only TEXT and MTEXT entities, so block
                                    // references or lines crossing the cell are not picked up.
                                    TypedValue[] filterlist = new TypedValue[4]
                                    {
                                        new TypedValue((int)DxfCode.Operator, "<or"),
                                        new TypedValue((int)DxfCode.Start, "MTEXT"),
                                        new TypedValue((int)DxfCode.Start, "TEXT"),
                                        new TypedValue((int)DxfCode.Operator, "or>")
                                    };
                                    SelectionFilter filter = new SelectionFilter(filterlist);
                                    bool foundText = false;
                                    PromptSelectionResult promptSelectionResult2 = editor.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(minCorner), CoordinateConverter.Wcs2Ucs(maxCorner), filter);
                                    if (promptSelectionResult2.Status == PromptStatus.OK)
                                    {
                                        ObjectId[] objectIds2 = promptSelectionResult2.Value.GetObjectIds();
                                        foreach (ObjectId objectId2 in objectIds2)
                                        {
                                            Entity entity = (Entity)transaction.GetObject(objectId2, OpenMode.ForRead);
                                            string text2 = "";
                                            // MText.Text gives the text without its formatting
                                            // codes, while DBText.TextString is used as stored.
                                            // Each hit is appended to text, preceded by the
                                            // separator string.
                                            if (entity is MText)
                                            {
                                                MText mText = (MText)entity;
                                                foundText = true;
                                                text2 = mText.Text;
                                                text = text + "(桌ヽ洟苔絶増徒❤)" + text2;
                                            }
                                            else if (entity is DBText)
                                            {
                                                DBText dBText = (DBText)entity;
                                                foundText = true;
                                                text2 = dBText.TextString;
                                                text = text + "(桌ヽ洟苔絶増徒❤)" + text2;
                                            }
                                            // The field is assigned for each text entity in the
                                            // cell, so when a cell holds several texts the last
                                            // one selected decides the field. All of them are
                                            // still appended to text.
                                            switch (recText.imeName)
                                            {
                                                case "否订":
                                                    drawingInfo.drawingNumber = text2;
                                                    break;
                                                case "模具名称":
                                                    drawingInfo.drawingName = text2;
                                                    break;
                                                case "材料规格":
                                                    drawingInfo.dMaterial = text2;
                                                    break;
                                                case "版次":
                                                    drawingInfo.version = text2;
                                                    break;
                                                case "比例":
                                                    drawingInfo.dscale = text2;
                                                    break;
                                                case "设计":
                                                    drawingInfo.drawer = text2;
                                                    break;
                                                case "日期":
                                                    drawingInfo.drawdate = text2;
                                                    break;
                                                case "客户1":
                                                    drawingInfo.customer1 = text2;
                                                    break;
                                                case "客户2":
                                                    drawingInfo.customer2 = text2;
                                                    break;
                                                case "客户3":
                                                    drawingInfo.customer3 = text2;
                                                    break;
                                                case "客户4":
                                                    drawingInfo.customer4 = text2;
                                                    break;
                                                case "客户5":
                                                    drawingInfo.customer5 = text2;
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foundText = false;
                                    }
                                    // An empty cell still adds one separator, so a cell's place in
                                    // the combined text stays the same whether it held text or
                                    // not.
                                    if (!foundText)
                                    {
                                        text += "(桌ヽ洟苔絶増徒❤)";
                                    }
                                }
                                // Only the single leading separator is removed. Example: cell A
                                // holds "X", cell B is empty and cell C holds "Y". That builds SEP
                                // X, SEP, SEP Y in a row, and after the strip the result is X SEP
                                // SEP Y, with the empty cell still marked.
                                text = (text.StartsWith("(桌ヽ洟苔絶増徒❤)") ? text.Substring("(桌ヽ洟苔絶増徒❤)".Length) : text);
                            }
                            FileInfo fileInfo = new FileInfo(name);
                            // Removes the last four characters, which drops a ".dwg" extension.
                            // Example: "A1.dwg" becomes "A1", and with dID 3 the name becomes
                            // "A1", the separator, then "3".
                            string fileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                            // With nameByTextCheck, the output name is built only from the collected
                            // cell text. Without it, the name is the drawing name plus the
                            // separator and dID.
                            if (nameByTextCheck.Checked)
                            {
                                fileName = text;
                            }
                            else
                            {
                                fileName = fileName + "(桌ヽ洟苔絶増徒❤)" + dID;
                            }
                            // TextDwgFolder.Text is used as the output folder. The two forms of
                            // the name differ only by the orientation marker. With no folder
                            // chosen the record is still filled but no DWG is written.
                            fileName = ((!landscape) ? (TextDwgFolder.Text + "/" + fileName + ".dwg") : (TextDwgFolder.Text + "/" + fileName + "-.dwg"));
                            if (CheckExportInfo.Checked && TextDwgFolder.Text.Trim().Length > 0)
                            {
                                // A fresh database with a default drawing, not attached to any
                                // open document, receives the wblocked objects.
                                Database database2 = new Database(true, false);
                                try
                                {
                                    // Copies the selected objects into the new database, using
                                    // basePoint (the origin) as the base point. Ignore keeps any
                                    // record already present in the target instead of replacing
                                    // it.
                                    database.Wblock(database2, objectIdCollection, basePoint, DuplicateRecordCloning.Ignore);
                                    // Its objects open through a transaction of its own.
                                    using Transaction transaction2 = database2.TransactionManager.StartTransaction();
                                    // Text styles are merged after the Wblock. For a style name
                                    // already in the target, its font file, big font, font,
                                    // obliquing angle and sizes are overwritten from the source. A
                                    // missing style is copied and added as a new record.
                                    TextStyleTable textStyleTable = (TextStyleTable)database2.TextStyleTableId.GetObject(OpenMode.ForWrite);
                                    foreach (ObjectId item3 in sourceTextStyles)
                                    {
                                        TextStyleTableRecord textStyleTableRecord = (TextStyleTableRecord)item3.GetObject(OpenMode.ForRead);
                                        if (textStyleTable.Has(textStyleTableRecord.Name))
                                        {
                                            TextStyleTableRecord textStyleTableRecord2 = (TextStyleTableRecord)textStyleTable[textStyleTableRecord.Name].GetObject(OpenMode.ForWrite);
                                            textStyleTableRecord2.BigFontFileName = textStyleTableRecord.BigFontFileName;
                                            textStyleTableRecord2.FileName = textStyleTableRecord.FileName;
                                            textStyleTableRecord2.Font = textStyleTableRecord.Font;
                                            textStyleTableRecord2.ObliquingAngle = textStyleTableRecord.ObliquingAngle;
                                            textStyleTableRecord2.PriorSize = textStyleTableRecord.PriorSize;
                                            textStyleTableRecord2.TextSize = textStyleTableRecord.TextSize;
                                        }
                                        else
                                        {
                                            // A new record takes over the source values through
                                            // CopyFrom and must be both added to the table and
                                            // registered with transaction2, or it would not be
                                            // kept on commit.
                                            TextStyleTableRecord textStyleTableRecord3 = new TextStyleTableRecord();
                                            textStyleTableRecord3.CopyFrom(textStyleTableRecord);
                                            textStyleTable.Add(textStyleTableRecord3);
                                            transaction2.AddNewlyCreatedDBObject(textStyleTableRecord3, true);
                                        }
                                    }
                                    // The style changes are committed before SaveAs so the saved
                                    // file includes them.
                                    transaction2.Commit();
                                    // checkSaveAs2000 selects the older AC1015 DWG format.
                                    // Otherwise the file is saved as AC1027.
                                    if (checkSaveAs2000.Checked)
                                    {
                                        database2.SaveAs(fileName, DwgVersion.AC1015);
                                    }
                                    else
                                    {
                                        database2.SaveAs(fileName, DwgVersion.AC1027);
                                    }
                                }
                                finally
                                {
                                    // The new database is disposed whether the wblock, style copy
                                    // or save succeeded or threw.
                                    database2?.Dispose();
                                }
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception exp)
                        {
                            // AutoCAD runtime errors are shown here, and the transaction is still
                            // committed below. Other errors are shown by the outer catch.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(exp.ToString());
                        }
                        // Ends the read-only source transaction. It is reached after success and
                        // after an AutoCAD exception caught above.
                        transaction.Commit();
                    }
                }
            }
            catch (System.Exception exp)
            {
                // Catches everything else, such as a duplicate or missing grid tag, a short block
                // label, or a file-system error during SaveAs, and shows the message after the
                // fixed prefix.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("拆分保存失败：" + exp.Message);
            }
        }

        /// <summary>
        /// Runs the chosen output over either the active drawing or each file in FileListView. When
        /// RadioWholeExtents is checked, a drawing is zoomed to its extents and passed once to
        /// ConfigurePlot. Otherwise each extents returned by CollectEntityExtents is passed to
        /// PreviewWindow by its min and max points.
        /// </summary>
        private void RunSeparatePrint()
        {
            // The form is hidden while plotting. Because the catch takes every error and shows
            // it, Show below always runs.
            Hide();
            try
            {
                AcadApplication acadApplication = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
                AcadDocument acadDocument = acadApplication.ActiveDocument;
                // For the active drawing, acadDocument stays the document that was active when the
                // method started.
                if (RadioActiveDrawing.Checked)
                {
                    if (RadioWholeExtents.Checked)
                    {
                        acadApplication.ZoomExtents();
                        ConfigurePlot(acadDocument);
                    }
                    else
                    {
                        List<Extents3d> list = CollectEntityExtents();
                        for (int i = 0; i < list.Count; i++)
                        {
                            Extents3d extents3d = list[i];
                            // The view is reset to the drawing extents before each region, so each
                            // PreviewWindow call starts from the same full view.
                            acadApplication.ZoomExtents();
                            PreviewWindow(acadDocument, extents3d.MinPoint, extents3d.MaxPoint);
                        }
                    }
                }
                else if (RadioFileList.Checked)
                {
                    foreach (ListViewItem listViewItem in FileListView.Items)
                    {
                        string text = listViewItem.Text;
                        // Paths that no longer exist are skipped without any message.
                        if (!System.IO.File.Exists(text))
                        {
                            continue;
                        }
                        // Each file is opened read-only, with an empty password, and becomes the
                        // acadDocument passed to the calls below.
                        acadDocument = acadApplication.Documents.Open(text, true, "");
                        acadApplication.ZoomExtents();
                        if (RadioWholeExtents.Checked)
                        {
                            ConfigurePlot(acadDocument);
                        }
                        else
                        {
                            List<Extents3d> list2 = CollectEntityExtents();
                            for (int i = 0; i < list2.Count; i++)
                            {
                                Extents3d extents3d2 = list2[i];
                                acadApplication.ZoomExtents();
                                PreviewWindow(acadDocument, extents3d2.MinPoint, extents3d2.MaxPoint);
                            }
                        }
                        // Each listed file is closed once its pages are previewed.
                        acadDocument.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception stops the loop, so files after the failing one in the list are not
                // processed. Only the message after the fixed prefix is shown.
                MessageBox.Show("打印失败：" + ex.Message);
            }
            Show();
        }
    }

}
