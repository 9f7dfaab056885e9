/*
 * Drives the batch-plot command and its FormPrintAlpha window end to end, and calls PrintFile,
 * IsHorizontal and SizeHorizontal directly. Each test writes plain-text drawings and an
 * X_Print_Params.xml into a per-instance temp folder. It then sets the window's private controls
 * through reflection and checks message texts, plot records, status cells and the settings written
 * back. The constructor redirects two environment variables, adds one device to the private
 * PlotCatalog.Devices table and opens a drawing; Dispose undoes all of this and resets
 * GlobalV.ucId. xUnit builds a new instance per test case, so each case gets a fresh folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using WinApp = System.Windows.Forms.Application;

namespace syteria.Tests
{
    /// <summary>
    /// The BATCHPLOT command and FormPrintAlpha on the AutoCAD stand-in. %APPDATA% (XDG_CONFIG_HOME under
    /// Mono) and the plot spool point into a temp folder that is removed afterwards.
    /// </summary>
    public sealed class BatchPlotTests : IDisposable
    {
        /// <summary>
        /// Used by Field, by RunCommand to read the message box text, and to reach the private
        /// PrintFile method.
        /// </summary>
        const BindingFlags Priv = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The number after the entity type is repeated in each plot record, which lets the first
        /// test tell which drawing went into which output. Wide is 420 across by 297 high, and Tall
        /// is the reverse.
        /// </summary>
        const string Wide = "LWPOLYLINE 10 closed 0,0 420,0 420,297 0,297";
        const string Tall = "LWPOLYLINE 20 closed 0,0 297,0 297,420 0,420";
        // A PDF driver whose media carry 横/竖 in either order (the stand-in's catalogue has none such).
        const string MarkedPdf = "DWG To PDF 横竖.pc3";
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each instance gets its own folder
        /// name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "syteria-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both are kept to be restored in Dispose; when a variable was unset the value is null,
        /// and setting null removes the variable again.
        /// </summary>
        readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly string oldSpool = Environment.GetEnvironmentVariable("ACAD_SPOOL");
        /// <summary>
        /// This static, non-public table maps a device name to its media names and lives for the
        /// whole process, so the entry added in the constructor must be removed in Dispose.
        /// </summary>
        readonly IDictionary devices = (IDictionary)typeof(Document).Assembly
            .GetType("Autodesk.AutoCAD.PlottingServices.PlotCatalog").GetField("Devices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public BatchPlotTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
            Environment.SetEnvironmentVariable("ACAD_SPOOL", Path.Combine(dir, "spool.txt"));
            // The MarkedPdf rows of PrintFileChoosesMediaAndRotation depend on this list: a tall
            // drawing gets the A3 竖横 media at 0°, and a wide one gets the A3 横竖 media at 270°.
            devices[MarkedPdf] = new[] { "ISO_A4_横竖_(297.00_x_210.00_MM)", "ISO_A3_横竖_(420.00_x_297.00_MM)", "ISO_A3_竖横_(297.00_x_420.00_MM)" };
            AcApp.DocumentManager.Open(Drawing("active.dwg", Wide));
        }

        public void Dispose()
        {
            // Closes without saving every document left open, including those opened by tests,
            // before the folder holding their files is deleted.
            foreach (Document d in AcApp.DocumentManager) d.CloseAndDiscard();
            devices.Remove(MarkedPdf);
            // Resets the static value that BatchPlotRefusesAndStaysOpen sets.
            GlobalV.ucId = "";
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            Environment.SetEnvironmentVariable("ACAD_SPOOL", oldSpool);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The name may include a subfolder such as src/a.dwg, which is created. Writing to an
        /// existing name replaces the file, which the first test uses to put back a drawing the
        /// batch removed.
        /// </summary>
        string Drawing(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>X_Print_Params.xml; each row: file_name, layout_tab_name (the drawing's file name), file_path (the output name), config_name (the drawing's folder).</summary>
        string Params(string device, string copies, string folder, params string[][] rows)
        {
            // This sits under the config folder that XDG_CONFIG_HOME points to, so the command
            // reads and rewrites this file.
            string path = Path.Combine(dir, "config", "如来矢量出图", "X_Print_Params.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The copies argument goes into page_range. auto_flag and canonical_config start out
            // placeholder-like, so the asserts after a run can show that the command overwrote
            // them. Every row must have four entries.
            new XElement("print_alpha", new XAttribute("plot_config_name", device), new XAttribute("canonical_config", ""),
                new XAttribute("auto_flag", "A0L0"), new XAttribute("page_range", copies), new XAttribute("folder", folder),
                new XElement("print_list", rows.Select(r => new XElement("file", new XAttribute("file_name", r[0]),
                    new XAttribute("layout_tab_name", r[1]), new XAttribute("file_path", r[2]), new XAttribute("config_name", r[3]))))).Save(path);
            return path;
        }

        /// <summary>
        /// Looks the field up on the runtime type. A missing name gives a NullReferenceException,
        /// and a wrong T gives an InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Priv).GetValue(o);

        /// <summary>
        /// Runs BATCHPLOT as the host would. While its window is open, a timer answers each message box
        /// (keeping its text), runs the steps one by one on the window, then closes a window left open.
        /// </summary>
        static (List<string> messages, bool leftOpen) RunCommand(params Action<FormPrintAlpha>[] steps)
        {
            // The tick handler and the posted step both run on the UI thread, so these locals need
            // no locking.
            var messages = new List<string>();
            bool busy = false, leftOpen = false;
            int next = 0;
            // A Windows Forms timer ticks only while the UI thread pumps messages. The command's
            // window does that while it is open, so the handler runs inside the blocking BatchPlot
            // call.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Boxes are checked first, so a box that a running step shows is answered
                    // before the next step is posted.
                    Form box = WinApp.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    FormPrintAlpha form = WinApp.OpenForms.OfType<FormPrintAlpha>().FirstOrDefault();
                    if (box != null)
                    {
                        messages.Add((string)box.GetType().GetField("msgbox_text", Priv).GetValue(box));
                        box.Close();
                    }
                    else if (form != null && !busy)
                    {
                        // Posted, so that this timer (which does not tick inside its own handler) answers the boxes a step shows.
                        busy = true;
                        // busy stops a second post until this one returns. A step that shows a box
                        // blocks inside this delegate, and the timer keeps ticking from the box's
                        // own loop.
                        form.BeginInvoke((Action)(() =>
                        {
                            // With one step, the first post runs step 0. If the window is still
                            // open on a later tick, next equals Length, so the window is closed
                            // and leftOpen becomes true. If the command closed the window itself,
                            // form stays null and leftOpen stays false.
                            if (next < steps.Length) steps[next++](form);
                            else { leftOpen = true; form.Close(); }
                            busy = false;
                        }));
                    }
                };
                timer.Start();
                // Returns once the window has closed; the timer is then disposed by the using
                // block.
                new Commands().BatchPlot();
            }
            return (messages, leftOpen);
        }

        [Theory]
        [InlineData("DWG To PDF.pc3", ".pdf")]
        [InlineData("PublishToWeb PNG.pc3", ".png")]
        [InlineData("DWF6 ePlot.pc3", ".dwf")]
        public void BatchPlotPlotsEachListedDrawingIntoTheFolderAndSavesTheSettings(string device, string extension)
        {
            string src = Path.GetDirectoryName(Drawing(Path.Combine("src", "a.dwg"), Wide));
            Drawing(Path.Combine("src", "b.dwg"), Tall);
            Drawing(Path.Combine("src", "c.dwg"), Tall);
            Drawing(Path.Combine("src", "d.dwg"), "LINE 30");
            // FullName is used so that the folder attribute read back at the end matches this
            // string exactly.
            string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            // An unreadable drawing (d) is reported and kept while the rows after it still plot; a repeated file_path gets "_2".
            string xml = Params(device, "1", outDir, new[] { "一层平面", "a.dwg", "plan-a", src }, new[] { "坏图", "d.dwg", "plan-d", src },
                new[] { "二层平面", "b.dwg", "plan-b", src }, new[] { "二层平面副本", "c.dwg", "plan-b", src });
            // Filled inside the step, while the list view still exists, because the window is gone
            // once RunCommand returns.
            string[] statuses = null;

            var run = RunCommand(f =>
            {
                // radQuickMode is the fixed 竖放 choice, so every drawing gets rotation 270 whatever
                // its shape, and 竖放 is saved as auto_flag.
                Field<RadioButton>(f, "radQuickMode").Checked = true;
                Field<ComboBox>(f, "cmbCanonicalMediaName").SelectedItem = "ISO_A3_(297.00_x_420.00_MM)";
                Field<Button>(f, "button1").PerformClick();
                statuses = Field<ListView>(f, "listView1").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray();
            });

            // The expected text joins the folder and file with a backslash, whatever the
            // platform's separator.
            Assert.Equal(new[] { "图纸打开失败：" + src + "\\d.dwg" }, run.messages);
            Assert.False(run.leftOpen);
            // Statuses follow row order; the row of the drawing that failed to open keeps an empty
            // cell.
            Assert.Equal(new[] { "成功", "", "成功", "成功" }, statuses);
            // The c row repeats file_path "plan-b", so its output becomes plan-b_2.
            Assert.Equal(new[] { "plan-a", "plan-b", "plan-b_2" }, Directory.GetFiles(outDir).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
            foreach (var (name, handle) in new[] { ("plan-a", "LWPOLYLINE 10"), ("plan-b", "LWPOLYLINE 20"), ("plan-b_2", "LWPOLYLINE 20") })
            {
                string record = File.ReadAllText(Path.Combine(outDir, name + extension));
                Assert.Contains("device: " + device, record);
                Assert.Contains("media: ISO_A3_(297.00_x_420.00_MM)", record);
                Assert.Contains("rotation: 270", record);
                Assert.Contains("style sheet: monochrome.ctb", record);
                Assert.Contains(handle, record);
            }
            // Each plotted drawing is gone from src; only the one that failed to open remains.
            Assert.Equal(new[] { Path.Combine(src, "d.dwg") }, Directory.GetFiles(src));
            XElement saved = XElement.Load(xml);
            Assert.Equal(device, (string)saved.Attribute("plot_config_name"));
            Assert.Equal("竖放", (string)saved.Attribute("auto_flag"));
            Assert.Equal("ISO_A3_(297.00_x_420.00_MM)", (string)saved.Attribute("canonical_config"));
            Assert.Equal(outDir, (string)saved.Attribute("folder"));

            // A media typed into the box (none of the listed ones selected) is plotted and saved.
            Drawing(Path.Combine("src", "a.dwg"), Wide);
            // a.dwg was removed by the first run, so it was written again just above before this
            // one-row list.
            Params(device, "1", outDir, new[] { "一层平面", "a.dwg", "plan-a", src });
            RunCommand(f =>
            {
                Field<RadioButton>(f, "radQuickMode").Checked = true;
                // Clearing the selection first makes the typed Text, which is not in the list, the
                // value the window sees.
                Field<ComboBox>(f, "cmbCanonicalMediaName").SelectedIndex = -1;
                Field<ComboBox>(f, "cmbCanonicalMediaName").Text = "ISO_A2_(420.00_x_594.00_MM)";
                Field<Button>(f, "button1").PerformClick();
            });
            Assert.Contains("media: ISO_A2_(420.00_x_594.00_MM)", File.ReadAllText(Path.Combine(outDir, "plan-a" + extension)));
            Assert.Equal("ISO_A2_(420.00_x_594.00_MM)", (string)XElement.Load(xml).Attribute("canonical_config"));
        }

        /// <summary>Each refusal leaves the drawing in place, unplotted; the usage seconds are sent after either (guest, signed in).</summary>
        [Theory]
        [InlineData("DWG To PDF.pc3", "1", "", "输出成矢量图，需要指定输出目录。")]
        [InlineData("Default Windows System Printer.pc3", "两份", "42", "输出范围值错误。")]
        public void BatchPlotRefusesAndStaysOpen(string device, string copies, string ucId, string message)
        {
            // Set before the run so the command sees the case's value, "" in the first row and
            // "42" in the second.
            GlobalV.ucId = ucId;
            string drawing = Drawing(Path.Combine("src", "a.dwg"), Wide);
            Params(device, copies, "", new[] { "一层平面", "a.dwg", "plan-a", Path.GetDirectoryName(drawing) });

            // After the click the window is still open on the next tick, so RunCommand closes it
            // and reports leftOpen.
            var run = RunCommand(f => Field<Button>(f, "button1").PerformClick());

            Assert.Equal(new[] { message }, run.messages);
            Assert.True(run.leftOpen);
            Assert.True(File.Exists(drawing));
            // No spool file means nothing was plotted.
            Assert.False(File.Exists(Path.Combine(dir, "spool.txt")));
        }

        /// <summary>PrintFile's media and rotation: auto orientation (radHorizontal, with or without "按图框尺寸") against the drawing's shape, fixed 竖放/横放 against the media's 横/竖.</summary>
        [Theory]
        [InlineData("auto", "DWG To PDF.pc3", Wide, null, "ISO_A4_(210.00_x_297.00_MM)", 0)]
        [InlineData("auto", "DWG To PDF.pc3", Tall, null, "ISO_A3_(297.00_x_420.00_MM)", 0)]
        [InlineData("auto", MarkedPdf, Tall, null, "ISO_A3_竖横_(297.00_x_420.00_MM)", 0)]
        [InlineData("auto", MarkedPdf, Wide, null, "ISO_A3_横竖_(420.00_x_297.00_MM)", 270)]
        [InlineData("auto", "Default Windows System Printer.pc3", Wide, null, "ISO_A4_竖_(210.00_x_297.00_MM)", 270)]
        [InlineData("size", "DWG To PDF.pc3", Wide, "ISO_A4_(210.00_x_297.00_MM)", "ISO_A4_(210.00_x_297.00_MM)", 270)]
        [InlineData("size", "DWG To PDF.pc3", Wide, "ISO_A4_(297.00_x_210.00_MM)", "ISO_A4_(297.00_x_210.00_MM)", 0)]
        [InlineData("size", "Default Windows System Printer.pc3", Wide, "ISO_A4_横_(297.00_x_210.00_MM)", "ISO_A4_横_(297.00_x_210.00_MM)", 270)]
        [InlineData("竖放", "Default Windows System Printer.pc3", Wide, "ISO_A4_横_(297.00_x_210.00_MM)", "ISO_A4_横_(297.00_x_210.00_MM)", 0)]
        [InlineData("竖放", "Default Windows System Printer.pc3", Wide, "ISO_A4_竖_(210.00_x_297.00_MM)", "ISO_A4_竖_(210.00_x_297.00_MM)", 270)]
        [InlineData("横放", "Default Windows System Printer.pc3", Wide, "ISO_A3_竖_(297.00_x_420.00_MM)", "ISO_A3_竖_(297.00_x_420.00_MM)", 270)]
        [InlineData("横放", "Default Windows System Printer.pc3", Wide, "ISO_A3_横_(420.00_x_297.00_MM)", "ISO_A3_横_(420.00_x_297.00_MM)", 0)]
        public void PrintFileChoosesMediaAndRotation(string mode, string device, string drawing, string media, string expectedMedia, int expectedRotation)
        {
            // Built directly, with no command running, so PrintFile is called on a window that is
            // never shown.
            using (var form = new FormPrintAlpha())
            {
                Field<ComboBox>(form, "cmbPlotConfigName").SelectedItem = device;
                Field<CheckBox>(form, "checkAutoRotate").Checked = mode == "size";
                // 竖放 maps to radQuickMode, 横放 to radAutoOrientation, and both auto and size use
                // radHorizontal; only size also ticks checkAutoRotate.
                Field<RadioButton>(form, mode == "竖放" ? "radQuickMode" : mode == "横放" ? "radAutoOrientation" : "radHorizontal").Checked = true;
                if (media != null) Field<ComboBox>(form, "cmbCanonicalMediaName").SelectedItem = media;
                // The second argument opens the drawing read-only.
                var dwg = (AcadDocument)((AcadApplication)AcApp.AcadApplication).Documents.Open(Drawing("p.dwg", drawing), true, Type.Missing);

                // The document, the output folder, 1 and the output name "p" are passed in; the
                // bool result reports whether the plot happened.
                bool plotted = (bool)typeof(FormPrintAlpha).GetMethod("PrintFile", Priv).Invoke(form, new object[] { dwg, dir, 1, "p" });

                Assert.True(plotted);
                Assert.Equal(expectedMedia, dwg.ActiveLayout.CanonicalMediaName);
                // PlotRotation counts quarter turns, so Degrees270 (value 3) × 90 gives 270.
                Assert.Equal(expectedRotation, (int)dwg.ActiveLayout.PlotRotation * 90);
                dwg.Close(false, Type.Missing);
            }
        }

        /// <summary>Wider than tall counts the curves of nested blocks; leaders (also inside blocks), dimensions and texts do not count.</summary>
        [Theory]
        [InlineData(true, "INSERT 4 OUTER 0,0")]
        [InlineData(false, "LINE 4 0,0 200,0")]
        public void IsHorizontalMeasuresCurvesOfTheCurrentSpace(bool expected, string wide)
        {
            // With the INSERT, the counted curves are INNER's 400-long line and the 200-high line,
            // a 400 × 200 outline, so the drawing is wider than tall. With the 200-long LINE
            // instead, the outline is 200 × 200, which is not wider. The leaders (900 and 1000),
            // the dimension and the text at 2000 would make the drawing tall if counted.
            AcApp.DocumentManager.Open(Drawing("h.dwg", "BLOCK INNER", "LINE 1 0,0 400,0", "ENDBLOCK", "BLOCK OUTER", "INSERT 2 INNER 0,0",
                "LEADER 3 0,0 0,900", "ENDBLOCK", wide, "LINE 5 0,0 0,200", "LEADER 6 0,0 0,1000", "DIMENSION 7 0,0 0,1000 5,500",
                "TEXT 8 0,0 2000 \"tall\""));

            Assert.Equal(expected, ClassPrint.IsHorizontal());
            // A construction line has no extents: the outline is measured without it.
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                // A vertical construction line would make the outline unbounded in height if it
                // were measured.
                var xline = new Xline { UnitDir = new Vector3d(0, 1, 0) };
                ((BlockTableRecord)t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(xline);
                t.AddNewlyCreatedDBObject(xline, true);
                t.Commit();
            }
            Assert.Equal(expected, ClassPrint.IsHorizontal());
        }

        /// <summary>
        /// Only the first size has two numbers in order inside brackets with the width larger. The
        /// others are taller, square, have one number, have a malformed number, have no brackets or
        /// have reversed brackets.
        /// </summary>
        [Theory]
        [InlineData("ISO_A3_(420.00_x_297.00_MM)", true)]
        [InlineData("A4 (210x297)", false)]
        [InlineData("(297x297)", false)]
        [InlineData("(420)", false)]
        [InlineData("(4.2.0x297)", false)]
        [InlineData("420x297", false)]
        [InlineData(")420x297(", false)]
        public void SizeHorizontalReadsWidthAndHeightInBrackets(string framesize, bool expected)
        {
            Assert.Equal(expected, ClassPrint.SizeHorizontal(framesize));
        }
    }
}
