/*
 * Plots a batch of drawings from inside AutoCAD through a Windows form. The constructor reads the
 * print_alpha/print_list/file entries of X_Print_Params.xml, in the user's application-data
 * folder, into the list view. It then fills the device combo from the active layout and restores
 * the last settings from print_alpha attributes in the same file. Picking a device sets it on the
 * active layout and refills the media combo. The print button opens each listed drawing that
 * exists, has PrintFile set media, rotation and scale and plot it to a file or device, then closes
 * and deletes the drawing. Finally it writes the settings back and closes the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace syteria
{
    /// <summary>
    /// All the work runs on the UI thread, so plotting, file deletion and the one-second pause
    /// before closing block the form until they finish.
    /// </summary>
    public class FormPrintAlpha : Form
    {
        /// <summary>
        /// Taken from the running AutoCAD in InitPlotConfig. cmbPlotConfigName_SelectedIndexChanged
        /// and button1_Click both use it, so it must be set before a device is first selected.
        /// </summary>
        private AcadApplication acadApp;
        /// <summary>
        /// Holds the settings file as LoadDwgFiles read it for the print list. button1_Click loads
        /// its own copy when saving the settings.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Full path of X_Print_Params.xml as built in LoadDwgFiles. InitPlotConfig and
        /// button1_Click rebuild the same path themselves.
        /// </summary>
        private string _fileName;
        private string _config;
        /// <summary>
        /// Media name saved under canonical_config. InitPlotConfig sets it before it selects the
        /// saved device, so cmbPlotConfigName_SelectedIndexChanged can reselect that media when it
        /// refills the list. While it is empty, only the first media item is preselected.
        /// </summary>
        private string _canonicalConfig;
        /// <summary>
        /// Counts how often each file_path value has appeared while the list is filled.
        /// LoadDwgFiles uses the counts to build distinct output names.
        /// </summary>
        private SortedList<string, int> _nameList;
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private GroupBox gbReference;
        private TextBox txtFolder;
        private Label label4;
        private Button button2;
        private RadioButton radQuickMode;
        private RadioButton radAutoOrientation;
        private TextBox txtPageRange;
        private Label label3;
        private ComboBox cmbCanonicalMediaName;
        private Label label2;
        private ComboBox cmbPlotConfigName;
        private Label label1;
        private Button button1;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label label5;
        private RadioButton radHorizontal;
        private CheckBox checkAutoRotate;

        /// <summary>
        /// The order matters here. InitializeComponent creates the controls and wires
        /// cmbPlotConfigName's change handler, and LoadDwgFiles fills the list. InitPlotConfig then
        /// sets acadApp before it selects a device, and that selection runs the handler.
        /// </summary>
        public FormPrintAlpha()
        {
            this._config = "";
            this._canonicalConfig = "";
            this._fileName = "";
            this._nameList = new SortedList<string, int>();
            this.InitializeComponent();
            this.LoadDwgFiles();
            this.InitPlotConfig();
        }

        /// <summary>
        /// Wired to Load in InitializeComponent but does nothing; all setup happens in the
        /// constructor.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the device combo from the active drawing's active layout, then restores the saved
        /// device, media, mode, copies and folder. Any exception ends the method silently and
        /// leaves the remaining settings at their defaults. A missing attribute throws, because
        /// Attributes[name] is null then.
        /// </summary>
        private void InitPlotConfig()
        {
            try
            {
                this.acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
                AcadLayout activeLayout = this.acadApp.ActiveDocument.ActiveLayout;
                string[] deviceNames = (string[]) activeLayout.GetPlotDeviceNames();
                this.cmbPlotConfigName.Items.Clear();
                foreach (string str in deviceNames)
                    this.cmbPlotConfigName.Items.Add(str);
                // Selecting the first device runs cmbPlotConfigName_SelectedIndexChanged right
                // away, while _canonicalConfig is still empty, so the media combo starts at its
                // first item. With no devices this assignment throws, and the catch skips the
                // saved settings.
                this.cmbPlotConfigName.SelectedIndex = 0;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string path = folderPath + "\\如来矢量出图\\X_Print_Params.xml";
                if (System.IO.File.Exists(path))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(path);
                    XmlNode selectSingleNode = xmlDocument.SelectSingleNode("print_alpha");
                    if (selectSingleNode != null)
                    {
                        string attribute1 = selectSingleNode.Attributes["plot_config_name"].Value;
                        // Read before the device loop. When the saved device is not the first one,
                        // the handler run by the new selection can then match this media name in
                        // the refilled list.
                        this._canonicalConfig = selectSingleNode.Attributes["canonical_config"].Value;
                        if (attribute1 != null && attribute1 != "")
                        {
                            // Exact match on the stored device name. If nothing matches, the first
                            // device stays selected.
                            for (int index = 0; index < this.cmbPlotConfigName.Items.Count; ++index)
                            {
                                if (this.cmbPlotConfigName.Items[index].Equals(attribute1))
                                {
                                    this.cmbPlotConfigName.SelectedIndex = index;
                                    break;
                                }
                            }
                        }
                        // auto_flag holds the caption of the checked radio: radAutoOrientation's
                        // or radQuickMode's text, and any other value means radHorizontal
                        // (button1_Click writes A0L0 for it). Checking either of the first two
                        // unchecks radHorizontal, whose handler then shows the media combo.
                        if (selectSingleNode.Attributes["auto_flag"].Value == "横放")
                        {
                            this.radAutoOrientation.Checked = true;
                            // Setting Text puts the saved name into the editable combo even when
                            // the refilled list does not contain it.
                            this.cmbCanonicalMediaName.Text = this._canonicalConfig;
                        }
                        else if (selectSingleNode.Attributes["auto_flag"].Value == "竖放")
                        {
                            this.radQuickMode.Checked = true;
                            this.cmbCanonicalMediaName.Text = this._canonicalConfig;
                        }
                        else
                            this.radHorizontal.Checked = true;
                        // page_range fills the copies box, and folder fills the read-only folder
                        // box.
                        this.txtPageRange.Text = selectSingleNode.Attributes["page_range"].Value;
                        this.txtFolder.Text = selectSingleNode.Attributes["folder"].Value;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads each file element of the settings file into one row. Sub-items are, in order: the
        /// row number from 1, file_name, an empty status for button1_Click to fill,
        /// layout_tab_name, the de-duplicated file_path used as the output name, and config_name.
        /// Only three columns exist, so just the number, file name and status show; button1_Click
        /// reads the hidden sub-items by index. A missing file leaves the list empty. A missing
        /// attribute stops at that row and keeps the rows already added.
        /// </summary>
        private void LoadDwgFiles()
        {
            this.listView1.Items.Clear();
            try
            {
                this._fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                this._fileName = this._fileName + "\\如来矢量出图\\X_Print_Params.xml";
                this.xmlDoc = new XmlDocument();
                this.xmlDoc.XmlResolver = null;
                if (System.IO.File.Exists(this._fileName))
                    this.xmlDoc.Load(this._fileName);
                else
                    return;
                XmlNodeList xmlNodeList = this.xmlDoc.SelectNodes("print_alpha/print_list/file");
                int num = 1;
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    ListViewItem listViewItem = this.listView1.Items.Add(num.ToString());
                    listViewItem.SubItems.Add(xmlNode.Attributes["file_name"].Value);
                    listViewItem.SubItems.Add("");
                    listViewItem.SubItems.Add(xmlNode.Attributes["layout_tab_name"].Value);
                    string str = xmlNode.Attributes["file_path"].Value;
                    // Duplicate file paths get a running suffix so each row keeps a distinct
                    // output name. Three entries "x" become "x", "x_2" and "x_3": the first is
                    // stored with count 1, and each repeat bumps the count before using it.
                    if (this._nameList.ContainsKey(str))
                    {
                        this._nameList[str] = this._nameList[str] + 1;
                        str = str + "_" + this._nameList[str];
                    }
                    else
                        this._nameList.Add(str, 1);
                    listViewItem.SubItems.Add(str);
                    listViewItem.SubItems.Add(xmlNode.Attributes["config_name"].Value);
                    ++num;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets up the active layout of an opened drawing and plots it. It returns the PlotToFile
        /// or PlotToDevice result, or false on any exception. path is the output folder (empty
        /// means plot to the device), count is the number of copies, and output_type is the base
        /// file name. The mode radios, checkAutoRotate, the device type and the ClassPrint results
        /// choose the media and PlotRotation. Scale, centring and extents are the same in every
        /// mode.
        /// </summary>
        private bool PrintFile(AcadDocument dwg, string path, int count, string output_type)
        {
            bool flag;
            try
            {
                // Stays the document's name unless a file output path replaces it, and only the
                // replaced value is passed on.
                string fileName = dwg.FullName;
                // Leaves paper space for model space first; TILEMODE 0 then turns to the layout
                // before ZoomExtents.
                if (dwg.ActiveSpace == AcActiveSpace.acPaperSpace)
                {
                    dwg.MSpace = true;
                    dwg.ActiveSpace = AcActiveSpace.acModelSpace;
                }
                dwg.SetVariable("TILEMODE", 0);
                dwg.Application.ZoomExtents();
                // The device is set before the media list is read, so the list belongs to that
                // device.
                dwg.ActiveLayout.ConfigName = this.cmbPlotConfigName.Text;
                string[] canonicalMediaNames = (string[]) dwg.ActiveLayout.GetCanonicalMediaNames();
                bool mediaFound = false;
                string upper = this.cmbPlotConfigName.Text.Trim().ToUpper();
                // This flag from ClassPrint.IsHorizontal drives every radHorizontal branch below.
                bool drawingHorizontal = ClassPrint.IsHorizontal();
                if (this.radHorizontal.Checked)
                {
                    // radHorizontal mode with a file-type device. JPEG_Config counts here but not
                    // in cmbPlotConfigName_SelectedIndexChanged or button1_Click. A device matched
                    // only by JPEG_Config therefore gets its folder cleared and plots through
                    // PlotToDevice.
                    if (upper.Contains(X_Config.PDF_Config) || upper.Contains(X_Config.DWF_Config) || (upper.Contains(X_Config.JPEG_Config) || upper.Contains(X_Config.PNG_Config)))
                    {
                        // With checkAutoRotate, the combo's media is used as it stands. Rotation
                        // is 0° when drawingHorizontal and ClassPrint.SizeHorizontal agree and
                        // 270° when they differ. For example, a horizontal drawing on
                        // non-horizontal media gets 270°, and a non-horizontal drawing on
                        // non-horizontal media gets 0°.
                        if (this.checkAutoRotate.Checked)
                        {
                            dwg.ActiveLayout.CanonicalMediaName = this.cmbCanonicalMediaName.Text;
                            bool mediaHorizontal = ClassPrint.SizeHorizontal(this.cmbCanonicalMediaName.Text);
                            if (drawingHorizontal)
                            {
                                if (mediaHorizontal)
                                    dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                                else
                                    dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                            }
                            else if (mediaHorizontal)
                                dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                            else
                                dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                        }
                        else
                        {
                            // Without checkAutoRotate, the media is searched by name: ISO_A4 when
                            // drawingHorizontal is set, otherwise ISO_A3.
                            bool fallbackA3 = false;
                            string wantedSize = "ISO_A4";
                            if (!drawingHorizontal)
                                wantedSize = "ISO_A3";
                            foreach (string mediaName in canonicalMediaNames)
                            {
                                // Both sizes skip a name that holds both 横 and 竖 with 横 first. A
                                // name with 竖 first, or with only one of the two characters, is
                                // taken, and the first accepted match wins.
                                if (mediaName.Contains(wantedSize))
                                {
                                    if (wantedSize == "ISO_A4")
                                    {
                                        if (mediaName.Contains("竖") && mediaName.Contains("横") && mediaName.IndexOf("横") < mediaName.IndexOf("竖"))
                                            continue;
                                    }
                                    else if (wantedSize == "ISO_A3" && mediaName.Contains("竖") && mediaName.Contains("横") && mediaName.IndexOf("横") < mediaName.IndexOf("竖"))
                                        continue;
                                    dwg.ActiveLayout.CanonicalMediaName = mediaName;
                                    mediaFound = true;
                                    break;
                                }
                            }
                            // The fallback applies only when drawingHorizontal is set, because the
                            // & needs both operands true. It takes the first ISO_A3 name and plots
                            // it at 270°. With no match at all, the layout's media is left as it
                            // was and rotation is 0°.
                            if (!mediaFound)
                            {
                                foreach (string mediaName in canonicalMediaNames)
                                {
                                    if (mediaName.Contains("ISO_A3") & drawingHorizontal)
                                    {
                                        fallbackA3 = true;
                                        dwg.ActiveLayout.CanonicalMediaName = mediaName;
                                        break;
                                    }
                                }
                            }
                            if (fallbackA3)
                                dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                            else
                                dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                        }
                    }
                    else if (this.checkAutoRotate.Checked)
                    {
                        dwg.ActiveLayout.CanonicalMediaName = this.cmbCanonicalMediaName.Text;
                        if (drawingHorizontal)
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                        else
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                    }
                    else
                    {
                        // The same size search as above, but without the 横/竖 check. Here the
                        // ISO_A3 fallback does not change the rotation, which again is 270° only
                        // when drawingHorizontal is set.
                        string wantedSize = "ISO_A4";
                        if (!drawingHorizontal)
                            wantedSize = "ISO_A3";
                        foreach (string mediaName in canonicalMediaNames)
                        {
                            if (mediaName.Contains(wantedSize))
                            {
                                dwg.ActiveLayout.CanonicalMediaName = mediaName;
                                mediaFound = true;
                                break;
                            }
                        }
                        if (!mediaFound)
                        {
                            foreach (string mediaName in canonicalMediaNames)
                            {
                                if (mediaName.Contains("ISO_A3") & drawingHorizontal)
                                {
                                    dwg.ActiveLayout.CanonicalMediaName = mediaName;
                                    break;
                                }
                            }
                        }
                        if (drawingHorizontal)
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                        else
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                    }
                }
                else
                {
                    // radQuickMode or radAutoOrientation: the combo's media is always used, and
                    // flag2 is derived from the order of characters in its name. IndexOf gives -1
                    // for a missing character, so an ISO_A4 name with only 横 yields true (k > -1),
                    // and one with neither character yields false (-1 > -1). ISO_A3 uses the
                    // reverse order, and any other name keeps true. When a name contains both
                    // sizes, ISO_A4 is tested first.
                    dwg.ActiveLayout.CanonicalMediaName = this.cmbCanonicalMediaName.Text;
                    string canonicalMediaName = this.cmbCanonicalMediaName.Text;
                    bool flag2 = true;
                    if (canonicalMediaName.Contains("ISO_A4"))
                    {
                        flag2 = false;
                        if (canonicalMediaName.IndexOf("横") > canonicalMediaName.IndexOf("竖"))
                            flag2 = true;
                    }
                    else if (canonicalMediaName.Contains("ISO_A3"))
                    {
                        flag2 = false;
                        if (canonicalMediaName.IndexOf("竖") > canonicalMediaName.IndexOf("横"))
                            flag2 = true;
                    }
                    // The two modes map flag2 to opposite rotations: true gives 0° under
                    // radQuickMode and 270° under radAutoOrientation.
                    if (this.radQuickMode.Checked)
                    {
                        if (flag2)
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                        else
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                    }
                    else if (this.radAutoOrientation.Checked)
                    {
                        if (flag2)
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac270degrees;
                        else
                            dwg.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;
                    }
                }
                // Every mode ends with the same plot setup: no plot styles, centred on the sheet,
                // drawing extents, scaled to fit.
                dwg.ActiveLayout.PlotWithPlotStyles = false;
                dwg.ActiveLayout.CenterPlot = true;
                dwg.ActiveLayout.PlotType = AcPlotType.acExtents;
                dwg.ActiveLayout.UseStandardScale = true;
                dwg.ActiveLayout.StandardScale = AcPlotScale.acScaleToFit;
                // A style sheet that cannot be applied is ignored, so plotting still goes on.
                try
                {
                    dwg.ActiveLayout.StyleSheet = X_Config.StyleSheet;
                }
                catch
                {
                }
                // Quiet error mode keeps plot errors from prompting during the batch. count
                // applies to both file and device output.
                dwg.Plot.QuietErrorMode = true;
                dwg.Plot.NumberOfCopies = count;
                dwg.ActiveLayout.RefreshPlotDeviceInfo();
                // path is empty for printer devices because button1_Click clears txtFolder for
                // them.
                if (path != "")
                {
                    // PDF_Config is tested first, so a device name that also contains PNG_Config or
                    // DWF_Config still gets a .pdf. output_type is the de-duplicated sub-item 4
                    // and names the file inside path.
                    if (this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PDF_Config))
                    {
                        fileName = path + "\\" + output_type + ".pdf";
                        flag = dwg.Plot.PlotToFile(fileName, this.cmbPlotConfigName.Text);
                    }
                    else if (this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PNG_Config))
                    {
                        fileName = path + "\\" + output_type + ".png";
                        flag = dwg.Plot.PlotToFile(fileName, this.cmbPlotConfigName.Text);
                    }
                    else if (this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.DWF_Config))
                    {
                        fileName = path + "\\" + output_type + ".dwf";
                        flag = dwg.Plot.PlotToFile(fileName, this.cmbPlotConfigName.Text);
                    }
                    else
                        flag = dwg.Plot.PlotToDevice(this.cmbPlotConfigName.Text);
                }
                else
                    flag = dwg.Plot.PlotToDevice(this.cmbPlotConfigName.Text);
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// The chosen folder becomes the output path, and cancelling keeps the old one. txtFolder
        /// is read-only, so this dialog and the saved setting are the only sources of its text.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                this.txtFolder.Text = this.folderBrowserDialog1.SelectedPath;
        }

        /// <summary>
        /// Validates the input, plots every listed drawing that exists, saves the settings, then
        /// closes the form after a one-second pause. An exception in the loop or the save shows its
        /// message and keeps the form open, and drawings already plotted stay deleted.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int copies = 1;
            // The file-output devices (the ones cmbPlotConfigName_SelectedIndexChanged shows the
            // folder for) keep the output folder and skip the copy count, so their plots use one
            // copy. For every other device the folder is cleared, which makes PrintFile call
            // PlotToDevice.
            if (this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PDF_Config) || this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PNG_Config) || this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.DWF_Config))
            {
                if (this.txtFolder.Text == "")
                {
                    MessageBox.Show("输出成矢量图，需要指定输出目录。");
                    return;
                }
            }
            else
            {
                this.txtFolder.Text = "";
                // Any integer passes, including 0 or negative values; only text that is not a
                // number is refused.
                if (!int.TryParse(this.txtPageRange.Text, out copies))
                {
                    MessageBox.Show("输出范围值错误。");
                    return;
                }
            }
            try
            {
                for (int index = 0; index < this.listView1.Items.Count; ++index)
                {
                    ListViewItem listViewItem = this.listView1.Items[index];
                    // The drawing path joins config_name (sub-item 5) with layout_tab_name
                    // (sub-item 3) as LoadDwgFiles stored them. If that path does not exist, the
                    // row is skipped and its status stays empty.
                    string path = listViewItem.SubItems[5].Text + "\\" + listViewItem.SubItems[3].Text;
                    if (System.IO.File.Exists(path))
                    {
                        // The drawing is opened read-only (second argument) and closed below
                        // without saving, so layout changes never reach it. The source file is
                        // deleted after closing whether or not PrintFile succeeded. A drawing that
                        // cannot be opened is reported and kept, and the next row goes on.
                        AcadDocument dwg;
                        try
                        {
                            dwg = this.acadApp.Documents.Open(path, true, Type.Missing);
                        }
                        catch
                        {
                            MessageBox.Show("图纸打开失败：" + path);
                            continue;
                        }
                        // Sub-item 4 is the de-duplicated output name. Sub-item 2 gets the success
                        // text only when PrintFile returns true; otherwise it stays empty.
                        if (this.PrintFile(dwg, this.txtFolder.Text, copies, listViewItem.SubItems[4].Text))
                            listViewItem.SubItems[2].Text = "成功";
                        dwg.Close(false, Type.Missing);
                        System.IO.File.Delete(path);
                    }
                }
                // Settings are saved only when the file and its print_alpha element exist. Each
                // attribute is overwritten, so every one must already be present.
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string path1 = folderPath + "\\如来矢量出图\\X_Print_Params.xml";
                if (System.IO.File.Exists(path1))
                {
                    XmlDocument xmlDocument1 = new XmlDocument();
                    xmlDocument1.XmlResolver = null;
                    xmlDocument1.Load(path1);
                    XmlNode selectSingleNode = xmlDocument1.SelectSingleNode("print_alpha");
                    if (selectSingleNode != null)
                    {
                        // The combo boxes' texts are saved, the device and media PrintFile used
                        // (also when typed, with no item selected). The media combo is read only
                        // for radAutoOrientation or radQuickMode.
                        selectSingleNode.Attributes["plot_config_name"].Value = this.cmbPlotConfigName.Text;
                        if (this.radAutoOrientation.Checked)
                        {
                            selectSingleNode.Attributes["auto_flag"].Value = "横放";
                            selectSingleNode.Attributes["canonical_config"].Value = this.cmbCanonicalMediaName.Text;
                        }
                        else if (this.radQuickMode.Checked)
                        {
                            selectSingleNode.Attributes["auto_flag"].Value = "竖放";
                            selectSingleNode.Attributes["canonical_config"].Value = this.cmbCanonicalMediaName.Text;
                        }
                        else
                            selectSingleNode.Attributes["auto_flag"].Value = "A0L0";
                        selectSingleNode.Attributes["page_range"].Value = this.txtPageRange.Text;
                        // For printer devices txtFolder was cleared above, so an empty folder is
                        // stored.
                        selectSingleNode.Attributes["folder"].Value = this.txtFolder.Text;
                        xmlDocument1.Save(path1);
                    }
                    // The list tab is shown only when the settings file exists.
                    this.tabControl1.SelectedIndex = 1;
                }
                // The message goes to the command line of AutoCAD's active document. The
                // one-second sleep then blocks the form before Close.
                Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                editor.WriteMessage("\n打印完成！窗口即将关闭...\n");
                Thread.Sleep(1000);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("打印出错：" + ex.Message);
            }
        }

        /// <summary>
        /// Sets the chosen device on the active drawing's active layout, which changes that open
        /// drawing. It then refills the media combo with the device's names that contain A3, A4 or
        /// A1; the ISO_ tests are already covered by these. The first item is selected, then the
        /// saved media if it is present exactly. File-type devices show the folder controls and
        /// disable the copies box, using the same test as button1_Click.
        /// </summary>
        private void cmbPlotConfigName_SelectedIndexChanged(object sender, EventArgs e)
        {
            AcadLayout activeLayout = this.acadApp.ActiveDocument.ActiveLayout;
            activeLayout.ConfigName = this.cmbPlotConfigName.Items[this.cmbPlotConfigName.SelectedIndex].ToString();
            string[] mediaNames = (string[]) activeLayout.GetCanonicalMediaNames();
            this.cmbCanonicalMediaName.Items.Clear();
            foreach (string str in mediaNames)
            {
                if (str.Contains("A3") || str.Contains("A4") || (str.Contains("A1") || str.Contains("ISO_A4")) || str.Contains("ISO_A3"))
                    this.cmbCanonicalMediaName.Items.Add(str);
            }
            if (this.cmbCanonicalMediaName.Items.Count > 0)
                this.cmbCanonicalMediaName.SelectedIndex = 0;
            if (this._canonicalConfig != "")
            {
                for (int index = 0; index < this.cmbCanonicalMediaName.Items.Count; ++index)
                {
                    if (this.cmbCanonicalMediaName.Items[index].Equals(this._canonicalConfig))
                    {
                        this.cmbCanonicalMediaName.SelectedIndex = index;
                        break;
                    }
                }
            }
            if (this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PDF_Config) || this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.PNG_Config) || this.cmbPlotConfigName.Text.Trim().ToUpper().Contains(X_Config.DWF_Config))
            {
                this.label4.Visible = true;
                this.txtFolder.Visible = true;
                this.button2.Visible = true;
                this.txtPageRange.Enabled = false;
            }
            else
            {
                this.label4.Visible = false;
                this.txtFolder.Visible = false;
                this.button2.Visible = false;
                this.txtPageRange.Enabled = true;
            }
        }

        /// <summary>
        /// radHorizontal shows its hint label and checkAutoRotate and hides the media combo; the
        /// other two modes show the combo and hide checkAutoRotate. Returning to radHorizontal
        /// hides the combo even when checkAutoRotate is checked, though PrintFile still reads the
        /// combo's text then.
        /// </summary>
        private void radHorizontal_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radHorizontal.Checked)
            {
                this.label5.Visible = true;
                this.label2.Visible = false;
                this.cmbCanonicalMediaName.Visible = false;
                this.checkAutoRotate.Visible = true;
            }
            else
            {
                this.label5.Visible = false;
                this.label2.Visible = true;
                this.cmbCanonicalMediaName.Visible = true;
                this.checkAutoRotate.Visible = false;
            }
        }

        /// <summary>
        /// The media combo appears with checkAutoRotate because only those radHorizontal branches
        /// of PrintFile read it.
        /// </summary>
        private void checkAutoRotate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkAutoRotate.Checked)
            {
                this.label2.Visible = true;
                this.cmbCanonicalMediaName.Visible = true;
            }
            else
            {
                this.label2.Visible = false;
                this.cmbCanonicalMediaName.Visible = false;
            }
        }

        /// <summary>
        /// Disposes the designer components only on an explicit Dispose, then lets Form release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. radHorizontal.Checked is set before its handler is attached, so the
        /// handler does not run here, and the initial Visible flags (media combo, label2 and folder
        /// controls hidden) already match the radHorizontal state. cmbPlotConfigName's handler is
        /// attached here, so the selections made later in InitPlotConfig run it. The list view
        /// defines three columns.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (FormPrintAlpha));
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.button1 = new Button();
            this.gbReference = new GroupBox();
            this.checkAutoRotate = new CheckBox();
            this.radHorizontal = new RadioButton();
            this.label5 = new Label();
            this.txtPageRange = new TextBox();
            this.label3 = new Label();
            this.button2 = new Button();
            this.radAutoOrientation = new RadioButton();
            this.radQuickMode = new RadioButton();
            this.txtFolder = new TextBox();
            this.label4 = new Label();
            this.cmbCanonicalMediaName = new ComboBox();
            this.label2 = new Label();
            this.cmbPlotConfigName = new ComboBox();
            this.label1 = new Label();
            this.tabPage2 = new TabPage();
            this.listView1 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.gbReference.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            this.tabControl1.Controls.Add((Control) this.tabPage1);
            this.tabControl1.Controls.Add((Control) this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(500, 292);
            this.tabControl1.TabIndex = 0;
            this.tabPage1.Controls.Add((Control) this.button1);
            this.tabPage1.Controls.Add((Control) this.gbReference);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(492, 266);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "如来矢量出图examples";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.button1.Location = new Point(196, 223);
            this.button1.Name = "button1";
            this.button1.Size = new Size(86, 27);
            this.button1.TabIndex = 2;
            this.button1.Text = "JUST Print！";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.gbReference.Controls.Add((Control) this.checkAutoRotate);
            this.gbReference.Controls.Add((Control) this.radHorizontal);
            this.gbReference.Controls.Add((Control) this.label5);
            this.gbReference.Controls.Add((Control) this.txtPageRange);
            this.gbReference.Controls.Add((Control) this.label3);
            this.gbReference.Controls.Add((Control) this.button2);
            this.gbReference.Controls.Add((Control) this.radAutoOrientation);
            this.gbReference.Controls.Add((Control) this.radQuickMode);
            this.gbReference.Controls.Add((Control) this.txtFolder);
            this.gbReference.Controls.Add((Control) this.label4);
            this.gbReference.Controls.Add((Control) this.cmbCanonicalMediaName);
            this.gbReference.Controls.Add((Control) this.label2);
            this.gbReference.Controls.Add((Control) this.cmbPlotConfigName);
            this.gbReference.Controls.Add((Control) this.label1);
            this.gbReference.Location = new Point(3, 6);
            this.gbReference.Name = "gbReference";
            this.gbReference.Size = new Size(483, 199);
            this.gbReference.TabIndex = 1;
            this.gbReference.TabStop = false;
            this.checkAutoRotate.AutoSize = true;
            this.checkAutoRotate.Location = new Point(9, 150);
            this.checkAutoRotate.Name = "checkAutoRotate";
            this.checkAutoRotate.Size = new Size(96, 16);
            this.checkAutoRotate.TabIndex = 14;
            this.checkAutoRotate.Text = "不旋转，按图框尺寸";
            this.checkAutoRotate.UseVisualStyleBackColor = true;
            this.checkAutoRotate.CheckedChanged += new EventHandler(this.checkAutoRotate_CheckedChanged);
            this.radHorizontal.AutoSize = true;
            this.radHorizontal.Checked = true;
            this.radHorizontal.Location = new Point(9, 126);
            this.radHorizontal.Name = "radHorizontal";
            this.radHorizontal.Size = new Size(71, 16);
            this.radHorizontal.TabIndex = 13;
            this.radHorizontal.TabStop = true;
            this.radHorizontal.Text = "横幅自动判断";
            this.radHorizontal.UseVisualStyleBackColor = true;
            this.radHorizontal.CheckedChanged += new EventHandler(this.radHorizontal_CheckedChanged);
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.Black;
            this.label5.Location = new Point(191, 128);
            this.label5.Name = "label5";
            this.label5.Size = new Size(125, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "↓左侧选光栅化图形时用";
            this.txtPageRange.Location = new Point(68, 172);
            this.txtPageRange.Name = "txtPageRange";
            this.txtPageRange.Size = new Size(29, 21);
            this.txtPageRange.TabIndex = 10;
            this.txtPageRange.Text = "1";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 177);
            this.label3.Name = "label3";
            this.label3.Size = new Size(59, 12);
            this.label3.TabIndex = 9;
            this.label3.Text = "打印份数：";
            this.button2.Location = new Point(433, 96);
            this.button2.Name = "button2";
            this.button2.Size = new Size(41, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "浏览";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Visible = false;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.radAutoOrientation.AutoSize = true;
            this.radAutoOrientation.Location = new Point(139, 126);
            this.radAutoOrientation.Name = "radAutoOrientation";
            this.radAutoOrientation.Size = new Size(47, 16);
            this.radAutoOrientation.TabIndex = 7;
            this.radAutoOrientation.Text = "横放";
            this.radAutoOrientation.UseVisualStyleBackColor = true;
            this.radQuickMode.AutoSize = true;
            this.radQuickMode.Location = new Point(86, 126);
            this.radQuickMode.Name = "radQuickMode";
            this.radQuickMode.Size = new Size(47, 16);
            this.radQuickMode.TabIndex = 6;
            this.radQuickMode.Text = "竖放";
            this.radQuickMode.UseVisualStyleBackColor = true;
            this.txtFolder.Location = new Point(103, 99);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.ReadOnly = true;
            this.txtFolder.Size = new Size(318, 21);
            this.txtFolder.TabIndex = 5;
            this.txtFolder.Visible = false;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(19, 104);
            this.label4.Name = "label4";
            this.label4.Size = new Size(77, 12);
            this.label4.TabIndex = 4;
            this.label4.Text = "矢量输出路径";
            this.label4.Visible = false;
            this.cmbCanonicalMediaName.FormattingEnabled = true;
            this.cmbCanonicalMediaName.Location = new Point(103, 60);
            this.cmbCanonicalMediaName.Name = "cmbCanonicalMediaName";
            this.cmbCanonicalMediaName.Size = new Size(354, 20);
            this.cmbCanonicalMediaName.TabIndex = 3;
            this.cmbCanonicalMediaName.Visible = false;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 63);
            this.label2.Name = "label2";
            this.label2.Size = new Size(77, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "打印图纸尺寸";
            this.label2.Visible = false;
            this.cmbPlotConfigName.FormattingEnabled = true;
            this.cmbPlotConfigName.Location = new Point(103, 25);
            this.cmbPlotConfigName.Name = "cmbPlotConfigName";
            this.cmbPlotConfigName.Size = new Size(247, 20);
            this.cmbPlotConfigName.TabIndex = 1;
            this.cmbPlotConfigName.SelectedIndexChanged += new EventHandler(this.cmbPlotConfigName_SelectedIndexChanged);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(32, 28);
            this.label1.Name = "label1";
            this.label1.Size = new Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "选择打印机";
            this.tabPage2.Controls.Add((Control) this.listView1);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(492, 266);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "打印列表";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.listView1.Columns.AddRange(new ColumnHeader[3]
            {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3
            });
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.Location = new Point(3, 3);
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(486, 260);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.columnHeader1.Text = "序号";
            this.columnHeader2.Text = "文件名";
            this.columnHeader2.Width = 285;
            this.columnHeader3.Text = "打印状态";
            this.columnHeader3.Width = 74;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(500, 292);
            this.Controls.Add((Control) this.tabControl1);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.Name = "如来矢量出图examples";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "如来矢量出图examples";
            this.TopMost = true;
            this.Load += new EventHandler(this.Form1_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.gbReference.ResumeLayout(false);
            this.gbReference.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
