/*
 * Splits the visible content of the active drawing into a separate DWG, and copies title-block
 * values into drawingInfo fields. ProcessDrawing gets the frame's base point, width and height
 * from ClassPrint.IsHorizontal, then gathers every visible entity found by a select-all. Values
 * come from one of two places. They are either the attributes of a matching block reference, with
 * tags mapped to fields through attributeGrid, or TEXT and MTEXT found inside areas scaled from
 * the frame (selectedTexts). When export is ticked, the entities are written to a new database,
 * its text styles are brought in line with the source, and it is saved under a path built from the
 * chosen folder. All work runs in one transaction on the source database while the document is
 * locked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using App = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Geometry;
namespace syteria
{
    /// <summary>
    /// 框选拆分保存
    /// </summary>
    public partial class FormSepPrint : Form
    {
        #region 拆分保存
        /// <summary>
        /// 拆分保存，分DataGridView和框选两种方式
        /// </summary>
        private void ProcessDrawing(drawingInfo e)
        {
            // Entities, styles and the block table come from WorkingDatabase, while selection,
            // zooming and locking go through the active document; the code treats both as the same
            // drawing.
            Database db = HostApplicationServices.WorkingDatabase;
            Document doc = App.DocumentManager.MdiActiveDocument;
            // The COM application object is used only for the ZoomAll and ZoomWindow view changes.
            AcadApplication acadApp = (AcadApplication)App.AcadApplication;
            Editor ed = doc.Editor;
            // doc.Name starts as the full path; it is cut to a bare name without extension, may be
            // replaced by area texts, and finally becomes the output path.
            string srcDwgNames = doc.Name;
            try
            {
                // Every read of the source database runs under this transaction, including the
                // ObjectId.GetObject calls in the style copy, which use the database's top
                // transaction.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The lock is still held when Commit runs, because Commit sits inside this
                    // using block.
                    using (doc.LockDocument())
                    {
                        // Both tables are opened only for reading; no source object is opened for
                        // write anywhere in the method.
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)
                            trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                        // AutoCAD runtime errors raised from here on are shown and swallowed, and
                        // the transaction below is still committed afterwards.
                        try
                        {
                            // size is never changed, so dSize always receives an empty string in
                            // attribute mode.
                            string size = "";
                            Point3d basePoint = new Point3d();
                            double width = 0.0;
                            double height = 0.0;
                            // The ref arguments receive the frame origin and size. basePoint
                            // becomes the Wblock base point, and width and height scale every text
                            // area; the returned flag only picks between two branches that build
                            // the same path.
                            bool isHorizontal = ClassPrint.IsHorizontal(ref basePoint, ref width, ref height);
                            ObjectIdCollection blocks = new ObjectIdCollection();

                            ObjectIdCollection checkedIDs = new ObjectIdCollection();

                            // The text branch zooms again to each area, so after a text run the
                            // view is left on the last area searched.
                            acadApp.ZoomAll();

                            // SelectAll has no filter. On any status other than OK, for example an
                            // empty drawing, blocks stays empty and no block reference can be
                            // matched.
                            PromptSelectionResult res = ed.SelectAll();
                            if (res.Status == PromptStatus.OK)
                            {
                                foreach (ObjectId id in res.Value.GetObjectIds())
                                {
                                    // An erased id is skipped before it is opened, because
                                    // GetObject on an erased object throws by default.
                                    if (id.IsErased) continue;
                                    Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                                    // Invisible entities are left out, so they are neither
                                    // searched for attributes nor written to the new DWG.
                                    if (!ent.IsErased && ent.Visible)
                                    {
                                        blocks.Add(id);
                                    }
                                }
                            }

                            // The source text-style table stays open for the whole run, and its
                            // ids are enumerated again when styles are copied into the new
                            // database.
                            TextStyleTable srcTextTable = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                            foreach (ObjectId styleId in srcTextTable)
                            {
                                checkedIDs.Add(styleId);
                            }

                            FileInfo dwgFile = new FileInfo(srcDwgNames);
                            // Drops the last four characters, taken as the extension: "A-01.dwg"
                            // gives "A-01". A name shorter than four characters throws
                            // ArgumentOutOfRangeException, which the outer catch reports.
                            srcDwgNames = dwgFile.Name.Substring(0, dwgFile.Name.Length - 4);

                            // The two radio buttons choose the source of the values; with neither
                            // checked no field is set and the source name is kept.
                            if (RadioSplitAttributes.Checked)
                            {
                                SortedList<string, string> fieldByTag = new SortedList<string, string>();
                                // Column 0 is read as the attribute tag and column 2 as the field
                                // it fills; a null in column 0 throws and ends the run in the
                                // outer catch.
                                for (int i = 0; i < attributeGrid.Rows.Count; i++)
                                {
                                    DataGridViewRow dr = attributeGrid.Rows[i];
                                    // SortedList.Add throws on a repeated key, so the grid must hold
                                    // unique, filled tags in column 0, or the whole run ends in the
                                    // outer catch. A tag with no field chosen maps to "".
                                    fieldByTag.Add(dr.Cells[0].Value.ToString(), dr.Cells[2].Value == null ? "" : dr.Cells[2].Value.ToString());
                                }
                                // Only the first matching block reference is used, because the
                                // break after its attributes ends the search.
                                foreach (ObjectId tbID in blocks)
                                {
                                    // Comparing ObjectClass first avoids opening entities that are
                                    // not block references.
                                    if (tbID.ObjectClass.Equals(RXClass.GetClass(typeof(BlockReference))))
                                    {
                                        BlockReference blockRef = (BlockReference)trans.GetObject(tbID, OpenMode.ForRead);
                                        string Name = blockRef.Name;
                                        // Substring(4) skips the first four label characters, and
                                        // Contains is a substring test. A block named "TB" matches
                                        // remaining text "TB-A3", and so does any name found
                                        // inside a longer one. A label shorter than four
                                        // characters throws.
                                        if (blockNameLabel.Text.Substring(4).Contains(Name))
                                        {
                                            // dgr is e under another name; whether writes through
                                            // dgr reach the caller depends on drawingInfo being a
                                            // class or a struct.
                                            drawingInfo dgr = e;
                                            dgr.dSize = size;
                                            Autodesk.AutoCAD.DatabaseServices.AttributeCollection attCol = blockRef.AttributeCollection;
                                            // A later attribute mapped to the same field
                                            // overwrites the earlier value, and a tag mapped to ""
                                            // or to an unlisted field name sets nothing.
                                            foreach (ObjectId attId in attCol)
                                            {
                                                AttributeReference AttributeRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);


                                                // Indexing the SortedList throws
                                                // KeyNotFoundException when a tag has no row in
                                                // attributeGrid. That exception is not an AutoCAD
                                                // exception, so it reaches the outer catch, which
                                                // shows it: nothing is saved, and the transaction is
                                                // never committed.
                                                if (fieldByTag[AttributeRef.Tag] == "否订")
                                                {
                                                    // The attribute text is copied exactly as stored,
                                                    // without trimming.
                                                    dgr.drawingNumber = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "模具名称")
                                                {
                                                    dgr.drawingName = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "材料规格")
                                                {
                                                    dgr.dMaterial = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "版次")
                                                {
                                                    dgr.version = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "比例")
                                                {
                                                    dgr.dscale = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "设计")
                                                {
                                                    dgr.drawer = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "日期")
                                                {
                                                    dgr.drawdate = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "客户1")
                                                {
                                                    dgr.customer1 = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "客户2")
                                                {
                                                    dgr.customer2 = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "客户3")
                                                {
                                                    dgr.customer3 = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "客户4")
                                                {
                                                    dgr.customer4 = AttributeRef.TextString;
                                                }
                                                if (fieldByTag[AttributeRef.Tag] == "客户5")
                                                {
                                                    dgr.customer5 = AttributeRef.TextString;
                                                }
                                            }
                                            // Attributes of any other matching reference are never
                                            // read.
                                            break;
                                        }
                                    }
                                }
                            }

                            else if (RadioSplitTexts.Checked)
                            {
                                // Collects one "_"-prefixed piece per text found, plus a lone "_"
                                // for each area with none, in selectedTexts order.
                                string nameFromTexts = "";
                                for (int i = 0; i < selectedTexts.Count; i++)
                                {
                                    recText rect = selectedTexts[i];
                                    // Entries with no imeName are skipped entirely and add nothing
                                    // to the name, not even a separator.
                                    if (rect.imeName != null)
                                    {
                                        Point3d minPoint = new Point3d();
                                        // The scale values are fractions of the frame width and
                                        // height, added to the base point.
                                        minPoint = basePoint.Add(new Vector3d(width * rect.minScaleX, height * rect.minScaleY, 0));
                                        // Both corners are measured from basePoint. With basePoint
                                        // (0,0), a 420 x 297 frame, min scales 0.8/0.1 and max
                                        // scales 1.0/0.15, the area runs from (336, 29.7) to
                                        // (420, 44.55).
                                        Point3d maxPoint = basePoint.Add(new Vector3d(width * rect.maxScaleX, height * rect.maxScaleY, 0));
                                        double[] maxCorner = maxPoint.ToArray();
                                        double[] minCorner = minPoint.ToArray();
                                        // The view is zoomed to the area first because editor
                                        // window selections only find objects shown on screen.
                                        acadApp.ZoomWindow(maxCorner, minCorner);
                                        // The <OR and OR> operator pair makes the filter accept an
                                        // entity that is either MTEXT or TEXT.
                                        TypedValue[] values = new TypedValue[4] {
                            new TypedValue((int)DxfCode.Operator, "<OR"),
                            new TypedValue((int)DxfCode.Start, "MTEXT"),
                            new TypedValue((int)DxfCode.Start, "TEXT"),
    
                            new TypedValue((int)DxfCode.Operator, "OR>")
                        };

                                        SelectionFilter filter = new SelectionFilter(values);
                                        bool isMtextOrText = false;
                                        // A crossing window also takes texts that only partly lie
                                        // in the area. The corners pass through
                                        // CoordinateConverter.Wcs2Ucs first, because editor
                                        // selections take points in the current UCS.
                                        PromptSelectionResult selectGeometryResult = ed.SelectCrossingWindow(CoordinateConverter.Wcs2Ucs(minPoint), CoordinateConverter.Wcs2Ucs(maxPoint), filter);
                                        if (selectGeometryResult.Status == PromptStatus.OK)
                                        {
                                            // Every text found adds to the name and overwrites the
                                            // field named by imeName, so with several texts in one
                                            // area the field keeps the last one returned while the
                                            // name keeps them all.
                                            foreach (ObjectId item in selectGeometryResult.Value.GetObjectIds())
                                            {
                                                Entity entity = (Entity)trans.GetObject(item,OpenMode.ForRead);
                                                string txt = "";
                                                if (entity is MText)
                                                {
                                                    MText mtext = (MText)entity;
                                                    isMtextOrText = true;
                                                    // MText.Text returns the contents without formatting
                                                    // codes, so those codes do not reach the name or the
                                                    // field.
                                                    txt = mtext.Text;
                                                    nameFromTexts += "_" + txt;
                                                }
                                                else if (entity is DBText)
                                                {
                                                    DBText dBText = (DBText)entity;
                                                    isMtextOrText = true;
                                                    txt = dBText.TextString;
                                                    nameFromTexts += "_" + txt;
                                                }
                                                // An imeName outside these cases still adds its text
                                                // to the name but sets no field.
                                                switch (rect.imeName)
                                                {
                                                    case "否订": e.drawingNumber = txt;
                                                        break;
                                                    case "模具名称": e.drawingName = txt;
                                                        break;
                                                    case "材料规格": e.dMaterial = txt;
                                                        break;
                                                    case "版次": e.version = txt;
                                                        break;
                                                    case "比例": e.dscale = txt;
                                                        break;
                                                    case "设计": e.drawer = txt;
                                                        break;
                                                    case "日期": e.drawdate = txt;
                                                        break;
                                                    case "客户1": e.customer1 = txt;
                                                        break;
                                                    case "客户2": e.customer2 = txt;
                                                        break;
                                                    case "客户3": e.customer3 = txt;
                                                        break;
                                                    case "客户4": e.customer4 = txt;
                                                        break;
                                                    case "客户5": e.customer5 = txt;
                                                        break;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // An area with no texts still adds a separator, so
                                            // later pieces keep their place: areas giving "A",
                                            // nothing and "B" build "_A__B".
                                            isMtextOrText = false;

                                        }
                                        if (isMtextOrText == false)
                                        {
                                            nameFromTexts += "_";
                                        }
                                    }
                                }
                                // Only one leading separator is removed; trailing ones from empty
                                // last areas stay, so "_A_" becomes "A_" and "_A__B" becomes
                                // "A__B".
                                nameFromTexts = nameFromTexts.StartsWith("_") ? nameFromTexts.Substring(1) : nameFromTexts;
                                // The text read from the areas replaces the source file name only
                                // when nameByTextCheck is ticked. Otherwise the source name stays.
                                if (nameByTextCheck.Checked)
                                {
                                    // The joined text is used as the file name with no characters
                                    // removed or replaced.
                                    srcDwgNames = nameFromTexts;
                                }
                            }

                            //标准矩形框选方式·自动识别横纵框选方式
                            if (isHorizontal)
                            {
                                //横视角下
                                srcDwgNames = TextDwgFolder.Text + '/' + srcDwgNames + ".dwg";
                            }
                            else
                            {
                                //纵视角下
                                srcDwgNames = TextDwgFolder.Text + '/' + srcDwgNames + ".dwg";

                            }

                            // TextDwgFolder.Text is the DWG folder; with none chosen no DWG is written.
                            if (CheckExportInfo.Checked && TextDwgFolder.Text.Trim().Length > 0)
                            {

                                //保存
                                Database tempDatabase = new Database(true, false);
                                // The try/finally disposes tempDatabase whether Wblock, the style
                                // copy or SaveAs succeeds or throws.
                                try
                                {
                                    // Wblock copies the collected entities, and the records they
                                    // depend on, into tempDatabase with basePoint as the new base;
                                    // Ignore keeps records already present in tempDatabase
                                    // unchanged.
                                    db.Wblock(tempDatabase, blocks, basePoint, DuplicateRecordCloning.Ignore);
                                    // Its objects open through a transaction of its own.
                                    using Transaction tempTrans = tempDatabase.TransactionManager.StartTransaction();
                                    //获取临时数据库的文字样式表
                                    TextStyleTable textTable = (TextStyleTable)tempDatabase.TextStyleTableId.GetObject(OpenMode.ForWrite);
                                    //遍历源数据库的文字样式表
                                    foreach (ObjectId id in srcTextTable)
                                    {
                                        //打开临时数据库对应源数据库文字样式表中文字样式,若临时数据库文字样式存在则修改其属性
                                        TextStyleTableRecord record = (TextStyleTableRecord)id.GetObject(OpenMode.ForRead);
                                        // A style already present in the new drawing, from the
                                        // default drawing or brought in by Wblock, gets its font,
                                        // size and angle values overwritten from the source.
                                        if (textTable.Has(record.Name))
                                        {
                                            TextStyleTableRecord record1 = (TextStyleTableRecord)textTable[record.Name].GetObject(OpenMode.ForWrite);
                                            record1.BigFontFileName = record.BigFontFileName;
                                            record1.FileName = record.FileName;
                                            record1.Font = record.Font;
                                            record1.ObliquingAngle = record.ObliquingAngle;
                                            record1.PriorSize = record.PriorSize;
                                            record1.TextSize = record.TextSize;
                                        }
                                        else
                                        {
                                            //创建一个新的文字样式表记录
                                            TextStyleTableRecord newRecord = new TextStyleTableRecord();
                                            //复制重要的属性
                                            newRecord.CopyFrom(record);
                                            //将新的文字样式表记录添加到文字样式表中
                                            textTable.Add(newRecord);
                                            // The new record has to be registered with tempTrans,
                                            // or it would not be committed with the table change.
                                            tempTrans.AddNewlyCreatedDBObject(newRecord, true);
                                        }
                                    }
                                    // Commit comes before SaveAs so that the style changes are
                                    // part of the written file.
                                    tempTrans.Commit();
                                    // When checkSaveAs2000 is ticked the file is written in the
                                    // AC1015 (AutoCAD 2000) format; otherwise it is written in
                                    // AC1027.
                                    if (checkSaveAs2000.Checked)
                                    { tempDatabase.SaveAs(srcDwgNames, DwgVersion.AC1015); }
                                    else { tempDatabase.SaveAs(srcDwgNames, (DwgVersion.AC1027)); }

                                }
                                finally
                                {
                                    // Releases the in-memory drawing after it is saved or after a
                                    // failure.
                                    tempDatabase.Dispose();
                                    
                                }
                            }

                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are reported here; other exceptions
                            // go to the outer catch, which reports them without committing.
                            App.ShowAlertDialog(ex.ToString());
                        }
                        // This commit also runs after the inner catch has reported an AutoCAD
                        // error; it only closes a transaction that read the drawing.
                        trans.Commit();
                    }

                }

            }
            catch (System.Exception ex)
            {
                // Other exceptions end here and skip the commit. They include null grid cells,
                // short labels or file names, repeated or missing tags, and file errors from
                // SaveAs; only the message is shown.
                App.ShowAlertDialog("拆分保存失败：" + ex.Message);
            }
        }
        #endregion
    }
}
