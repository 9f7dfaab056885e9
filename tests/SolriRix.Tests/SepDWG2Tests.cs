/*
 * Drives the frame-splitting wizard FormSepDWG2 and SeperateClass.ExportDrawings with xUnit. Each
 * test writes a drawing as text, opens it, then builds or shows the form and calls its private
 * handlers through reflection. Command-line answers are queued through Editor.Input, and console
 * alerts and modal windows are captured along the way. The settings file under the roaming
 * application data folder is state shared with the code under test: the constructor saves any
 * existing copy and installs the default, WriteSettings rewrites it, and Dispose restores or
 * deletes it. Results are read back from form fields, from the settings XML and from the drawings
 * written into a per-test temporary folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GlobalClass;
using syteria;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolriRix.Tests
{
    /// <summary>
    /// FormSepDWG2 built as the SEPDWG command builds it after a sign-in, on drawings in
    /// the stand-in's format, through its own handlers; SeperateClass.ExportDrawings behind it.
    /// </summary>
    public class SepDWG2Tests : IDisposable
    {
        /// <summary>
        /// Reflection flags for instance members, public or private; static members are not found
        /// with them.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// The settings file that the form and ExportDrawings read and write. It lies outside the
        /// temp folder, so the constructor and Dispose save it and put back whatever was there.
        /// </summary>
        static readonly string Settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "KXTemp", "info.xml");
        /// <summary>
        /// A new GUID in N format (32 hex digits, no dashes) gives every test instance its own
        /// folder for drawings and output.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "sepdwg2-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Previous text of the settings file, or null when there was none; Dispose writes it back
        /// or deletes the file.
        /// </summary>
        readonly string saved;
        /// <summary>
        /// Field initializers run before the constructor body, so this records whether the folder
        /// existed before the constructor creates it; Dispose removes the folder only when this is
        /// false.
        /// </summary>
        readonly bool hadFolder = Directory.Exists(Path.GetDirectoryName(Settings));

        // Two A3 frames (blocks with an attribute 图号), each holding a title text in style HZ and a line; style FS unused.
        const string TwoFrames = @"STYLE Standard
STYLE HZ file=hztxt.shx bigfont=gbcbig.shx size=0 oblique=15
STYLE FS file=fs.shx
BLOCK A3F
LWPOLYLINE 10 closed 0,0 420,0 420,297 0,297
ATTDEF 11 图号 330,20 3.5 ""图号"" """"
ENDBLOCK
INSERT 20 A3F 0,0
ATTRIB 21 图号 ""A-001""
TEXT 22 330,40 5 ""一层平面"" style=HZ
LINE 23 10,10 100,100
INSERT 30 A3F 500,0
ATTRIB 31 图号 ""A-002""
TEXT 32 830,40 5 ""二层平面"" style=HZ
LINE 33 510,10 600,100
TEXT 40 1000,40 5 ""框外""
";

        public SepDWG2Tests()
        {
            Directory.CreateDirectory(dir);
            // Creates the folder so the copy below and later writes succeed when it is absent.
            Directory.CreateDirectory(Path.GetDirectoryName(Settings));
            // Must be read before the copy on the next step overwrites the file.
            saved = File.Exists(Settings) ? File.ReadAllText(Settings) : null;
            // The install step puts the shipped default in place.
            File.Copy(DefaultSettings(), Settings, true);
        }

        public void Dispose()
        {
            // Drops any queued answers a test did not consume, so none leak into the next test.
            Editor.Input = new StringReader("");
            // Puts the file back as the test found it: the saved text, or no file at all.
            if (saved != null) File.WriteAllText(Settings, saved); else File.Delete(Settings);
            // Non-recursive delete; it throws if something else has been left in the folder.
            if (!hadFolder) Directory.Delete(Path.GetDirectoryName(Settings));
            // Recursive delete of every drawing and output folder the test wrote.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// CallerFilePath fills src with this source file's compile-time path. The fallback
        /// therefore resolves from the test project, two levels up into 002_syteria, whenever no
        /// info.xml sits next to the test binaries.
        /// </summary>
        static string DefaultSettings([CallerFilePath] string src = "")
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "info.xml");
            return File.Exists(shipped) ? shipped : Path.Combine(Path.GetDirectoryName(src), "..", "..", "002_syteria", "info.xml");
        }

        /// <summary>
        /// Writes the drawing text under the given name in the test folder and opens it through the
        /// document manager; the handlers then work on that drawing.
        /// </summary>
        Document Open(string drawing, string name = "plan.dwg")
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, drawing);
            return AcApp.DocumentManager.Open(path);
        }

        /// <summary>
        /// Finds the method by name on the runtime type. An unknown name makes GetMethod return
        /// null, and the call then fails with a NullReferenceException.
        /// </summary>
        static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);
        /// <summary>Runs the handler; returns the texts of the message boxes (or names of other modal windows) it showed.</summary>
        static List<string> Click(Form f, string handler) => Modal(() => Call(f, handler, f, EventArgs.Empty));
        /// <summary>
        /// Reads an instance field by name and casts it; a wrong T throws InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
        /// <summary>The user selects item i of a list on screen (Mono keeps selections only in a created list).</summary>
        static void Pick(ListView list, int i)
        {
            // Reading Handle forces the native list to be created, so the selection set on the
            // next line is kept.
            _ = list.Handle;
            list.Items[i].Selected = true;
        }

        /// <summary>
        /// Queues the lines the command line reads, one per prompt in order. The trailing newline
        /// completes the last answer, and an empty string gives an empty line, which the tests use
        /// to end a repeated prompt.
        /// </summary>
        static void Answers(params string[] lines) => Editor.Input = new StringReader(string.Join("\n", lines) + "\n");

        /// <summary>
        /// Captures everything written to Console.Out while act runs; the host prints its prompts
        /// and alerts there. The old writer is restored even when act throws.
        /// </summary>
        static string Out(Action act)
        {
            var w = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(w);
            try { act(); } finally { Console.SetOut(old); }
            return w.ToString();
        }

        /// <summary>Runs act; every modal window it opens (message boxes, FormHelp) is recorded and closed.</summary>
        static List<string> Modal(Action act)
        {
            var seen = new List<string>();
            // A Windows Forms timer ticks through the message loop, which a modal window keeps
            // running, so it can close that window while act is blocked inside it.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot because closing a form changes OpenForms during the
                // loop. The wizard itself is skipped because one test shows it modally.
                foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is FormSepDWG2)).ToList())
                {
                    // Message boxes keep their text in a private msgbox_text field; for any other
                    // modal form the type name is recorded instead.
                    seen.Add(f.GetType().GetField("msgbox_text", Any)?.GetValue(f) as string ?? f.GetType().Name);
                    f.Close();
                }
            };
            timer.Start();
            // Disposing stops the timer, so it cannot close windows after act has returned.
            try { act(); } finally { timer.Dispose(); }
            return seen;
        }

        static XmlElement Root(string file)
        {
            var x = new XmlDocument();
            x.Load(file);
            return x.DocumentElement;
        }

        /// <summary>
        /// Replaces the settings file with a KXTemp root whose attributes hold the four-character
        /// para1 flags, the output folder, the new-drawing choice and OutSetting, with the given
        /// child XML inside. Values go in unescaped, so quotes or markup in them would break the
        /// file.
        /// </summary>
        static void WriteSettings(string para1, string outDir, string outSetting, string children, string toNew = "1") =>
            File.WriteAllText(Settings, $@"<KXTemp para1=""{para1}"" txtOutputDir=""{outDir}"" txtMbDwg="""" rdOutputToNew=""{toNew}"" OutSetting=""{outSetting}"">{children}</KXTemp>");

        /// <summary>The form as the SEPDWG command opens it, at the step the test needs (1 blocks, 2 names/attributes).</summary>
        static FormSepDWG2 Shown(int step)
        {
            // Show creates the control handles that the ListView selections and the Visible checks
            // depend on.
            var f = new FormSepDWG2(DateTime.Now);
            f.Show();
            // Each extra step presses Next once, so Shown(2) leaves the names/attributes page
            // open.
            for (int i = 1; i < step; i++) Click(f, "nextButton_Click");
            return f;
        }

        /// <summary>Model space entities of a written drawing (type and text/name) and its text styles.</summary>
        static (List<string> entities, List<TextStyleTableRecord> styles) Read(string path)
        {
            // An empty database with no default drawing, filled from the file; the third argument
            // allows code-page conversion and null means no password.
            var db = new Database(false, true);
            db.ReadDwgFile(path, FileShare.Read, true, null);
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)t.GetObject(db.BlockTableId, OpenMode.ForRead);
                var ms = (BlockTableRecord)t.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // Each model space entity becomes a short tag: TEXT with its string, INSERT with
                // its block name, otherwise the runtime type name such as Line or Polyline.
                var entities = ms.Cast<ObjectId>().Select(id => t.GetObject(id, OpenMode.ForRead)).Select(o =>
                    o is DBText d ? "TEXT " + d.TextString : o is BlockReference b ? "INSERT " + b.Name : o.GetType().Name).ToList();
                var st = (TextStyleTable)t.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                // The style records are collected inside the transaction; the tests only read
                // their names, font files and obliquing angle.
                return (entities, st.Cast<ObjectId>().Select(id => (TextStyleTableRecord)t.GetObject(id, OpenMode.ForRead)).ToList());
            }
        }

        /// <summary>
        /// Bare file names sorted ordinally, so the expected arrays depend neither on directory
        /// order nor on culture.
        /// </summary>
        static string[] Written(string folder) => Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();

        [Fact]
        public void WizardStepsSwapPagesAndButtons_CancelClosesAndReportsUsage()
        {
            Open(TwoFrames);
            // The same wizard checks run once with an empty ucId and once with a non-empty one.
            foreach (string ucId in new[] { "", "7" })
            {
                GlobalVeri.ucId = ucId;
                FormSepDWG2 f = Shown(1);
                // TabControl1 holds only the page of the current step, so the joined page names
                // identify the step.
                var tabs = Field<TabControl>(f, "TabControl1");
                Func<string> pages = () => string.Join(",", tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
                Func<string, bool> on = n => Field<Button>(f, n).Enabled;
                // Step 1 is the block page tabPage3: Back is disabled, Next enabled and Finish
                // disabled.
                Assert.Equal(("tabPage3", false, true, false), (pages(), on("btnLast"), on("nextButton"), on("btnFinished")));
                Func<string, bool> shows = n => Field<Control>(f, n).Visible;
                Assert.True(shows("checkBox3"));
                Click(f, "nextButton_Click");
                // Step 2 is tabPage1, with Back and Next both enabled.
                Assert.Equal(("tabPage1", true, true, false), (pages(), on("btnLast"), on("nextButton"), on("btnFinished")));
                // Step 2 shows the group of the checked mode: 按名称文字 (default), then 按图块属性, then back.
                Assert.Equal((true, true, false), (shows("btnScanNames"), shows("dataGridView1"), shows("btnGetCur_C3DPatternBlock")));
                Field<RadioButton>(f, "rdoByAttribute").Checked = true;
                Assert.Equal((false, true, true), (shows("btnScanNames"), shows("btnGetCur_C3DPatternBlock"), shows("dataGridView2")));
                Field<RadioButton>(f, "rdoByNameText").Checked = true;
                Assert.Equal((true, false), (shows("btnScanNames"), shows("btnGetCur_C3DPatternBlock")));
                Click(f, "nextButton_Click");
                // Step 3 is tabPage2, the last page: Next turns off and Finish turns on.
                Assert.Equal(("tabPage2", true, false, true), (pages(), on("btnLast"), on("nextButton"), on("btnFinished")));
                Click(f, "btnLast_Click");
                Assert.Equal(("tabPage1", true, true, false), (pages(), on("btnLast"), on("nextButton"), on("btnFinished")));
                Click(f, "btnLast_Click");
                // Two presses of Back return to step 1, and curIndex counts steps from 1.
                Assert.Equal(("tabPage3", false, true, 1), (pages(), on("btnLast"), on("nextButton"), Field<int>(f, "curIndex")));
                Assert.True(shows("checkBox3"));
                // Cancel closes; the usage seconds go to the server (sendLogTime with a ucId, else the
                // guest call), which fails quietly here: its address is hidden.
                Assert.Empty(Click(f, "btnOuputDwg_Click"));
                // The cancel handler shows no modal window and leaves the form disposed.
                Assert.True(f.IsDisposed);
            }
            // Reset so that later tests run with an empty ucId.
            GlobalVeri.ucId = "";
        }

        [Fact]
        public void SettingsRestoredFromInfoXml_WrittenBackOnlyIntoExistingFile()
        {
            // The shipped default opens the form with the designer's choices.
            using (var f = new FormSepDWG2(DateTime.Now))
            {
                Assert.True(Field<CheckBox>(f, "checkBox2").Checked);
                Assert.True(Field<RadioButton>(f, "rdoOutDirect").Checked);
                Assert.Empty(Field<List<recText>>(f, "textNameList"));
            }
            // para1 0101, output to the test folder, OutSetting 2 and rdOutputToNew 1. Two frame
            // block names are listed, and two name areas are given; the first is mapped to CIRCLE
            // with box fractions 0.75 to 1.0 across and 0.1 to 0.2 up.
            WriteSettings("0101", dir, "1", $@"<OutFramNamesList><outbklNameslist srcName=""TB"" /><outbklNameslist srcName=""A3F"" /></OutFramNamesList>
<fieldpattern blockname="""" /><MapNames><ImeAttr srcName=""图名"" imeName=""CIRCLE"" minxscale=""{0.75}"" miyscale=""{0.1}"" maxxscale=""{1.0}"" maxyscale=""{0.2}"" />
<ImeAttr srcName=""图号"" imeName="""" minxscale=""{0.5}"" miyscale=""{0}"" maxxscale=""{0.7}"" maxyscale=""{0.05}"" /></MapNames>", "2");
            using (var f = new FormSepDWG2(DateTime.Now))
            {
                // The expected tuple shows para1 0101 restoring checkBox2, checkBox3 and checkBox6
                // checked and checkBox5 unchecked.
                Assert.Equal((true, true, false, true), (Field<CheckBox>(f, "checkBox2").Checked, Field<CheckBox>(f, "checkBox3").Checked,
                    Field<CheckBox>(f, "checkBox5").Checked, Field<CheckBox>(f, "checkBox6").Checked));
                Assert.Equal(dir, Field<TextBox>(f, "txtOutputDir").Text);
                // rdOutputToNew 1 restores the new-drawing choice over direct output.
                Assert.True(Field<RadioButton>(f, "rdoNewDwg").Checked);
                Assert.Equal(new[] { "TB", "A3F" }, Field<ListView>(f, "lbSelectedBlockList").Items.Cast<ListViewItem>().Select(i => i.Text));
                var grid = Field<DataGridView>(f, "dataGridView1");
                // Column 0 holds the source name and column 2 the mapped type; an empty imeName
                // leaves column 2 empty.
                Assert.Equal(new[] { "图名|CIRCLE", "图号|" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[2].Value));
                recText first = Field<List<recText>>(f, "textNameList")[0];
                // The fractions are read back as doubles into the first recText; they are relative
                // to the frame's width and height.
                Assert.Equal((0.75, 0.1, 1.0, 0.2), (first.minScaleX, first.minScaleY, first.maxScaleX, first.maxScaleY));
                // Kept so the later write-back can be shown to leave MapNames untouched.
                string before = Root(Settings).SelectSingleNode("MapNames").OuterXml;

                Field<CheckBox>(f, "checkBox2").Checked = false;
                Field<RadioButton>(f, "rdoOutDirect").Checked = true;
                // LoadXML writes into the settings file. The expected values show para1, the
                // folder and rdOutputToNew unchanged despite the control changes just made, while
                // OutSetting becomes 1.
                Call(f, "LoadXML");
                XmlElement root = Root(Settings);
                Assert.Equal(("0101", dir, "1", "1"), (root.GetAttribute("para1"), root.GetAttribute("txtOutputDir"), root.GetAttribute("rdOutputToNew"), root.GetAttribute("OutSetting")));
                Assert.Equal(2, root.SelectNodes("OutFramNamesList/outbklNameslist").Count);
                Assert.Equal(before, root.SelectSingleNode("MapNames").OuterXml);

                // Replacing a restored name before any scan asks for the frame first.
                Open(TwoFrames);
                // Frame corners, then a text pick given as entity handle and point, then the two
                // corners of the name area inside the frame.
                Answers("0,0", "420,297", "22 331,41", "320,35", "420,50");
                // Column 1 is the replace button. With no scan done yet, the handler asks for the
                // frame corners first.
                Call(f, "dataGridView1_CellContentClick", grid, new DataGridViewCellEventArgs(1, 0));
                first = Field<List<recText>>(f, "textNameList")[0];
                // Measured from the frame's lower-left corner at 0,0, the area starts 320/420 ≈
                // 0.762 across and 35/297 ≈ 0.118 up. The text is replaced and the CIRCLE mapping
                // is kept.
                Assert.Equal(("一层平面", "CIRCLE", 320 / 420.0, 35 / 297.0), (first.textContent, first.imeName, first.minScaleX, first.minScaleY));

                File.Delete(Settings);
                // With the file deleted, LoadXML does not create it again.
                Call(f, "LoadXML");
                Assert.False(File.Exists(Settings));
            }
        }

        [Fact]
        public void AttributeMappingRoundTrip()
        {
            WriteSettings("1000", "", "0", @"<OutFramNamesList /><fieldpattern blockname=""A3F""><ImeAttr srcName=""图号"" imeName=""LINE"" /><ImeAttr srcName=""日期"" imeName="""" /></fieldpattern><MapNames />");
            string before = Root(Settings).SelectSingleNode("fieldpattern").OuterXml;
            using (var f = new FormSepDWG2(DateTime.Now))
            {
                Assert.Equal("名称：A3F", Field<Label>(f, "lblCurBlockName").Text);
                Assert.Equal(new[] { "图号|LINE", "日期|" }, Field<DataGridView>(f, "dataGridView2").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value));
                // The mode comes back with its mapping, so the next 完成 keeps naming from the attribute.
                Assert.True(Field<RadioButton>(f, "rdoByAttribute").Checked);
                Call(f, "LoadXML");
            }
            Assert.Equal("0", Root(Settings).GetAttribute("OutSetting"));
            Assert.Equal(before, Root(Settings).SelectSingleNode("fieldpattern").OuterXml);
        }

        [Fact]
        public void NameTexts_ScanMapClearReplaceDelete_EmptySelectionsRefused()
        {
            // Adds two texts inside the first frame, at heights 60 and 80.
            Open(TwoFrames + "TEXT 50 330,60 5 \"设计\"\nTEXT 51 330,80 5 \"审核\"\n");
            using (FormSepDWG2 f = Shown(2))
            {
                var grid = Field<DataGridView>(f, "dataGridView1");
                var names = Field<ListView>(f, "lsvOutPutTextName");
                List<recText> list() => Field<List<recText>>(f, "textNameList");
                // With no grid row chosen, both mapping and deleting are refused with a message
                // box.
                Assert.Equal(new[] { "请选择一个名称" }, Click(f, "btnEditMap_Click"));
                Assert.Equal(new[] { "请选择一个名称" }, Click(f, "btnDelChName_Click"));

                // Frame corners in any order; a pick outside the frame and a repeated text are refused.
                Answers("420,297", "0,0", "40 1001,41", "22 331,41", "320,35", "420,50", "22 331,41", "50 331,61", "420,70", "320,55", "");
                // Refusals are printed on the command line and show no message box.
                string log = Out(() => Assert.Empty(Click(f, "btnScanNames_Click")));
                Assert.Contains("请选择图框内的名称", log);
                Assert.Contains("已有此占位文字，重新选择:", log);
                Assert.True(f.Visible);
                Assert.Equal(new[] { "一层平面", "设计" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                // Fractions of the 420 by 297 frame: x runs from 320/420 to 420/420 = 1.0 and y
                // from 35/297 to 50/297.
                Assert.Equal((320 / 420.0, 35 / 297.0, 1.0, 50 / 297.0), (list()[0].minScaleX, list()[0].minScaleY, list()[0].maxScaleX, list()[0].maxScaleY));
                // A second scan is refused while the list still holds names.
                Assert.Equal(new[] { "请先清空列表，再添加" }, Click(f, "btnScanNames_Click"));

                grid.CurrentCell = grid.Rows[1].Cells[0];
                // A row is chosen but no type is picked in lsvOutPutTextName, so mapping is
                // refused.
                Assert.Equal(new[] { "请选择一个图块名" }, Click(f, "btnEditMap_Click"));
                Pick(names, 2);
                Click(f, "btnEditMap_Click");
                // Item 2 maps to DIMENSION, which lands in both grid column 2 and the recText.
                Assert.Equal(("DIMENSION", "DIMENSION"), (grid.Rows[1].Cells[2].Value, list()[1].imeName));
                grid.CurrentCell = grid.Rows[0].Cells[0];
                Click(f, "btnEditMap_Click");
                Click(f, "btnDelChName_Click");
                // Mapping row 0 and then deleting clears its type in the grid and the list; the
                // row itself stays.
                Assert.Equal(("", ""), (grid.Rows[0].Cells[2].Value, list()[0].imeName));

                // Replace (button column 1) of row 1, inside the scanned frame: outside and listed texts refused.
                Answers("40 1001,41", "22 331,41", "51 331,81", "300,75", "420,95");
                log = Out(() => Call(f, "dataGridView1_CellContentClick", grid, new DataGridViewCellEventArgs(1, 1)));
                Assert.Contains("请选择图框内的名称", log);
                Assert.Contains("已有此占位文字，重新选择:", log);
                // The row takes the new text and keeps its DIMENSION mapping.
                Assert.Equal(("审核", "DIMENSION"), (grid.Rows[1].Cells[0].Value, grid.Rows[1].Cells[2].Value));
                // minScaleY is 75/297, the lower edge of the new area.
                Assert.Equal(("审核", "DIMENSION", 75 / 297.0), (list()[1].textContent, list()[1].imeName, list()[1].minScaleY));

                // A double click on a name cell removes that row from the grid and from
                // textNameList together.
                Call(f, "dataGridView1_CellContentDoubleClick", grid, new DataGridViewCellEventArgs(0, 0));
                Assert.Equal(new[] { "审核" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                Assert.Equal(new[] { "审核" }, list().Select(r => r.textContent));
            }
        }

        [Fact]
        public void AttributeBlockPicked_TagsListed_MappedAndCleared()
        {
            Open(TwoFrames);
            using (FormSepDWG2 f = Shown(2))
            {
                var grid = Field<DataGridView>(f, "dataGridView2");
                // Text 22 is refused as not a block; the second pick, reference 30, is an A3F
                // insert.
                Answers("22 331,41", "30 600,100");
                string log = Out(() => Click(f, "btnGetCur_C3DPatternBlock_Click"));
                Assert.Contains("请选图块", log);
                Assert.Equal("名称：A3F", Field<Label>(f, "lblCurBlockName").Text);
                // Only the block's attribute tags are listed; A3F defines one.
                Assert.Equal(new[] { "图号" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Item 6 of lsvOutputBlockList maps to LINE, as the next assertions show.
                Pick(Field<ListView>(f, "lsvOutputBlockList"), 6);
                // With a row and an item both chosen, no message box appears.
                Assert.Empty(Click(f, "btnModifyC3DPatternMap_Click"));
                // AttrNameDic maps tag to type and is kept in step with grid column 1.
                var map = Field<SortedList<string, string>>(f, "AttrNameDic");
                Assert.Equal(("LINE", "LINE"), (grid.Rows[0].Cells[1].Value, map["图号"]));
                // Clearing sets the mapping of the current row to an empty string and keeps the
                // key.
                Click(f, "btnModifyPatternAttri_Click");
                Assert.Equal(("", ""), (grid.Rows[0].Cells[1].Value, map["图号"]));
            }
        }

        [Fact]
        public void ManualBlockList_AddEachOnceRemoveClear_ManualFrameFoundBySearch()
        {
            // Adds block TB, a 100 by 50 rectangle, inserted at 1000,0 beside the two A3F frames.
            Document doc = Open(TwoFrames + "BLOCK TB\nLWPOLYLINE 1 closed 0,0 100,0 100,50 0,50\nENDBLOCK\nINSERT 60 TB 1000,0\n");
            using (FormSepDWG2 f = Shown(1))
            {
                var blocks = Field<ListView>(f, "lbSelectedBlockList");
                // Checking checkBox3 shows the manual block group.
                Field<CheckBox>(f, "checkBox3").Checked = true;
                Assert.True(Field<GroupBox>(f, "gbSetManully").Visible);
                // One selection line with four handles: three block references and a text. The
                // text adds nothing, and A3F is listed once although it is inserted twice.
                Answers("20 30 60 22");
                Click(f, "button9_Click");
                // A window from 0,0 to 2000,400 takes every reference again; names already listed
                // are not added twice.
                Answers("0,0 2000,400");
                Click(f, "button9_Click");
                Assert.Equal(new[] { "A3F", "TB" }, blocks.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Selects A3F so that the next handler removes only it.
                Pick(blocks, 0);
                Click(f, "btnClearUpBlocks_Click");
                Assert.Equal(new[] { "TB" }, blocks.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Added directly so that clearing is shown to empty any content.
                blocks.Items.Add("A3F");
                Click(f, "btnClearAllBlocks_Click");
                Assert.Empty(blocks.Items);

                // Opposite corners of a manual frame, the top-right one first; afterwards the form
                // is shown again.
                Answers("1500,300", "1100,10");
                Click(f, "btnSetAuto_Manully_Click");
                Assert.True(f.Visible);
            }
            // The manual frame is appended to the open drawing's current space, so it is the last
            // entity read.
            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)t.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead);
                List<Entity> all = ms.Cast<ObjectId>().Select(id => (Entity)t.GetObject(id, OpenMode.ForRead)).ToList();
                var frame = (Polyline)all.Last();
                Assert.True(frame.Closed);
                // The vertices start at the lower-left corner and run counterclockwise, whichever
                // order the corners were given in.
                Assert.Equal(new[] { "1100,10", "1500,10", "1500,300", "1100,300" }, Enumerable.Range(0, 4).Select(i => frame.GetPoint2dAt(i)).Select(p => p.X + "," + p.Y));
                // With false and an empty block name list, FindFrames does not count the block
                // references, so the manual rectangle is the single frame found.
                Extents3d found = Assert.Single(new SeperateClass().FindFrames(all, false, new List<string>()));
                Assert.Equal((1100.0, 10.0, 1500.0, 300.0), (found.MinPoint.X, found.MinPoint.Y, found.MaxPoint.X, found.MaxPoint.Y));
            }
        }

        [Fact]
        public void HelpButtonShowsFormHelp_TitleBarHelpOpensTheDocument()
        {
            // GlobalVeri.filePath is written with backslashes; they are turned into the platform
            // separator.
            string doc = GlobalVeri.filePath.Replace('\\', Path.DirectorySeparatorChar), marker = Path.Combine(dir, "opened");
            // An existing help document is moved aside here and moved back in finally.
            string keep = File.Exists(doc) ? doc + ".keep" : null;
            if (keep != null) File.Move(doc, keep);
            try
            {
                using (var f = new FormSepDWG2(DateTime.Now))
                {
                    // The help button opens FormHelp modally, and Modal records it by type name.
                    Assert.Equal(new[] { "FormHelp" }, Click(f, "btnHelp_Click"));
                    Assert.True(f.HelpButton);
                    Call(f, "FormSepDWG2_HelpButtonClicked", f, new CancelEventArgs());
                    // With no document at the path, the title-bar handler starts nothing.
                    Assert.False(File.Exists(marker));
                    // Opened through the shell: an executable stand-in document records its start
                    // instead of launching a viewer.
                    File.WriteAllText(doc, "#!/bin/sh\necho \"$0\" > '" + marker + "'\n");
                    // chmod is waited for, so the file is executable before the handler starts it.
                    Process.Start("chmod", "+x '" + doc + "'").WaitForExit();
                    Call(f, "FormSepDWG2_HelpButtonClicked", f, new CancelEventArgs());
                    // Polls up to 50 times at 100 ms, five seconds in all, because the started
                    // process runs on its own.
                    for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
                    // The script echoes $0, its own path, which shows the handler started exactly
                    // the help document path.
                    Assert.Equal(doc, File.ReadAllText(marker).Trim());
                }
            }
            finally
            {
                File.Delete(doc);
                if (keep != null) File.Move(keep, doc);
            }
        }

        [Fact]
        public void Finish_RefusesMissingFolder_ThenWritesOneDwgPerFrameNamedFromMappedText()
        {
            Open(TwoFrames);
            string output = Path.Combine(dir, "out");
            var seen = new List<string>();
            string log = "";
            // Created before the timer so the tick can reach it; it is shown modally below.
            var f = new FormSepDWG2(DateTime.Now);
            // The SEPDWG command shows the form modally; the user's steps run inside its loop.
            var script = new System.Windows.Forms.Timer { Interval = 100 };
            script.Tick += (s, e) =>
            {
                // Stopped at once so the scripted steps run a single time.
                script.Stop();
                log = Out(() =>
                {
                    Click(f, "nextButton_Click");
                    // Frame corners, text 22 with its area 320,35 to 420,50, then an empty line to
                    // end the scan.
                    Answers("0,0", "420,297", "22 331,41", "320,35", "420,50", "");
                    Click(f, "btnScanNames_Click");
                    var grid = Field<DataGridView>(f, "dataGridView1");
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    Pick(Field<ListView>(f, "lsvOutPutTextName"), 1);
                    Click(f, "btnEditMap_Click");
                    Click(f, "nextButton_Click");
                    // Finish with an empty folder box prints an alert and shows no message box.
                    seen.AddRange(Click(f, "btnFinished_Click"));
                    // A folder that does not exist yet gives the second alert.
                    Field<TextBox>(f, "txtOutputDir").Text = output;
                    seen.AddRange(Click(f, "btnFinished_Click"));
                    Directory.CreateDirectory(output);
                    // With the folder present, Finish writes the drawings and shows its completion
                    // message once.
                    seen.AddRange(Click(f, "btnFinished_Click"));
                });
                // Closing ends ShowDialog and hands control back to the test.
                f.Close();
            };
            script.Start();
            f.ShowDialog();
            script.Dispose();
            f.Dispose();
            Assert.Contains("[ALERT] 请输出文件路径", log);
            Assert.Contains("[ALERT] 绘图文件路径不存在", log);
            Assert.Equal(new[] { "输出DWG完成" }, seen);
            // One drawing per A3F frame. Each is named from the text found at the same relative
            // place in its frame, so the second name comes from the text at x 830 in the frame at
            // 500.
            Assert.Equal(new[] { "一层平面.dwg", "二层平面.dwg" }, Written(output));
            // The name-text mode is saved as OutSetting 1.
            Assert.Equal("1", Root(Settings).GetAttribute("OutSetting"));
            var (entities, styles) = Read(Path.Combine(output, "二层平面.dwg"));
            // The second drawing holds only what lay inside its frame: the frame reference, its
            // title text and its line. Text 40 at x 1000 is left out.
            Assert.Equal(new[] { "INSERT A3F", "TEXT 二层平面", "Line" }, entities);
            TextStyleTableRecord hz = styles.Single(st => st.Name == "HZ");
            // ObliquingAngle is stored in radians; 15 degrees (about 0.2618) is converted back and
            // rounded to six places.
            Assert.Equal(("hztxt.shx", "gbcbig.shx", 15.0), (hz.FileName, hz.BigFontFileName, Math.Round(hz.ObliquingAngle * 180 / Math.PI, 6)));
            // The unused style FS is carried into the output as well.
            Assert.Equal("fs.shx", styles.Single(st => st.Name == "FS").FileName);
        }

        [Fact]
        public void Finish_AttributeMode_NamesFilesFromTheFrameBlocksMappedAttribute()
        {
            Open(TwoFrames);
            string output = Path.Combine(dir, "out");
            Directory.CreateDirectory(output);
            using (FormSepDWG2 f = Shown(2))
            {
                // Handle 20 alone, with no point, picks the first A3F reference.
                Answers("20");
                Click(f, "btnGetCur_C3DPatternBlock_Click");
                var grid = Field<DataGridView>(f, "dataGridView2");
                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Maps tag 图号, so the files below are named from its value in each frame.
                Pick(Field<ListView>(f, "lsvOutputBlockList"), 1);
                Click(f, "btnModifyC3DPatternMap_Click");
                Field<RadioButton>(f, "rdoByAttribute").Checked = true;
                Click(f, "nextButton_Click");
                Field<TextBox>(f, "txtOutputDir").Text = output;
                Assert.Equal(new[] { "输出DWG完成" }, Click(f, "btnFinished_Click"));
            }
            // The file names are the attribute values of the two references.
            Assert.Equal(new[] { "A-001.dwg", "A-002.dwg" }, Written(output));
            Assert.Contains("TEXT 一层平面", Read(Path.Combine(output, "A-001.dwg")).entities);
        }

        [Fact]
        public void ExportFrameSearch_BlocksByNameOrList_RectanglePolylines_NestedDropped()
        {
            // A3F at the origin with rectangle 30 inside it, TB at 1000,0, a 400 by 300 rectangle
            // at 500, triangle 60 and open polyline 70.
            Open(@"BLOCK A3F
LWPOLYLINE 1 closed 0,0 420,0 420,297 0,297
ENDBLOCK
BLOCK TB
LWPOLYLINE 2 closed 0,0 100,0 100,50 0,50
ENDBLOCK
INSERT 20 A3F 0,0
LWPOLYLINE 30 closed 10,10 100,10 100,60 10,60
INSERT 40 TB 1000,0
LWPOLYLINE 50 closed 500,0 900,0 900,300 500,300
LWPOLYLINE 60 closed 1200,0 1300,0 1250,80
LWPOLYLINE 70 open 1400,0 1500,0 1500,50 1400,50
", "site.dwg");
            string lists = @"<OutFramNamesList><outbklNameslist srcName=""TB"" /></OutFramNamesList><fieldpattern blockname="""" /><MapNames />";
            // para1 1100 with TB listed by name; output goes to folder a.
            WriteSettings("1100", dir + "/a", "", lists);
            Directory.CreateDirectory(dir + "/a");
            new SeperateClass().ExportDrawings();
            // Three frames are found: the A3F reference, the TB reference and the 500 to 900
            // rectangle. Rectangle 30 inside A3F is dropped, and neither the triangle nor the open
            // polyline counts. The files take the drawing name plus _n.
            Assert.Equal(new[] { "site_1.dwg", "site_2.dwg", "site_3.dwg" }, Written(dir + "/a"));
            // site_2 holds just the TB reference.
            Assert.Equal(new[] { "INSERT TB" }, Read(dir + "/a/site_2.dwg").entities);
            // Without the block rules the inner rectangle is a frame of its own.
            WriteSettings("0000", dir + "/b", "", lists);
            Directory.CreateDirectory(dir + "/b");
            new SeperateClass().ExportDrawings();
            // Only model space rectangles 30 and 50 are frames now, so two files are written.
            Assert.Equal(new[] { "site_1.dwg", "site_2.dwg" }, Written(dir + "/b"));
            // site_2 holds only its own polyline.
            Assert.Equal(new[] { "Polyline" }, Read(dir + "/b/site_2.dwg").entities);
        }

        [Fact]
        public void ExportNaming_EmptyAreasKeepTheirPlace_NoTextFallsBackToDrawingName_RepeatsNumbered()
        {
            // Three 100 by 100 squares. The first has A at x 10 and C at x 80, the second is
            // empty, and the third repeats A and C.
            Open(@"LWPOLYLINE 1 closed 0,0 100,0 100,100 0,100
TEXT 2 10,10 2 ""A""
TEXT 3 80,10 2 ""C""
LWPOLYLINE 4 closed 200,0 300,0 300,100 200,100
LWPOLYLINE 5 closed 400,0 500,0 500,100 400,100
TEXT 6 410,10 2 ""A""
TEXT 7 480,10 2 ""C""
", "site.dwg");
            // Builds a MapNames area over the given x fractions and the bottom fifth of the frame,
            // y 0 to 0.2.
            string area(string ime, double x0, double x1) => $@"<ImeAttr srcName=""x"" imeName=""{ime}"" minxscale=""{x0}"" miyscale=""{0}"" maxxscale=""{x1}"" maxyscale=""{0.2}"" />";
            // Four areas: 图名 over x 0 to 0.3, 图号 over 0.35 to 0.6, and both an unmapped area and
            // 版次 over 0.7 to 1.
            WriteSettings("0000", dir, "1", "<OutFramNamesList /><fieldpattern blockname=\"\" /><MapNames>" + area("图名", 0, 0.3) + area("图号", 0.35, 0.6) + area("", 0.7, 1) + area("版次", 0.7, 1) + "</MapNames>");
            new SeperateClass().ExportDrawings();
            // Output goes into the folder holding the source, so site.dwg is the source drawing
            // itself. The name parts are joined with underscores, and the empty middle part leaves
            // a double underscore. The third square repeats the first name and gets _3 from its
            // position. The empty second square falls back to the drawing name as site_2.
            Assert.Equal(new[] { "A__C.dwg", "A__C_3.dwg", "site.dwg", "site_2.dwg" }, Written(dir));
        }
    }
}
