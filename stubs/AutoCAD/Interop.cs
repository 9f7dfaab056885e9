// Stand-in for AutoCAD's COM automation objects (type library Autodesk.AutoCAD.Interop):
// AcadApplication (Application.AcadApplication), AcadDocuments, AcadDocument, AcadPlot, and
// DocumentExtension.GetAcadDocument. They work on the stand-in's documents: Documents.Open opens a
// drawing as the active document, ActiveLayout is its "Model" layout (Layout.cs), SetVariable sets
// the application's system variables, the zooms set the view a Display plot shows, and AcadPlot plots
// through PlotCatalog.Plot (record format and spool file: PlotCatalog.cs).
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.PlottingServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        /// <summary>The COM application object (an Interop.AcadApplication).</summary>
        public static object AcadApplication => Autodesk.AutoCAD.Interop.AcadApplication.Instance;
    }

    public static class DocumentExtension
    {
        /// <summary>The COM document object (an Interop.AcadDocument) of the document.</summary>
        public static object GetAcadDocument(this Document doc) => Autodesk.AutoCAD.Interop.AcadApplication.Instance.Of(doc);
    }
}

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        internal static readonly AcadApplication Instance = new AcadApplication();
        readonly ConditionalWeakTable<Document, AcadDocument> documents = new ConditionalWeakTable<Document, AcadDocument>();
        AcadApplication() { Documents = new AcadDocuments(this); }

        internal AcadDocument Of(Document doc) => doc == null ? null : documents.GetValue(doc, d => new AcadDocument(d));
        public AcadDocuments Documents { get; }
        public AcadDocument ActiveDocument
        {
            get => Of(AcApp.DocumentManager.MdiActiveDocument);
            set => AcApp.DocumentManager.MdiActiveDocument = value.document;
        }
        /// <summary>The view shows the whole drawing.</summary>
        public void ZoomExtents() => LayoutManager.SetView(ActiveDocument.document.Database, null);
        public void ZoomAll() => ZoomExtents();
        /// <summary>The view shows the window between the two corners (double[] {x, y[, z]}).</summary>
        public void ZoomWindow(object LowerLeft, object UpperRight)
        {
            double[] a = (double[])LowerLeft, b = (double[])UpperRight;
            LayoutManager.SetView(ActiveDocument.document.Database,
                new Extents2d(Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[0], b[0]), Math.Max(a[1], b[1])));
        }
    }

    public class AcadDocuments
    {
        readonly AcadApplication application;
        internal AcadDocuments(AcadApplication application) { this.application = application; }
        /// <summary>Opens the drawing (ReadOnly: a bool, else false) as the active document.</summary>
        public AcadDocument Open(string Name, object ReadOnly = null, object Password = null) =>
            application.Of(AcApp.DocumentManager.Open(Name, ReadOnly is bool r && r, Password as string));
    }

    public class AcadDocument
    {
        internal readonly Document document;
        internal AcadDocument(Document document) { this.document = document; Plot = new AcadPlot(this); }

        public AcadApplication Application => AcadApplication.Instance;
        public string FullName => document.Name;
        public string Name => Path.GetFileName(document.Name);
        public AcadLayout ActiveLayout => new AcadLayout(LayoutManager.ModelOf(document.Database));
        public AcadPlot Plot { get; }
        /// <summary>Kept as set; the stand-in has only the Model layout, which every plot uses.</summary>
        public AcActiveSpace ActiveSpace { get; set; } = AcActiveSpace.acModelSpace;
        public bool MSpace { get; set; }
        public void SetVariable(string Name, object Value) => AcApp.SetSystemVariable(Name, Value);
        public object GetVariable(string Name) => AcApp.GetSystemVariable(Name);
        /// <summary>Closes the document; SaveChanges true saves it first (to FileName when that is a string).</summary>
        public void Close(object SaveChanges = null, object FileName = null)
        {
            if (SaveChanges is bool save && save) document.CloseAndSave(FileName as string ?? document.Name);
            else document.CloseAndDiscard();
        }
    }

    public class AcadPlot
    {
        readonly AcadDocument document;
        internal AcadPlot(AcadDocument document) { this.document = document; }

        /// <summary>Kept as set; plot errors go to the console either way.</summary>
        public bool QuietErrorMode { get; set; }
        public int NumberOfCopies { get; set; } = 1;
        /// <summary>Writes the plot record to PlotFile; PlotConfig (a device name) overrides the layout's device for this plot.</summary>
        public bool PlotToFile(string PlotFile, object PlotConfig = null) => Run(null, PlotFile, PlotConfig);
        /// <summary>Appends the plot record to the spool file and the console.</summary>
        public bool PlotToDevice(object PlotConfig = null) => Run("[plot] device", null, PlotConfig);
        /// <summary>Appends the record under "[preview] mode"; without a device there is nothing to preview.</summary>
        public void DisplayPlotPreview(AcPreviewMode Preview)
        {
            if (!Run("[preview] " + Preview, null, null)) throw new InvalidOperationException("no plot device to preview");
        }

        bool Run(string header, string file, object config)
        {
            Layout layout = LayoutManager.ModelOf(document.document.Database);
            PlotSettings settings = layout;
            if (config is string device && device != "")
            {
                settings = new PlotSettings(layout.ModelType);
                settings.CopyFrom(layout);
                try { PlotSettingsValidator.Current.SetPlotConfigurationName(settings, device, null); }
                catch (Runtime.Exception e)
                {
                    Console.WriteLine("plot: " + e.Message);
                    return false;
                }
            }
            return PlotCatalog.Plot(header, file, document.FullName, document.document.Database, settings, NumberOfCopies);
        }
    }
}
