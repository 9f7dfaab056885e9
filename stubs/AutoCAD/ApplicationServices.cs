// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices (+ .Core) namespace: the Application
// (documents, alerts, system variables, dialogs), Document, DocumentCollection, DocumentLock; and
// Autodesk.AutoCAD.Windows.Window (the host's main window). Alerts print "[ALERT] message" to the
// console instead of a modal box, so runs and tests are not blocked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["BACKGROUNDPLOT"] = (short)2, ["TILEMODE"] = (short)1, ["FILEDIA"] = (short)1, ["CMDECHO"] = (short)1
        };
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Autodesk.AutoCAD.Windows.Window MainWindow { get; } = new Autodesk.AutoCAD.Windows.Window();
        public static void ShowAlertDialog(string message) => Console.Out.WriteLine("[ALERT] " + message);
        /// <summary>Any name can be set; reading one never set throws eInvalidInput.</summary>
        public static void SetSystemVariable(string name, object value) => variables[name] = value;
        public static object GetSystemVariable(string name) =>
            variables.TryGetValue(name, out object v) ? v : throw new AcException(ErrorStatus.InvalidInput, name);
        public static DialogResult ShowModalDialog(Form formToShow) => formToShow.ShowDialog();
        /// <summary>The host window has no handle (console host), so the form is shown without owner.</summary>
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow) =>
            owner == null || owner.Handle == IntPtr.Zero ? formToShow.ShowDialog() : formToShow.ShowDialog(owner);
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => ShowModalDialog(owner, formToShow);
        /// <summary>Shows the form; the host keeps its message loop running until every form is closed.</summary>
        public static void ShowModelessDialog(Form formToShow) => formToShow.Show();
    }

    /// <summary>Held while a command changes a document; the count is <see cref="Document.LockCount"/>.</summary>
    public sealed class DocumentLock : DisposableWrapper
    {
        readonly Document document;
        internal DocumentLock(Document d) { document = d; d.LockCount++; }
        protected override void DeleteUnmanagedObject() => document.LockCount--;
    }

    public partial class Document : DisposableWrapper
    {
        internal Document(Database database, string name, bool readOnly)
        {
            Database = database; Name = name; IsReadOnly = readOnly;
            Editor = new Editor(this);
        }
        /// <summary>The drawing's file path.</summary>
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public bool IsReadOnly { get; }
        public int LockCount { get; internal set; }
        public DocumentLock LockDocument() => new DocumentLock(this);
        public void CloseAndDiscard() => Application.DocumentManager.Remove(this);
        public void CloseAndSave(string fileName) { Database.SaveAs(fileName, DwgVersion.Current); Application.DocumentManager.Remove(this); }
        public override string ToString() => Name;
    }

    public partial class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        Document active;
        internal DocumentCollection() { }
        public int Count => documents.Count;
        /// <summary>The active document; setting it (stand-in code, tests) also makes its database the working database.</summary>
        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value != null && !documents.Contains(value)) documents.Add(value);
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }
        /// <summary>Reads the drawing file (format: DrawingFile.cs) and makes it the active document.</summary>
        public Document Open(string fileName) => Open(fileName, false, null);
        public Document Open(string fileName, bool forReadOnly) => Open(fileName, forReadOnly, null);
        public Document Open(string fileName, bool forReadOnly, string password)
        {
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(Environment.CurrentDirectory, fileName);
            var db = new Database(false, false);
            db.ReadDwgFile(path, FileShare.Read, true, password);
            var doc = new Document(db, path, forReadOnly);
            MdiActiveDocument = doc;
            return doc;
        }
        internal void Remove(Document doc)
        {
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }
        public IEnumerator GetEnumerator() => documents.ToArray().GetEnumerator();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The same application services under the Core namespace.</summary>
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
        public static void ShowAlertDialog(string message) => Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(message);
        public static void SetSystemVariable(string name, object value) => Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable(name, value);
        public static object GetSystemVariable(string name) => Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable(name);
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The host's main window. acad.exe here is a console host without a window, so Handle is zero.</summary>
    public sealed class Window : System.Windows.Forms.IWin32Window
    {
        internal Window() { }
        public IntPtr Handle => IntPtr.Zero;
        public string Text => "AutoCAD stand-in";
    }
}
