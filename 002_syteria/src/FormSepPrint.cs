/*
 * A Windows Forms dialog inside an AutoCAD plug-in that gathers settings for splitting and
 * plotting drawings: frame block names, the attribute tags of a picked block, and reference texts
 * located by where they sit inside a frame. The constructor fills the printer combo from the plot
 * device names of the active layout. Each picking handler hides the form while the user works in
 * the drawing editor, reads entities in a transaction it never commits, and shows the form again
 * afterwards. Text selection keeps the reference frame corners and a list of recText whose boxes
 * are stored as fractions of the frame width and height. The grid-change handler writes the chosen
 * field back into that list by row index, so textGrid rows and selectedTexts must stay in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using System.Management;
using System.Security.Cryptography;
using System.Drawing.Imaging;


namespace syteria
{
    public partial class FormSepPrint : Form
    {   
        /// <summary>
        /// COM application object, set by LoadPlotDevices. It is null if the host application does
        /// not cast to AcadApplication, and it keeps whatever value it had before any exception
        /// there.
        /// </summary>
        private Autodesk.AutoCAD.Interop.AcadApplication acadApplication;
        /// <summary>
        /// Lower-left corner of the reference frame from the last text selection that kept at least
        /// one text; the origin until then.
        /// </summary>
        private Autodesk.AutoCAD.Geometry.Point3d selectionMin = new Autodesk.AutoCAD.Geometry.Point3d();
        /// <summary>
        /// Upper-right corner of that same frame, paired with selectionMin.
        /// </summary>
        private Autodesk.AutoCAD.Geometry.Point3d selectionMax = new Autodesk.AutoCAD.Geometry.Point3d();
        /// <summary>
        /// Set once from the constructor argument.
        /// </summary>
        private DateTime creationDate;
        /// <summary>
        /// Replaced as a whole by OnSelectTextsClick. Element i matches row i of textGrid, which
        /// OnTextFieldChanged depends on.
        /// </summary>
        private List<recText> selectedTexts = new List<recText>();
        private System.ComponentModel.IContainer components;
        private ColumnHeader sourceHeader;
        private ColumnHeader targetHeader;
        private ColumnHeader countHeader;
        private ColumnHeader statusHeader;
        private TabControl mainTabs;
        private TabPage framesTab;
        private TabPage attributesTab;
        private TabPage textsTab;
        private TabPage settingsTab;
        private GroupBox framesGroup;
        private Button addFrameButton;
        private Button pickBlockButton;
        private Button removeFrameButton;
        private ListView blockListView;
        private ColumnHeader frameHeader;
        private GroupBox groupFrameRecognition;
        private CheckBox a0ToA4BlocksCheck;
        private CheckBox rectanglePolylinesCheck;
        private CheckBox centerOnPageCheck;
        private Button addFilesButton;
        private RadioButton byFrameRadio;
        private RadioButton RadioWholeExtents;
        private CheckBox checkSaveAs2000;
        private Button buttonDwgFolderBrowse;
        private CheckBox CheckExportInfo;
        private CheckBox namedBlocksCheck;
        private Button selectTextsButton;
        private Button buttonDwgFolderClear;
        private Button printButton;
        private ListView FileListView;
        private ColumnHeader listHeader;
        private RadioButton RadioFileList;
        private RadioButton RadioActiveDrawing;
        private Button loadAttributesButton;
        private RadioButton AutoFitRadio;
        private Label labelPaper;
        private TextBox CopiesTextBox;
        private Label copiesLabel;
        private Button browseButton;
        private RadioButton Rotate90Radio;
        private RadioButton Rotate0Radio;
        private TextBox OutputDirectoryBox;
        private Label labelOutputFolder;
        private ComboBox PaperSizeCombo;
        private Label labelMediaName;
        private ComboBox ComboTarget;
        private Label printerLabel;
        private GroupBox GroupBoxAttributes;
        private GroupBox GroupBoxTexts;
        private DataGridView textGrid;
        private Button resetButton;
        private Label blockNameLabel;
        private DataGridView attributeGrid;
        private Button previewButton;
        private RadioButton RadioSplitNone;
        private RadioButton RadioSplitTexts;
        private RadioButton RadioSplitAttributes;
        private ColumnHeader minScaleHeader;
        private ColumnHeader maxScaleHeader;
        private Button removeFilesButton;
        private Button clearFilesButton;
        private FolderBrowserDialog folderBrowser;
        private GroupBox filesGroup;
        private OpenFileDialog fileDialog;
        private CheckBox UsePaperSizeCheck;
        private GroupBox splitSaveGroup;
        private TextBox TextExportPath;
        private Label infoTableLabel;
        private Button browseInfoTableButton;
        private CheckBox nameByTextCheck;
        private WaterMarkTextBox TextDwgFolder;
        private DataGridViewTextBoxColumn tagColumn;
        private DataGridViewTextBoxColumn promptColumn;
        private DataGridViewComboBoxColumn attributeFieldColumn;
        private DataGridViewTextBoxColumn minScaleYColumn;
        private DataGridViewButtonColumn deleteColumn;
        private DataGridViewComboBoxColumn textFieldColumn;
        private DataGridViewTextBoxColumn textColumn;
        private DataGridViewTextBoxColumn minScaleXColumn;
        private DataGridViewTextBoxColumn maxScaleXColumn;
        private DataGridViewTextBoxColumn maxScaleYColumn;
        private DataGridViewTextBoxColumn colorColumn;

        /// <summary>
        /// InitializeComponent must run first, because LoadPlotDevices fills ComboTarget, which it
        /// creates.
        /// </summary>
        public FormSepPrint(DateTime openedAt) {
            InitializeComponent();
            LoadPlotDevices();
            creationDate = openedAt;
        }

        /// <summary>
        /// Replaces ComboTarget's items with the device names reported by the active document's
        /// active layout and selects the first. Any exception is swallowed and leaves the combo as
        /// it was at that point. This includes there being no active document, and an empty device
        /// list, where setting SelectedIndex to 0 throws.
        /// </summary>
        private void LoadPlotDevices() {
            try
            {
                acadApplication = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as Autodesk.AutoCAD.Interop.AcadApplication;
                Autodesk.AutoCAD.Interop.Common.AcadLayout oLayout = acadApplication.ActiveDocument.ActiveLayout;
                // GetPlotDeviceNames returns a COM variant typed as object; the cast expects it to
                // hold a string array.
                string[] plotterList = (string[])oLayout.GetPlotDeviceNames();
                ComboTarget.Items.Clear();
                foreach (string pName in plotterList){
                    ComboTarget.Items.Add(pName);
                }
                ComboTarget.SelectedIndex = 0;
            } catch{}
        }

        /// <summary>
        /// The plot style table the plug-in plots with (ClassPrint and the window plot use the same).
        /// </summary>
        private string PlotStyleTable()
        {
            return "monochrome.ctb";
        }

        private void OnPlaceholderClick(object sender, EventArgs e)
        {
            
        }


        private void OnRemoveSelectedClick(object sender, EventArgs e)
        {
            foreach (ListViewItem item in blockListView.SelectedItems)
            {
                blockListView.Items.Remove(item);
            }
        }

        /// <summary>
        /// The form is hidden so the user can work in the drawing editor during the call, and shown
        /// again when it returns. If the call throws, Show is not reached.
        /// </summary>
        private void OnAddFrameManuallyClick(object sender, EventArgs e)
        {
            this.Hide();
            SeperateClass sc = new SeperateClass();
            sc.addFrameManully();
            this.Show();
        }

        private void OnPreviewClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// PickBlockName returns an empty string when the pick is cancelled, so nothing is added in
        /// that case.
        /// </summary>
        private void OnPickBlockNameClick(object sender, EventArgs e)
        {
            this.Hide();
            string blockName = PickBlockName();
            if(blockName != string.Empty && blockName !="")
            {
                // Linear scan with exact, case-sensitive string equality, so "Frame" and "FRAME"
                // would both be listed, while a repeated pick of the same block adds nothing.
                bool listed = false;
                for (int i = 0; i < blockListView.Items.Count; i++) 
                {
                    if (blockListView.Items[i].Text == blockName)
                    {
                        listed = true;
                        break;
                    }
                }
                if(!listed)
                blockListView.Items.Add(blockName);   
            }
            this.Show();
        }
        /// <summary>
        /// Prompts for one block reference and returns the name of the block table record it points
        /// to. Any non-OK prompt status returns string.Empty. The transaction is only read from and
        /// is disposed without a commit.
        /// </summary>
        private string PickBlockName() {
            string blockName = string.Empty;
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction myT = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n请选择图框内图块：");
                // AutoCAD requires SetRejectMessage to be called before AddAllowedClass on
                // PromptEntityOptions, so these two lines must stay in this order.
                peo.SetRejectMessage("\n只能选择图块");
                // Passing false for exact match also accepts classes derived from BlockReference.
                peo.AddAllowedClass(typeof(BlockReference), false);
                Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    BlockReference brf = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                    BlockTableRecord newTable = (BlockTableRecord)(myT.GetObject(brf.BlockTableRecord, OpenMode.ForRead));
                    blockName = newTable.Name;
                }
            }
            return blockName;
        }

        private void OnClearFramesClick(object sender, EventArgs e)
        {
            blockListView.Items.Clear();
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
        }

        private void OnAddPrefixClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Prompts for a block reference, shows its block name in blockNameLabel, and fills
        /// attributeGrid with one row per attribute reference: the tag in the first cell and the
        /// matching definition's prompt in the second. If the pick is cancelled, the label and grid
        /// keep their previous contents. Rows follow the order of the reference's
        /// AttributeCollection, not the sorted order of the definitions.
        /// </summary>
        private void OnLoadAttributesClick(object sender, EventArgs e)
        {
            this.Hide();
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n请选择图框内图块：");
            peo.SetRejectMessage("\n只能选择图块");
            peo.AddAllowedClass(typeof(BlockReference), false);
            Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                using (Autodesk.AutoCAD.DatabaseServices.Transaction myT = db.TransactionManager.StartTransaction())
                {
                    BlockReference brf = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                    BlockTableRecord newTable = (BlockTableRecord)(myT.GetObject(brf.BlockTableRecord, OpenMode.ForRead));
                    blockNameLabel.Text = "所选动态图块名："+newTable.Name;
                    AttributeCollection attCol = brf.AttributeCollection;  //每种动态块都有的属性，用来获取属性值
                    // Old rows are cleared on every pick, so a block with no attributes leaves the
                    // grid empty.
                    attributeGrid.Rows.Clear();
                    // Maps each definition tag to its prompt. The default string comparer makes
                    // lookups case-sensitive.
                    SortedList<string, string> propertyDic = new SortedList<string, string>();
                    // Enumerating a BlockTableRecord yields the ids of all its entities. Those
                    // that are not attribute definitions come back null from the 'as' cast and are
                    // skipped.
                    foreach (ObjectId id in newTable)//每种动态块都有的属性，用来获取属性定义
                    {
                        AttributeDefinition attDef = myT.GetObject(id, OpenMode.ForRead) as  AttributeDefinition;
                        if (attDef != null)
                        {
                            // A tag that appears twice among the definitions keeps the last
                            // prompt.
                            propertyDic[attDef.Tag] = attDef.Prompt;
                        }
                    }
                    foreach (ObjectId id in attCol)
                    {
                        AttributeReference attRef = (AttributeReference)myT.GetObject(id, OpenMode.ForRead);
                        // Rows.Add() with no arguments appends an empty row and returns its index,
                        // which is then used to fill the cells.
                        int rowIndex = attributeGrid.Rows.Add();
                        DataGridViewRow row = attributeGrid.Rows[rowIndex];
                        row.Cells[0].Value = attRef.Tag;
                        // A reference may carry a tag that has no matching definition in the
                        // block's definition (e.g. after a redefinition); its prompt stays empty.
                        row.Cells[1].Value = propertyDic.TryGetValue(attRef.Tag, out string prompt) ? prompt : "";
                    }
                }
            }
            this.Show();
        }

        /// <summary>
        /// Asks for two corners of a reference frame, then loops picking text entities inside it.
        /// For each accepted text it asks for a box around it and stores that box as fractions of
        /// the frame. The loop ends as soon as any text, box-corner or frame prompt returns a
        /// non-OK status. A text whose box prompt is cancelled is dropped, because it is only added
        /// after both box corners succeed. State and grid are replaced only if at least one text
        /// was kept; otherwise the previous selection stays.
        /// </summary>
        private void OnSelectTextsClick(object sender, EventArgs e)
        {
            this.Hide();
            Autodesk.AutoCAD.Geometry.Point3d frameMin = new Autodesk.AutoCAD.Geometry.Point3d();
            Autodesk.AutoCAD.Geometry.Point3d frameMax =  new Autodesk.AutoCAD.Geometry.Point3d();
            List<recText> pickedTexts = new List<recText>();
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Used only for reading the picked entities; it is disposed without a commit.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction myT = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.EditorInput.PromptPointOptions ppo = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\n请选择参考图框左下角点：");
                Autodesk.AutoCAD.EditorInput.PromptPointResult ppr = ed.GetPoint(ppo);
                if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    Autodesk.AutoCAD.Geometry.Point3d pt = ppr.Value;
                    Autodesk.AutoCAD.EditorInput.PromptCornerOptions pco = new Autodesk.AutoCAD.EditorInput.PromptCornerOptions("\n请选择参考图框右上角点：", pt);
                    Autodesk.AutoCAD.EditorInput.PromptPointResult pcr = ed.GetCorner(pco);
                    if (pcr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt2 = pcr.Value;
                        // Whatever order the corners were picked in, frameMin takes the smaller
                        // X and Y and frameMax the larger, so frameMin is the lower-left corner and
                        // frameMax the upper-right. The Z of both is forced to 0.
                        frameMin = new Autodesk.AutoCAD.Geometry.Point3d(Math.Min(pt.X, pt2.X), Math.Min(pt.Y, pt2.Y), 0);
                        frameMax = new Autodesk.AutoCAD.Geometry.Point3d(Math.Max(pt.X, pt2.X), Math.Max(pt.Y, pt2.Y), 0);
                        // If both corners share an X or a Y, these are 0, and the fractions below
                        // become infinite or NaN under double division.
                        double refWidth = frameMax.X - frameMin.X;
                        double refHeight = frameMax.Y - frameMin.Y;
                        bool picking = true;
                        // Only MText and DBText may be picked; false also admits derived classes.
                        // The reject message is set before the allowed classes, as AutoCAD
                        // requires.
                        Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n选择需识别文字：");
                        peo.SetRejectMessage("\n只能选择文字");
                        peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText), false);
                        peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBText), false);
                        while (picking)
                        {
                            Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);
                            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                                // The test uses the point where the entity was picked, not the
                                // text's own geometry, and the frame edges count as inside. Picks
                                // outside only print a message and loop again.
                                if (per.PickedPoint.X > frameMax.X || per.PickedPoint.X < frameMin.X || per.PickedPoint.Y > frameMax.Y || per.PickedPoint.Y < frameMin.Y)
                                {
                                    ed.WriteMessage("\n选择文字在参考图框外");
                                    // The options are rebuilt with the normal prompt, so an
                                    // earlier duplicate prompt is not shown again.
                                    peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n选择需识别文字：");
                                    peo.SetRejectMessage("\n只能选择文字");
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText), false);
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBText), false);
                                    continue;
                                }
                                recText curText = new recText();
                                string txt = "";
                                if (ent is Autodesk.AutoCAD.DatabaseServices.MText)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.MText mText = (Autodesk.AutoCAD.DatabaseServices.MText)ent;
                                    // MText.Text returns the contents without formatting codes, so
                                    // the stored string is the visible text.
                                    txt = mText.Text;
                                }
                                else if (ent is Autodesk.AutoCAD.DatabaseServices.DBText)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.DBText dbText = (Autodesk.AutoCAD.DatabaseServices.DBText)ent;
                                    txt = dbText.TextString;
                                }
                                // Duplicates are judged by text content alone, so two different
                                // entities carrying the same string count as the same text.
                                bool duplicate = false;
                                for (int i = 0; i < pickedTexts.Count; i++)
                                {
                                    if (pickedTexts[i].textContent == txt)
                                    {
                                        duplicate = true;
                                        break;
                                    }
                                }
                                // A duplicate changes the prompt for the next pick and asks again
                                // without asking for a box.
                                if (duplicate)
                                {
                                    peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n重复文字，请重选：");
                                    peo.SetRejectMessage("\n只能选择文字");
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText), false);
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBText), false);
                                    continue;
                                }
                                else
                                {
                                    // A good pick restores the normal prompt after an earlier
                                    // duplicate.
                                    peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\n选择需识别文字：");
                                    peo.SetRejectMessage("\n只能选择文字");
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText), false);
                                    peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBText), false);
                                    // Content is stored before the box corners are asked for, but
                                    // curText only enters pickedTexts once both corners succeed.
                                    curText.textContent = txt;
                                    Autodesk.AutoCAD.EditorInput.PromptPointOptions ppo1 = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\n请选择识别文字框左下角点：");
                                    Autodesk.AutoCAD.EditorInput.PromptPointResult ppr1 = ed.GetPoint(ppo1);
                                    if (ppr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                    {
                                        Autodesk.AutoCAD.Geometry.Point3d boxFirst = ppr1.Value;
                                        Autodesk.AutoCAD.EditorInput.PromptCornerOptions pco1 = new Autodesk.AutoCAD.EditorInput.PromptCornerOptions("\n请选择识别文字框右上角点：", boxFirst);
                                        Autodesk.AutoCAD.EditorInput.PromptPointResult pcr1 = ed.GetCorner(pco1);
                                        if (pcr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        {
                                            Autodesk.AutoCAD.Geometry.Point3d boxSecond = pcr1.Value;
                                            // Box corners are normalized to lower-left and
                                            // upper-right in the same way as the frame, so the min
                                            // fractions are never larger than the max ones.
                                            Autodesk.AutoCAD.Geometry.Point3d boxMin = new Autodesk.AutoCAD.Geometry.Point3d(Math.Min(boxFirst.X, boxSecond.X), Math.Min(boxFirst.Y, boxSecond.Y), 0);
                                            Autodesk.AutoCAD.Geometry.Point3d boxMax = new Autodesk.AutoCAD.Geometry.Point3d(Math.Max(boxFirst.X, boxSecond.X), Math.Max(boxFirst.Y, boxSecond.Y), 0);
                                            // Fractions are measured from the frame's lower-left
                                            // corner. With a frame from (0,0) to (420,297) and a
                                            // box from (300,10) to (410,40), minScaleX = 300/420 ≈
                                            // 0.714, minScaleY = 10/297 ≈ 0.034, maxScaleX =
                                            // 410/420 ≈ 0.976 and maxScaleY = 40/297 ≈ 0.135. A
                                            // box reaching past the frame gives values below 0 or
                                            // above 1.
                                            curText.minScaleX = (boxMin.X - frameMin.X)/refWidth ;
                                            curText.minScaleY = (boxMin.Y - frameMin.Y) / refHeight;
                                            curText.maxScaleX = (boxMax.X - frameMin.X) / refWidth;
                                            curText.maxScaleY = (boxMax.Y - frameMin.Y) / refHeight;
                                            pickedTexts.Add(curText);

                                        }
                                        else
                                        {
                                            picking = false;
                                        }
                                    }
                                    else
                                    {
                                        picking = false;
                                    }
                                }
                            }
                            else
                            {
                                picking = false;
                            }
                        }
                    }
                }
            }
            // With no text kept, selectionMin, selectionMax, selectedTexts and textGrid all keep
            // their previous values.
            if (pickedTexts.Count > 0)
            {
                selectionMin = frameMin;
                selectionMax = frameMax;
                // The list is replaced, not merged, so texts from an earlier selection are
                // discarded.
                selectedTexts = pickedTexts;
                // The grid is rebuilt in list order, which keeps row i paired with
                // selectedTexts[i]. The cells get the content and then the four fractions as
                // unrounded doubles.
                textGrid.Rows.Clear();
                for (int i = 0; i < selectedTexts.Count; i++)
                {
                    recText curData = selectedTexts[i];
                    int rowIndex = textGrid.Rows.Add();
                    DataGridViewRow row = textGrid.Rows[rowIndex];
                    row.Cells[0].Value = curData.textContent;
                    row.Cells[1].Value = curData.minScaleX;
                    row.Cells[2].Value = curData.minScaleY;
                    row.Cells[3].Value = curData.maxScaleX;
                    row.Cells[4].Value = curData.maxScaleY;
                }
            }
        this.Show();
        }

        /// <summary>
        /// The field chosen in a row of textGrid names what that row's text cell fills.
        /// </summary>
        private void OnTextFieldChanged(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex below 0 is the header row. The row index goes straight into selectedTexts,
            // so it depends on the grid having been built from that list in the same order. A null
            // cell value leaves imeName null.
            if (e.RowIndex >= 0 && e.ColumnIndex == textFieldColumn.Index)
            {
                selectedTexts[e.RowIndex].imeName = (string)textGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            }
        }

    }
}
