/*
 * Exercises the batch plotting form FormSepPrint and the static ClassPrint helpers with xUnit.
 * Each test writes a drawing as text and opens it, then calls private handlers and methods through
 * reflection. Plot and preview records go to the file named by ACAD_SPOOL, set in the constructor,
 * or to the target files a run names. Spooled reads and deletes the spool, so each check sees only
 * the records since the last one, and Field pulls "name: value" lines out of a record. Message
 * boxes are closed by a timer and their texts gathered in messages, while console alerts are
 * captured separately. Dispose closes every document and removes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using syteria;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolriRix.Tests
{
    /// <summary>
    /// FormSepPrint built as its command builds it after a sign-in, on drawings in the
    /// stand-in's format, through its own handlers; ClassPrint.Plot and the rules behind them.
    /// </summary>
    public class SepPrintTests : IDisposable
    {
        /// <summary>
        /// Reflection flags for instance members, public or private.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Device names as listed in ComboTarget: a PDF file device and the system printer.
        /// </summary>
        const string Pdf = "DWG To PDF.pc3", Printer = "Default Windows System Printer.pc3";
        readonly string dir = Path.Combine(Path.GetTempPath(), "sepprint-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Spool file inside the test folder; the constructor points ACAD_SPOOL at it.
        /// </summary>
        readonly string spool;
        /// <summary>
        /// Texts of the message boxes closed by Dismissing, in the order shown, accumulated over
        /// the whole test.
        /// </summary>
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// The form built by the latest Open; Get, Click, Frames_ and Dispose all act on it.
        /// </summary>
        FormSepPrint form;

        // An A3 title block (attributes 图号, 图名) and a block TB; frames of each kind.
        const string Frames = @"BLOCK A3-TITLE
LWPOLYLINE 1 closed 0,0 420,0 420,297 0,297
ATTDEF 2 图号 330,20 3.5 ""图号"" """"
ATTDEF 3 图名 330,10 3.5 ""图纸名称"" """"
ENDBLOCK
BLOCK TB
LWPOLYLINE 4 closed 0,0 210,0 210,297 0,297
ENDBLOCK
INSERT 10 A3-TITLE 0,0
ATTRIB 11 图号 ""A-001""
ATTRIB 12 图名 ""一层平面""
INSERT 20 TB 1000,0
LWPOLYLINE 30 closed 2000,0 2420,0 2420,297 2000,297
LWPOLYLINE 31 closed 10,100 100,100 100,200 10,200
LINE 40 3000,0 3420,0
LINE 41 3420,0 3420,297
LINE 42 3420,297 3000,297
LINE 43 3000,297 3000,0
";

        // Two A3 title blocks: a landscape one and one turned to portrait, each with a text inside.
        const string TwoFrames = @"BLOCK A3-TITLE
LWPOLYLINE 1 closed 0,0 420,0 420,297 0,297
ATTDEF 2 图号 330,20 3.5 ""图号"" """"
ATTDEF 3 图名 330,10 3.5 ""图纸名称"" """"
ENDBLOCK
INSERT 10 A3-TITLE 0,0
ATTRIB 11 图号 ""A-001""
ATTRIB 12 图名 ""一层平面""
TEXT 13 340,40 5 ""一号楼""
INSERT 20 A3-TITLE 800,0 rot=90
ATTRIB 21 图号 ""A-002""
ATTRIB 22 图名 ""二层平面""
MTEXT 23 600,380 5 ""二号楼""
";

        // A row of A3 frames, each with its number (TEXT) and name (MTEXT) in title cells at the right and a note at the left.
        static string Sheets(int count) => string.Concat(Enumerable.Range(1, count).Select(n => $@"LWPOLYLINE {n}0 closed {500 * n - 500},0 {500 * n - 80},0 {500 * n - 80},297 {500 * n - 500},297
TEXT {n}1 {500 * n - 160},30 5 ""A-0{n}""
MTEXT {n}2 {500 * n - 160},8 5 ""{n}层""
TEXT {n}3 {500 * n - 480},30 5 ""备注{n}""
"));

        public SepPrintTests()
        {
            Directory.CreateDirectory(dir);
            spool = Path.Combine(dir, "spool.txt");
            // Plot and preview records are appended to this file, which Spooled reads.
            Environment.SetEnvironmentVariable("ACAD_SPOOL", spool);
        }

        public void Dispose()
        {
            // Null when the test never called Open.
            form?.Dispose();
            Editor.Input = new StringReader("");
            // Unset so that later code does not spool into a deleted folder.
            Environment.SetEnvironmentVariable("ACAD_SPOOL", null);
            // Closes every open document without saving, so the next test starts with none.
            foreach (Document d in AcApp.DocumentManager) d.CloseAndDiscard();
            Directory.Delete(dir, true);
        }

        string Write(string drawing, string name)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, drawing);
            return path;
        }

        /// <summary>The drawing becomes the active document, then the form is built as the command builds it.</summary>
        FormSepPrint Open(string drawing, string name = "plan.dwg")
        {
            AcApp.DocumentManager.Open(Write(drawing, name));
            // Built with the current time; Show creates the control handles the checks rely on.
            form = new FormSepPrint(DateTime.Now);
            form.Show();
            return form;
        }

        /// <summary>
        /// Looks up the field on FormSepPrint itself and reads it from the current form.
        /// </summary>
        T Get<T>(string field) => (T)typeof(FormSepPrint).GetField(field, Any).GetValue(form);
        /// <summary>
        /// Passes a null sender and empty arguments, so the handler must take exactly two
        /// parameters.
        /// </summary>
        void Click(string handler) => typeof(FormSepPrint).GetMethod(handler, Any).Invoke(form, new object[] { null, EventArgs.Empty });
        void Check(string box, bool on)
        {
            // A CheckBox is set directly; any other control is cast to RadioButton, which throws
            // for a control of another kind.
            if (Get<Control>(box) is CheckBox c) c.Checked = on; else Get<RadioButton>(box).Checked = on;
        }
        void Answers(params string[] lines) => Editor.Input = new StringReader(string.Join("\n", lines) + "\n");
        /// <summary>
        /// Selecting a device refreshes the paper list, as the first test shows.
        /// </summary>
        void Device(string name) => Get<ComboBox>("ComboTarget").SelectedItem = name;
        /// <summary>
        /// Visible reports false while a parent is hidden, so tests select the tab holding a
        /// control before checking it.
        /// </summary>
        bool Shown(string control) { Control c = Get<Control>(control); return c.Visible; }

        /// <summary>
        /// Runs the form's frame search on the current drawing with the current options and returns
        /// each frame's extents.
        /// </summary>
        List<Extents3d> Frames_() => (List<Extents3d>)typeof(FormSepPrint).GetMethod("CollectEntityExtents", Any).Invoke(form, null);
        /// <summary>
        /// Formats extents as "minX,minY maxX,maxY" with default number formatting, matching the
        /// expected strings.
        /// </summary>
        static string Box(Extents3d e) => $"{e.MinPoint.X},{e.MinPoint.Y} {e.MaxPoint.X},{e.MaxPoint.Y}";

        /// <summary>Plot records appended to the spool since the last call, split at their header lines.</summary>
        List<string> Spooled()
        {
            // No spool yet means no records.
            if (!File.Exists(spool)) return new List<string>();
            string text = File.ReadAllText(spool);
            // Deleted after reading, so the next call sees only newer records.
            File.Delete(spool);
            // Each record starts with a header beginning "[p", such as "[preview]". Splitting
            // removes that prefix, and adding it back restores every header.
            return text.Split(new[] { "[p" }, StringSplitOptions.RemoveEmptyEntries).Select(r => "[p" + r).ToList();
        }

        /// <summary>Runs the action while a timer closes every message box it shows, keeping their texts.</summary>
        void Dismissing(Action action)
        {
            // A 50 ms Windows Forms timer; its ticks run in the message loop that an open message
            // box keeps going.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes a snapshot because closing a form changes OpenForms; message boxes are
                // recognised by the type name MessageBoxForm.
                foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
                        f.Close();
                    }
            };
            timer.Start();
            try { action(); } finally { timer.Dispose(); }
        }

        /// <summary>Runs the action (dismissing message boxes) and returns what it printed: the host's alerts.</summary>
        string Printed(Action action)
        {
            var console = new StringWriter();
            TextWriter was = Console.Out;
            Console.SetOut(console);
            // Dismissing runs inside the capture, so alerts go to the string while message boxes
            // are still being closed.
            try { Dismissing(action); } finally { Console.SetOut(was); }
            return console.ToString();
        }

        [Fact]
        public void DeviceListFromLayoutAndMediaA0ToA4WithOutputFolderForFileDevices()
        {
            Open(Frames);
            var devices = Get<ComboBox>("ComboTarget").Items.Cast<string>().ToList();
            // The list starts with None, which is also the initial selection.
            Assert.Equal(new[] { "None", "AutoCAD PDF (General Documentation).pc3", Pdf, "DWF6 ePlot.pc3", "PublishToWeb PNG.pc3", Printer }, devices);
            Assert.Equal("None", Get<ComboBox>("ComboTarget").Text);

            Device("PublishToWeb PNG.pc3");
            var media = Get<ComboBox>("PaperSizeCombo").Items.Cast<string>().ToList();
            // The PNG device offers ten sizes, none of them XGA, and starts on ISO A0.
            Assert.Equal(10, media.Count);
            Assert.DoesNotContain(media, m => m.StartsWith("XGA"));
            Assert.Equal("ISO_A0_(841.00_x_1189.00_MM)", Get<ComboBox>("PaperSizeCombo").Text);
            // For this device the output folder box stays hidden and copies can be edited.
            Assert.True(Shown("OutputDirectoryBox") == false && Get<TextBox>("CopiesTextBox").Enabled);

            Device(Printer);
            // The system printer offers four sizes.
            Assert.Equal(4, Get<ComboBox>("PaperSizeCombo").Items.Count);

            Device(Pdf);
            Assert.Equal(30, Get<ComboBox>("PaperSizeCombo").Items.Count);
            // The settings tab must be selected before Visible can report true for its controls.
            Get<TabControl>("mainTabs").SelectedTab = Get<TabPage>("settingsTab");
            Assert.True(Shown("OutputDirectoryBox") && Shown("labelOutputFolder") && Shown("browseButton"));
            // Copies are disabled for the PDF file device.
            Assert.False(Get<TextBox>("CopiesTextBox").Enabled);
        }

        [Fact]
        public void FramesOfEachKindNestedDroppedBlockPickAndManualFrame()
        {
            Open(Frames);
            // A0-A4 blocks, rectangle polylines and 4-line rectangles; 31 lies inside the A3 frame.
            Assert.Equal(new[] { "0,0 420,297", "2000,0 2420,297", "3000,0 3420,297" }, Frames_().Select(Box));

            // Listed blocks: the pick fills the list once per name.
            Check("a0ToA4BlocksCheck", false);
            // Switching to named blocks enables the frames group.
            Check("namedBlocksCheck", true);
            Assert.True(Get<GroupBox>("framesGroup").Enabled);
            // Four picks: TB twice, which is listed once, then reference 10 of A3-TITLE, then an
            // empty line that adds nothing.
            Answers("20 1100,100", "20 1100,100", "10 200,200", "");
            Click("OnPickBlockNameClick");
            Click("OnPickBlockNameClick");
            Click("OnPickBlockNameClick");
            Click("OnPickBlockNameClick");
            var names = Get<ListView>("blockListView");
            Assert.Equal(new[] { "TB", "A3-TITLE" }, names.Items.Cast<ListViewItem>().Select(i => i.Text));
            // TB's 210 by 297 outline at 1000,0 becomes a frame, and rectangle 31 inside A3-TITLE
            // stays out.
            Assert.Equal(new[] { "0,0 420,297", "1000,0 1210,297", "2000,0 2420,297", "3000,0 3420,297" }, Frames_().Select(Box));

            // Removing and clearing act on the block list, not on the file list.
            var files = Get<ListView>("FileListView");
            files.Items.Add("keep.dwg").Selected = true;
            names.Items[1].Selected = true;
            // Only the selected block item goes; the selected file item is untouched.
            Click("OnRemoveSelectedClick");
            Assert.Equal(new[] { "TB" }, names.Items.Cast<ListViewItem>().Select(i => i.Text));
            // With A3-TITLE no longer listed and A0-A4 blocks off, its frame is gone, and
            // rectangle 31 at 10,100 is found on its own.
            Assert.Equal(new[] { "1000,0 1210,297", "2000,0 2420,297", "10,100 100,200", "3000,0 3420,297" }, Frames_().Select(Box));
            Click("OnClearFramesClick");
            Assert.Empty(names.Items);
            Assert.Single(files.Items);

            // Without polylines only the line rectangle is left; a manual frame is a polyline found again.
            Check("rectanglePolylinesCheck", false);
            // The 4-line rectangle is still found through the lines.
            Assert.Equal(new[] { "3000,0 3420,297" }, Frames_().Select(Box));
            Check("rectanglePolylinesCheck", true);
            // Corners given top-right first.
            Answers("5420,297", "5000,0");
            Click("OnAddFrameManuallyClick");
            // The new polyline is found again as a frame while rectangle polylines are on.
            Assert.Contains("5000,0 5420,297", Frames_().Select(Box));

            // A line continuing a side past a corner, drawn after the sides, leaves the line rectangle found.
            AcApp.DocumentManager.Open(Write("LINE 1 0,0 420,0\nLINE 2 420,0 420,297\nLINE 3 420,297 0,297\nLINE 4 0,297 0,0\nLINE 5 0,0 -20,0\n", "lines.dwg"));
            Assert.Equal(new[] { "0,0 420,297" }, Frames_().Select(Box));
        }
    
        /// <summary>
        /// Returns the text after "name: " on the first line that starts with it, ignoring carriage
        /// returns; First throws when no line matches.
        /// </summary>
        static string Field(string record, string name) =>
            record.Split('\n').Select(l => l.TrimEnd('\r')).First(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
        /// <summary>
        /// Media name and rotation of a record, the pair most assertions compare.
        /// </summary>
        static string Plotted(string record) => Field(record, "media") + " " + Field(record, "rotation");

        [Fact]
        public void PlotButtonPreviewsWholeDrawingEachFrameAndEachListedFile()
        {
            Open(TwoFrames);
            Device(Pdf);
            // Uses the selected A3 landscape media.
            Check("UsePaperSizeCheck", true);
            Get<ComboBox>("PaperSizeCombo").SelectedItem = "ISO_A3_(420.00_x_297.00_MM)";
            Check("RadioWholeExtents", true);
            // Whole-drawing mode disables frame recognition.
            Assert.False(Get<GroupBox>("groupFrameRecognition").Enabled);
            // Preview writes a single full-preview record and the form stays open.
            Click("OnPreviewButtonClick");
            var r = Spooled();
            Assert.Single(r);
            Assert.StartsWith("[preview] acFullPreview", r[0]);
            Assert.Equal("Extents", Field(r[0], "plot type"));
            // The whole drawing plots on A3 landscape turned 270.
            Assert.Equal("ISO_A3_(420.00_x_297.00_MM) 270", Plotted(r[0]));
            Assert.True(form.Visible);

            Check("byFrameRadio", true);
            Click("OnPreviewButtonClick");
            r = Spooled();
            Assert.Equal(2, r.Count);
            Assert.All(r, x => Assert.StartsWith("[preview] acPartialPreview", x));
            // Rotating the 420 by 297 block 90 degrees about 800,0 gives x from 800 − 297 = 503 to
            // 800 and y from 0 to 420.
            Assert.Equal(new[] { "0,0 420,297", "503,0 800,420" }, r.Select(x => Field(x, "window")));
            // The landscape frame is turned 270 and the portrait one stays at 0.
            Assert.Equal(new[] { "ISO_A3_(420.00_x_297.00_MM) 270", "ISO_A3_(420.00_x_297.00_MM) 0" }, r.Select(Plotted));

            string second = Write(TwoFrames, "second.dwg");
            Check("RadioFileList", true);
            Assert.True(Get<GroupBox>("filesGroup").Enabled);
            var files = Get<ListView>("FileListView");
            files.Items.Add(Path.Combine(dir, "plan.dwg"));
            // A missing file in the list gives no record.
            files.Items.Add(Path.Combine(dir, "missing.dwg"));
            files.Items.Add(second);
            Click("OnPreviewButtonClick");
            r = Spooled();
            // Per frame, each existing listed file gives two previews, in list order.
            Assert.Equal(new[] { "plan.dwg", "plan.dwg", "second.dwg", "second.dwg" }, r.Select(x => Path.GetFileName(Field(x, "drawing"))));
            Check("RadioWholeExtents", true);
            Click("OnPreviewButtonClick");
            r = Spooled();
            // Whole-drawing mode gives one full preview per existing file.
            Assert.Equal(new[] { "plan.dwg", "second.dwg" }, r.Select(x => Path.GetFileName(Field(x, "drawing"))));
            Assert.All(r, x => Assert.StartsWith("[preview] acFullPreview", x));
        }

        /// <summary>The settings of a print-and-export run to files: PDF device, output folder, DWG folder, CSV.</summary>
        (string pdf, string dwg, string csv) Export()
        {
            Device(Pdf);
            // Creates the PDF and DWG folders; the CSV itself is written by the print run.
            string pdf = Path.Combine(dir, "pdf"), dwg = Path.Combine(dir, "dwg"), csv = Path.Combine(dir, "info.csv");
            Directory.CreateDirectory(pdf);
            Directory.CreateDirectory(dwg);
            Get<TextBox>("OutputDirectoryBox").Text = pdf;
            // Checking CheckExportInfo enables the DWG folder row, as the switch test shows.
            Check("CheckExportInfo", true);
            Get<TextBox>("TextDwgFolder").Text = dwg;
            Get<TextBox>("TextExportPath").Text = csv;
            return (pdf, dwg, csv);
        }

        [Fact]
        public void PrintAndExportPlotsEachFrameToPdfWritesInfoCsvAndFrameDrawings()
        {
            Open(TwoFrames);
            var (pdf, dwg, csv) = Export();
            // Attribute recognition: the pick is title block reference 10.
            Check("RadioSplitAttributes", true);
            Answers("10 100,100");
            Click("OnLoadAttributesClick");
            var grid = Get<DataGridView>("attributeGrid");
            // Column 2 names the info field for each tag, here for rows 0 and 1.
            grid.Rows[0].Cells[2].Value = "否订";
            grid.Rows[1].Cells[2].Value = "模具名称";
            // A single run plots both frames, writes the CSV and the frame drawings, and shows one
            // completion message.
            Dismissing(() => Click("btnPrint_Click"));
            Assert.Equal(new[] { "打印完成" }, messages);
            // PDF files are named from the drawing name and the frame number.
            Assert.Equal(new[] { "plan_1.PDF", "plan_2.PDF" }, Directory.GetFiles(pdf).Select(Path.GetFileName).OrderBy(n => n));
            string first = File.ReadAllText(Path.Combine(pdf, "plan_1.PDF")), second = File.ReadAllText(Path.Combine(pdf, "plan_2.PDF"));
            // In a print run the landscape frame gets full-bleed A3 and the rotated frame
            // full-bleed A4, both at 0.
            Assert.Equal("ISO_full_bleed_A3_(420.00_x_297.00_MM) 0", Plotted(first));
            Assert.Equal("ISO_full_bleed_A4_(210.00_x_297.00_MM) 0", Plotted(second));
            Assert.Equal("503,0 800,420", Field(second, "window"));
            // Print runs use monochrome.ctb.
            Assert.Equal("monochrome.ctb", Field(second, "style sheet"));
            var rows = File.ReadAllLines(csv);
            // One header row plus one row per frame; the second column stays empty.
            Assert.Equal(3, rows.Length);
            Assert.StartsWith("1,,A-001,一层平面,", rows[1]);
            Assert.StartsWith("2,,A-002,二层平面,", rows[2]);
            var dwgs = Directory.GetFiles(dwg, "*", SearchOption.AllDirectories).Select(f => f.Substring(dwg.Length + 1)).OrderBy(n => n).ToList();
            // Frame drawings are named from the drawing name, a fixed bracketed part and the frame
            // number; the first name also carries a trailing hyphen.
            Assert.Equal(new[] { "plan(桌ヽ洟苔絶増徒❤)1-.dwg", "plan(桌ヽ洟苔絶増徒❤)2.dwg" }, dwgs);
            // The written drawing can be searched as text, and the second one contains the frame's
            // polyline.
            Assert.Contains("LWPOLYLINE", File.ReadAllText(Path.Combine(dwg, dwgs[1])));

            // No DWG folder: the info rows are still written, no DWG. A tag left out of the grid stops
            // each frame's record and says so; a spreadsheet that cannot be written says so.
            File.Delete(csv);
            Get<TextBox>("TextDwgFolder").Text = "";
            Dismissing(() => Click("btnPrint_Click"));
            Assert.Equal(3, File.ReadAllLines(csv).Length);
            // The two drawings counted are the ones from the first run; none are added.
            Assert.Equal(2, Directory.GetFiles(dwg, "*", SearchOption.AllDirectories).Length);
            grid.Rows.RemoveAt(1);
            // With row 1 removed, each of the two frames prints one alert.
            Assert.Equal(2, Printed(() => Click("btnPrint_Click")).Split('\n').Count(l => l.StartsWith("[ALERT] 拆分保存失败：")));
            Get<TextBox>("TextExportPath").Text = Path.Combine(dir, "none", "info.csv");
            Dismissing(() => Click("btnPrint_Click"));
            // A CSV path in a missing folder ends the run with a failure message.
            Assert.StartsWith("打印导出失败：", messages.Last());
        }
    
        [Fact]
        public void ExportWholeDrawingCopiesGridAndAttributeInfoAndNonNumberRefused()
        {
            Open(TwoFrames);
            var (pdf, dwg, csv) = Export();
            // A non-number in the copies box stops the run before anything is plotted.
            Get<TextBox>("CopiesTextBox").Text = "x";
            Dismissing(() => Click("btnPrint_Click"));
            Assert.Equal(new[] { "比例必须为数字" }, messages);
            Assert.Empty(Directory.GetFiles(pdf));

            // Whole drawing: one plot to the folder for the AutoCAD PDF driver, with the copies asked for.
            Device("AutoCAD PDF (General Documentation).pc3");
            Get<TextBox>("CopiesTextBox").Text = "2";
            Check("RadioWholeExtents", true);
            Check("CheckExportInfo", false);
            Dismissing(() => Click("btnPrint_Click"));
            // The AutoCAD PDF driver writes plan.pdf with a lower-case extension as a single
            // record.
            string record = File.ReadAllText(Path.Combine(pdf, "plan.pdf"));
            Assert.Equal("2", Field(record, "copies"));
            Assert.Equal("Extents", Field(record, "plot type"));
            // Info export is off, so no CSV is written.
            Assert.False(File.Exists(csv));

            // Grid mode per frame: the number and name cells picked in a reference frame and given their
            // fields; each frame of a row of four is named from its own cells and has its info row.
            AcApp.DocumentManager.Open(Write(Sheets(4), "sheets.dwg"));
            Check("byFrameRadio", true);
            Check("CheckExportInfo", true);
            Check("RadioSplitTexts", true);
            Check("nameByTextCheck", true);
            // Reference frame 0,0 to 420,297. Text 11 is picked with area 330 to 420 by 20 to 50,
            // then MTEXT 12 with area 330 to 420 by 0 to 20. The empty line ends the picks.
            Answers("0,0", "420,297", "11 341,31", "330,20", "420,50", "12 341,6", "330,0", "420,20", "");
            Click("OnSelectTextsClick");
            var rows = Get<DataGridView>("textGrid").Rows;
            // Column 5 holds the field for each text row.
            rows[0].Cells[5].Value = "否订";
            rows[1].Cells[5].Value = "模具名称";
            Func<IEnumerable<string>> info = () => File.ReadAllLines(csv).Skip(1).Select(l => string.Join(",", l.Split(',').Take(4)));
            Dismissing(() => Click("btnPrint_Click"));
            // Frame n starts at x 500n − 500, and its texts at 500n − 160 lie 340 in, inside the
            // 330 to 420 cells. Each row therefore reads its own number and name.
            Assert.Equal(Enumerable.Range(1, 4).Select(n => $"{n},,A-0{n},{n}层"), info());
            // An ordinal sort keeps the expected order independent of culture.
            Assert.Equal(Enumerable.Range(1, 4).Select(n => $"A-0{n}(桌ヽ洟苔絶増徒❤){n}层-.dwg"), Directory.GetFiles(dwg).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

            // The whole drawing reads the same cells from its outline; a note right of it stays out.
            AcApp.DocumentManager.Open(Write(Sheets(1) + "TEXT 99 520,30 5 \"框外\"\n", "one.dwg"));
            Check("RadioWholeExtents", true);
            Dismissing(() => Click("btnPrint_Click"));
            // The whole-drawing row is numbered 0.
            Assert.Equal(new[] { "0,,A-01,1层" }, info());
            // The drawing is named from the number and the name joined by an underscore.
            Assert.Contains("A-01", File.ReadAllText(Path.Combine(dwg, "A-01_1层.dwg")));

            // 属性识别 on the whole drawing: the picked title block's attributes fill the row.
            AcApp.DocumentManager.Open(Write(TwoFrames, "titled.dwg"));
            Check("RadioSplitAttributes", true);
            Answers("10 100,100");
            Click("OnLoadAttributesClick");
            var tags = Get<DataGridView>("attributeGrid").Rows;
            tags[0].Cells[2].Value = "否订";
            tags[1].Cells[2].Value = "模具名称";
            Dismissing(() => Click("btnPrint_Click"));
            Assert.Equal(new[] { "0,,A-001,一层平面" }, info());
            // messages collects across the test: the refusal, then one completion per successful
            // run.
            Assert.Equal(new[] { "比例必须为数字", "打印完成", "打印完成", "打印完成", "打印完成" }, messages);
            // A tag with no field chosen is left out; a tag missing from the grid stops the run and says so.
            tags[1].Cells[2].Value = null;
            Dismissing(() => Click("btnPrint_Click"));
            // With no field chosen for 图名, its column is left empty.
            Assert.Equal(new[] { "0,,A-001," }, info());
            tags.RemoveAt(1);
            Assert.Contains("[ALERT] 拆分保存失败：", Printed(() => Click("btnPrint_Click")));
        }

        [Fact]
        public void AttributesTextsFileListAndOptionSwitches()
        {
            Open(TwoFrames);
            var console = new StringWriter();
            TextWriter was = Console.Out;
            Console.SetOut(console);
            try
            {
                // A text is refused as a block; the title block's tags come with their prompts.
                Answers("13 340,40", "20 700,100");
                Click("OnLoadAttributesClick");
                Assert.Equal("所选动态图块名：A3-TITLE", Get<Label>("blockNameLabel").Text);
                var grid = Get<DataGridView>("attributeGrid");
                // Each row pairs a tag with its prompt from the block definition.
                Assert.Equal(new[] { "图号 图号", "图名 图纸名称" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value));
                // A reference's tag that its definition lacks comes with no prompt, and the form comes back.
                AcApp.DocumentManager.Open(Write(TwoFrames + "INSERT 30 A3-TITLE 2000,0\nATTRIB 31 图号 \"A-003\"\nATTRIB 32 旧号 \"B-1\"\n", "old.dwg"));
                // Reference 30 carries 旧号, which the definition lacks, and has no 图名; the listed
                // tags come from the reference.
                Answers("30 2100,100");
                Click("OnLoadAttributesClick");
                Assert.Equal(new[] { "图号 图号", "旧号 " }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value));
                Assert.True(form.Visible);

                // Texts: one outside the reference frame and a repeated one are refused.
                Answers("420,297", "0,0", "23 600,380", "13 340,40", "330,30", "420,60", "13 340,40", "");
                Click("OnSelectTextsClick");
            }
            finally { Console.SetOut(was); }
            Assert.Contains("只能选择图块", console.ToString());
            Assert.Contains("选择文字在参考图框外", console.ToString());
            Assert.Contains("重复文字，请重选：", console.ToString());
            var texts = Get<DataGridView>("textGrid").Rows.Cast<DataGridViewRow>().ToList();
            Assert.Single(texts);
            // A new pick starts with no field; only the field column is editable.
            Assert.Equal(new object[] { "一号楼", 330 / 420.0, 30 / 297.0, 1.0, 60 / 297.0, null }, texts[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(new[] { true, true, true, true, true, false }, texts[0].Cells.Cast<DataGridViewCell>().Select(c => c.ReadOnly));
            Answers("");
            // An empty first answer adds nothing and keeps the existing row.
            Click("OnSelectTextsClick");
            Assert.Single(Get<DataGridView>("textGrid").Rows);

            // File list: the open dialog takes two drawings (one already listed); remove and clear.
            string a = Write(TwoFrames, "a.dwg"), b = Write(TwoFrames, "b.dwg");
            var files = Get<ListView>("FileListView");
            files.Items.Add(a);
            var dialog = Get<OpenFileDialog>("fileDialog");
            // The timer fills the dialog's file-name box with both quoted paths and presses Open,
            // because AddFiles waits on the modal dialog.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = "\"" + a + "\" \"" + b + "\"";
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
            };
            timer.Start();
            Click("AddFiles");
            timer.Dispose();
            // a, already listed, is not added again; b is appended.
            Assert.Equal(new[] { a, b }, files.Items.Cast<ListViewItem>().Select(i => i.Text));
            files.Items[0].Selected = true;
            Click("RemoveSelectedFiles");
            Assert.Equal(new[] { b }, files.Items.Cast<ListViewItem>().Select(i => i.Text));
            Click("ClearFileList");
            Assert.Empty(files.Items);

            // Switches: recognition groups, DWG folder row, paper combo, file group.
            var tabs = Get<TabControl>("mainTabs");
            Check("RadioSplitAttributes", true);
            tabs.SelectedTab = Get<TabPage>("attributesTab");
            Assert.True(Shown("GroupBoxAttributes"));
            Check("RadioSplitTexts", true);
            Assert.False(Shown("GroupBoxAttributes"));
            tabs.SelectedTab = Get<TabPage>("textsTab");
            Assert.True(Shown("GroupBoxTexts"));
            Check("RadioSplitNone", true);
            Assert.False(Shown("GroupBoxTexts"));
            tabs.SelectedTab = Get<TabPage>("settingsTab");
            // The DWG folder row stays disabled until info export is checked.
            Assert.False(Get<TextBox>("TextDwgFolder").Enabled);
            Check("CheckExportInfo", true);
            Assert.True(Get<TextBox>("TextDwgFolder").Enabled && Get<Button>("buttonDwgFolderBrowse").Enabled && Get<CheckBox>("checkSaveAs2000").Enabled);
            Click("ClearDwgFolder");
            // With automatic fit and no paper override, the paper list is hidden.
            Assert.False(Shown("PaperSizeCombo"));
            Check("UsePaperSizeCheck", true);
            Assert.True(Shown("PaperSizeCombo") && Shown("labelMediaName"));
            Check("UsePaperSizeCheck", false);
            Check("Rotate90Radio", true);
            // Fixed 90-degree rotation shows the paper list and hides the paper option and its
            // label.
            Assert.True(Shown("PaperSizeCombo") && !Shown("UsePaperSizeCheck") && !Shown("labelPaper"));
            Check("AutoFitRadio", true);
            Assert.True(!Shown("PaperSizeCombo") && Shown("UsePaperSizeCheck"));
            Check("RadioFileList", true);
            Check("RadioActiveDrawing", true);
            Assert.False(Get<GroupBox>("filesGroup").Enabled);
            Check("namedBlocksCheck", true);
            Check("RadioWholeExtents", true);
            // Whole-drawing mode disables both frame groups, even with named blocks checked.
            Assert.False(Get<GroupBox>("framesGroup").Enabled || Get<GroupBox>("groupFrameRecognition").Enabled);
            Check("byFrameRadio", true);
            Assert.True(Get<GroupBox>("framesGroup").Enabled && Get<GroupBox>("groupFrameRecognition").Enabled);
            Click("OnCancelClick");
            // Cancel leaves the form disposed.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ClassPrintPlotsActiveLayoutOnA4OrA3ThroughThePlotEngine()
        {
            Open(TwoFrames);
            var console = new StringWriter();
            TextWriter was = Console.Out;
            Console.SetOut(console);
            int a4, a3;
            string[] files = { Path.Combine(dir, "a4.pdf"), Path.Combine(dir, "a3.pdf") };
            try
            {
                // The third argument selects the size: 3 gave A4 and 2 gave A3 in the records
                // below.
                a4 = ClassPrint.Plot(new Extents2d(0, 0, 420, 297), Printer, 3, files[0]);
                a3 = ClassPrint.Plot(new Extents2d(0, 0, 420, 297), Printer, 2, files[1]);
            }
            finally { Console.SetOut(was); }
            // Each plot is written to the file given, none to the spool.
            Assert.Empty(Spooled());
            var r = files.Select(File.ReadAllText).ToList();
            // A PDF device that is not a DWG one replaces the printer given.
            Assert.Equal("AutoCAD PDF (General Documentation).pc3 ISO_expand_A4_(210.00_x_297.00_MM) 0", Field(r[0], "device") + " " + Plotted(r[0]));
            Assert.Equal(new[] { 0, 0 }, new[] { a4, a3 });
            // A3 is found among the canonical names: no alert.
            Assert.DoesNotContain("[ALERT]", console.ToString());
            // A3 is plotted on the portrait-named expand size, 297 by 420.
            Assert.Equal("ISO_expand_A3_(297.00_x_420.00_MM)", Field(r[1], "media"));
            // Only the area given is plotted: the first frame, not the second.
            Assert.Equal(("Window", "0,0 420,297"), (Field(r[1], "plot type"), Field(r[1], "window")));
            Assert.Contains("INSERT 10", r[1]);
            Assert.DoesNotContain("INSERT 20", r[1]);
            // BACKGROUNDPLOT reads 2 after the plots.
            Assert.Equal((short)2, AcApp.GetSystemVariable("BACKGROUNDPLOT"));

            // A construction line and a ray have no extents: the outline is measured without them.
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // Both point along +Y from the origin and are unbounded.
                foreach (Curve c in new Curve[] { new Xline { UnitDir = new Vector3d(0, 1, 0) }, new Ray { UnitDir = new Vector3d(0, 1, 0) } })
                {
                    space.AppendEntity(c);
                    t.AddNewlyCreatedDBObject(c, true);
                }
                t.Commit();
            }
            // The outline stays horizontal without the unbounded curves.
            Assert.True(ClassPrint.IsHorizontal());
        }

        /// <summary>Runs a plot method of the form on the active drawing, returning "media rotation" of its record.</summary>
        string Rule(string method, params object[] args)
        {
            // The active COM document goes first, then the given arguments; the overload is chosen
            // by parameter count.
            var acad = (Autodesk.AutoCAD.Interop.AcadApplication)AcApp.AcadApplication;
            var m = typeof(FormSepPrint).GetMethods(Any).First(x => x.Name == method && x.GetParameters().Length == args.Length + 1);
            // The plot method must report success.
            Assert.True((bool)m.Invoke(form, new object[] { acad.ActiveDocument }.Concat(args).ToArray()));
            return Plotted(Spooled().Last());
        }

        void Paper(string device, string media, bool auto = true, bool usePaper = false, bool rotate0 = true)
        {
            Device(device);
            Get<ComboBox>("PaperSizeCombo").SelectedItem = media;
            // auto selects AutoFitRadio; otherwise rotate0 chooses between the 0 and 90 radios.
            Check(auto ? "AutoFitRadio" : rotate0 ? "Rotate0Radio" : "Rotate90Radio", true);
            Check("UsePaperSizeCheck", usePaper);
        }

        [Fact]
        public void PlotAndPreviewMediaAndRotationRules()
        {
            Open(TwoFrames);
            const string Acpdf = "AutoCAD PDF (General Documentation).pc3", A3L = "ISO_A3_(420.00_x_297.00_MM)", A3P = "ISO_A3_(297.00_x_420.00_MM)";
            Point3d o = Point3d.Origin, wide = new Point3d(420, 297, 0), tall = new Point3d(297, 420, 0);
            // Window plot (per frame): file devices take A3 long side first or A4 short side first at 0;
            // other devices take the first A3/A4 name and turn landscape windows 270.
            Paper(Printer, "ISO_A4_竖_(210.00_x_297.00_MM)");
            Assert.Equal("ISO_A3_竖_(297.00_x_420.00_MM) 270", Rule("PlotDocument", o, wide, 1));
            Assert.Equal("ISO_A4_竖_(210.00_x_297.00_MM) 0", Rule("PlotDocument", o, tall, 1));
            Paper(Pdf, A3L, usePaper: true);
            Assert.Equal(A3L + " 270", Rule("PlotDocument", o, wide, 1));
            Assert.Equal(A3L + " 0", Rule("PlotDocument", o, tall, 1));
            Paper(Pdf, A3L, auto: false);
            // With a fixed 0 rotation, a landscape window on landscape A3 is not turned.
            Assert.Equal(A3L + " 0", Rule("PlotDocument", o, wide, 1));
            Paper(Pdf, A3P, auto: false);
            Assert.Equal(A3P + " 270", Rule("PlotDocument", o, wide, 1));
            Paper(Pdf, A3P, auto: false, rotate0: false);
            Assert.Equal(A3P + " 0", Rule("PlotDocument", o, wide, 1));

            // Preview and whole-drawing plot look for LANDSCAPE/PORTRAIT names (none here): the media
            // stays; PDF drivers plot at 0, other devices turn landscape 270. Manual: 0 or 270 by radio.
            Paper(Acpdf, A3P, usePaper: true);
            Assert.Equal(A3P + " 270", Rule("PreviewWindow", o, wide));
            Assert.Equal(A3P + " 0", Rule("PreviewWindow", o, tall));
            Check("UsePaperSizeCheck", false);
            Assert.Equal(A3P + " 0", Rule("PreviewWindow", o, wide));
            Paper(Pdf, A3L, usePaper: true);
            Assert.Equal(A3L + " 270", Rule("PreviewWindow", o, wide));
            // Corners given in reverse order still count as a landscape window.
            Assert.Equal(A3L + " 270", Rule("PreviewWindow", wide, o));
            Check("UsePaperSizeCheck", false);
            Assert.Equal(A3L + " 0", Rule("PreviewWindow", o, tall));
            Paper(Pdf, A3L, auto: false, rotate0: false);
            Assert.Equal(A3L + " 270", Rule("PreviewWindow", o, tall));
            Paper(Acpdf, A3L);
            // The whole-drawing overload takes only the copies; the PDF driver plots at 0.
            Assert.Equal(A3L + " 0", Rule("PlotDocument", 1));
            Paper(Printer, "ISO_A4_横_(297.00_x_210.00_MM)");
            // With a landscape A4 name selected, the printer plots on the portrait A4 name turned
            // 270.
            Assert.Equal("ISO_A4_竖_(210.00_x_297.00_MM) 270", Rule("PlotDocument", 1));
        }

        [Fact]
        public void RectangleOrientationNestedBlocksAndFrameComparison()
        {
            Open(@"BLOCK INNER
LINE 1 0,0 1000,0
ENDBLOCK
BLOCK OUTER
INSERT 2 INNER 0,0
LINE 3 0,0 0,10
ENDBLOCK
INSERT 10 OUTER 0,0
LINE 11 0,0 0,500
LEADER 12 0,0 0,5000
");
            // The width comes from a line two blocks down; the leader is left out.
            Point3d basePoint = Point3d.Origin;
            double w = 0, h = 0;
            Assert.True(ClassPrint.IsHorizontal());
            Assert.True(ClassPrint.IsHorizontal(ref basePoint, ref w, ref h));
            Assert.Equal((0.0, 0.0, 1000.0, 500.0), (basePoint.X, basePoint.Y, w, h));

            bool Rect(params double[] xy)
            {
                // Builds a closed polyline from x,y pairs and passes it to the form's private
                // IsRectangle.
                var p = new Polyline { Closed = true };
                for (int i = 0; i < xy.Length; i += 2) p.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
                return (bool)typeof(FormSepPrint).GetMethod("IsRectangle", Any).Invoke(form, new object[] { p });
            }
            // Either winding counts as a rectangle.
            Assert.True(Rect(0, 0, 0, 10, 20, 10, 20, 0));
            Assert.True(Rect(0, 0, 20, 0, 20, 10, 0, 10));
            // A vertex moved off the corner, a three-vertex shape and a degenerate shape are each
            // refused.
            Assert.False(Rect(0, 0, 20, 5, 20, 10, 0, 10));
            Assert.False(Rect(0, 0, 20, 0, 20, 10));
            Assert.False(Rect(0, 0, 20, 0, 20, 0, 0, 0));

            // Only the form sheet X width X height mm with width above height counts as
            // horizontal: A4X210X297mm does not, and names without the leading sheet part are
            // refused.
            Assert.True(ClassPrint.SizeHorizontal("A3X420X297mm"));
            Assert.False(ClassPrint.SizeHorizontal("A4X210X297mm"));
            Assert.False(ClassPrint.SizeHorizontal("420X297mm"));
            Assert.False(ClassPrint.SizeHorizontal("ISO_A3_(420.00_x_297.00_MM)"));

            Extents3d big = new Extents3d(Point3d.Origin, new Point3d(420, 297, 0)), small = new Extents3d(new Point3d(10, 10, 0), new Point3d(100, 100, 0));
            // compareExtends gives 1 when the first contains the second, -1 the other way round,
            // and 0 for boxes that only overlap.
            Assert.Equal(1, exTension.compareExtends(big, small));
            Assert.Equal(-1, exTension.compareExtends(small, big));
            Assert.Equal(0, exTension.compareExtends(big, new Extents3d(new Point3d(400, 0, 0), new Point3d(800, 297, 0))));
        }
    }
}
