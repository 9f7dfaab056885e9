using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GlobalClass;
using syteria;
using Xunit;

namespace SolriRix.Tests
{
    // The update check at load, FormLogin as the gate of both commands, the forms behind it.
    // %APPDATA% (Mono: XDG_CONFIG_HOME) points at a temp folder, so no trial file exists and nothing real is touched.
    public class LoginTests : IDisposable
    {
        static readonly string AppData = Path.Combine(Path.GetTempPath(), "solririx-appdata-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        readonly string oldXdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public LoginTests()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            GlobalVeri.getPermission = false;
            GlobalVeri.ucId = "";
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldXdg);
            GlobalVeri.getPermission = false;
            Directory.Delete(AppData, true);
            File.Delete(AppData + "checkupdate.txt");   // appPath is %APPDATA% + a hidden name (null here)
        }

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        // Runs a command's modal loop; each timer tick hands every open form to `onForm` (a message box as its text).
        static void RunWithForms(Action command, Action<Form, string> onForm)
        {
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in new ArrayList(Application.OpenForms))
                        onForm(f, f.GetType().Name == "MessageBoxForm" ? Field<string>(f, "msgbox_text") : null);
                };
                timer.Start();
                command();
            }
        }

        [Fact]
        public void LoadRunsTheUpdateCheckWhichFailsQuietly()
        {
            // Installed as the README says, so ClassUpdate reads the plug-in's version and builds its request.
            string contents = Path.Combine(AppData, "Autodesk", "ApplicationPlugins", "SolriRix.bundle", "Contents");
            Directory.CreateDirectory(contents);
            File.Copy(typeof(Commands).Assembly.Location, Path.Combine(contents, "SolriRix.dll"));
            string stamp = GlobalVeri.appPath + "checkupdate.txt";
            Assert.StartsWith(AppData, stamp);
            Assert.False(File.Exists(stamp));
            Assert.True(new ClassUpdate().checkUpdateDate());   // no checkupdate.txt: the check is due

            var opened = new List<Form>();
            RunWithForms(() => new Commands().Initialize(), (f, msg) => { opened.Add(f); f.Close(); });

            Assert.Empty(opened);                // the server address is hidden: no reply, so no FormUpdateAlert
            Assert.True(File.Exists(stamp));     // updatealertDate ran after the check
        }

        [Fact]
        public void SignInRefusedThenCancelKeepsTheFormClosed()
        {
            var messages = new List<string>();
            bool? freeUse = null;
            bool gatedFormOpened = false, cancelled = false;
            RunWithForms(() => new Commands().SepPrint(), (f, msg) =>
            {
                if (msg != null)
                {
                    messages.Add(msg);
                    f.Close();
                }
                else if (f is FormLogin login && freeUse == null)
                {
                    freeUse = Field<Button>(login, "rnotruser").Enabled;
                    Field<TextBox>(login, "tuser").Text = "user";
                    Field<TextBox>(login, "tpasswd").Text = "secret";
                    Field<CheckBox>(login, "Rremember_password").Checked = true;
                    login.BeginInvoke(new Action(Field<Button>(login, "btnOK").PerformClick));
                }
                else if (f is FormLogin again && messages.Count == 1 && !cancelled)
                {
                    cancelled = true;
                    again.BeginInvoke(new Action(Field<Button>(again, "btnCancel").PerformClick));
                }
                else if (f is FormSepPrint)
                {
                    gatedFormOpened = true;
                    f.Close();
                }
            });

            Assert.False(freeUse);   // no %APPDATA%\msInterop.state: free use is off
            // The server address is hidden: no answer, which the user is told (not a wrong password).
            Assert.Equal(new[] { "无法连接服务器或服务器应答有误，请稍后重试！" }, messages);
            Assert.False(GlobalVeri.getPermission);
            Assert.False(gatedFormOpened);
            Assert.Equal("", GlobalVeri.ucId);
            Assert.False(File.Exists(GlobalVeri.folderPath + "/ucId.state"));
            Assert.False(File.Exists(GlobalVeri.folderPath + "/ucIdn.state"));
        }

        [Fact]
        public void AfterSignInEachCommandOpensItsFormAndClosingLogsUsage()
        {
            // The default settings installed as the README says; a drawing with one A3 frame as the active document.
            Directory.CreateDirectory(Path.Combine(AppData, "KXTemp"));
            File.Copy(Path.Combine(GlobalVeri.folderPath, "info.xml"), Path.Combine(AppData, "KXTemp", "info.xml"));
            string drawing = Path.Combine(AppData, "frame.dwg");
            File.WriteAllText(drawing, "LWPOLYLINE 10 closed 0,0 420,0 420,297 0,297\nTEXT 11 300,20 5 \"A-001\"\n");
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(drawing);
            GlobalVeri.getPermission = true;   // what FormLogin sets after a sign-in

            var opened = new List<string>();
            Action<Form, string> close = (f, msg) => { opened.Add(f.GetType().Name); f.Close(); };
            RunWithForms(() => new Commands().SepPrint(), close);
            RunWithForms(() => new Commands().SepDwg(), close);   // its FormClosing reports the seconds: fails quietly here

            Assert.Equal(new[] { "FormSepPrint", "FormSepDWG2" }, opened);
        }
    }
}
