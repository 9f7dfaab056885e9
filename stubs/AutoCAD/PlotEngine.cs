// Stand-in for AutoCAD's plot engine in Autodesk.AutoCAD.PlottingServices: PlotFactory, PlotEngine,
// PlotInfo, PlotInfoValidator, PlotPageInfo, PlotProgressDialog. A page ended by the engine is
// plotted from the validated settings (PlotCatalog.Plot): to the file named in BeginDocument, or to
// the spool file and console under the header "[plot] engine". The progress dialog shows nothing.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.PlottingServices
{
    /// <summary>
    /// Imitates AutoCAD's plotting services. A process-wide counter lets one engine plot at a time,
    /// a page needs validated settings before it begins, and each ended page goes to
    /// PlotCatalog.Plot.
    /// </summary>
    public enum ProcessPlotState { NotPlotting = 0, ForegroundPlotting = 1, BackgroundPlotting = 2 }
    public enum MatchingPolicy { MatchDisabled = 0, MatchEnabled = 1, MatchEnabledCustom = 2, MatchEnabledTmpMedia = 3 }

    public static class PlotFactory
    {
        internal static int running;
        /// <summary>
        /// Never gives BackgroundPlotting, which AutoCAD reports while a background plot runs.
        /// </summary>
        public static ProcessPlotState ProcessPlotState => running > 0 ? ProcessPlotState.ForegroundPlotting : ProcessPlotState.NotPlotting;
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
    }

    public class PlotInfo
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
        public PlotSettings ValidatedSettings { get; internal set; }
        public bool IsValidated => ValidatedSettings != null;
    }

    public class PlotInfoValidator
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; } = MatchingPolicy.MatchDisabled;

        /// <summary>
        /// Fills ValidatedSettings from the overrides (else the layout's own settings). A media the
        /// device lacks is replaced by the device's first when matching is enabled, else refused.
        /// </summary>
        public void Validate(PlotInfo info)
        {
            var layout = info.Layout.Open(OpenMode.ForRead) as Layout ?? throw new AcException(ErrorStatus.InvalidInput, "PlotInfo.Layout is no layout");
            var s = new PlotSettings(layout.ModelType);
            s.CopyFrom(info.OverrideSettings ?? layout);
            if (Array.IndexOf(PlotCatalog.MediaOf(s.PlotConfigurationName), s.CanonicalMediaName) < 0)
            {
                if (MediaMatchingPolicy == MatchingPolicy.MatchDisabled) throw new AcException(ErrorStatus.InvalidInput, "no media " + s.CanonicalMediaName);
                PlotSettingsValidator.Current.RefreshLists(s);
            }
            info.ValidatedSettings = s;
        }
    }

    public class PlotPageInfo { }

    /// <summary>Keeps the progress the engine reports; it has no window.</summary>
    public class PlotProgressDialog : IDisposable
    {
        /// <summary>
        /// The cancel-sheet flag is dropped and no window is ever shown, unlike AutoCAD's dialog.
        /// </summary>
        public PlotProgressDialog(bool isPreview, int sheetCount, bool showCancelSheetButton)
        {
            IsPreview = isPreview; SheetCount = sheetCount;
        }
        public bool IsPreview { get; }
        public int SheetCount { get; }
        public int SheetsDone { get; private set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Never reports a cancel, unlike AutoCAD, where the user can cancel the plot or sheet from
        /// this dialog.
        /// </summary>
        public bool IsPlotCancelled => false;
        public bool IsSheetCancelled => false;
        public bool Plotting { get; private set; }
        public void OnBeginPlot() => Plotting = true;
        public void OnEndPlot() => Plotting = false;
        public void OnBeginSheet() { }
        public void OnEndSheet() => SheetsDone++;
        public void Dispose() => IsVisible = false;
    }

    public class PlotEngine : IDisposable
    {
        bool plotting;
        string documentName, fileName;
        int copies;
        bool toFile;
        PlotInfo page;

        internal PlotEngine() { }

        public void BeginPlot(PlotProgressDialog progress, object parameters)
        {
            if (plotting || PlotFactory.running > 0) throw new AcException(ErrorStatus.NotApplicable, "a plot is running");
            plotting = true;
            PlotFactory.running++;
        }
        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            this.documentName = documentName; this.copies = copies; toFile = plotToFile; this.fileName = fileName;
        }
        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastSheet, object parameters)
        {
            if (!plotInfo.IsValidated) throw new AcException(ErrorStatus.InvalidInput, "PlotInfo is not validated");
            page = plotInfo;
        }
        /// <summary>
        /// Draws nothing, unlike AutoCAD, where the page's graphics are generated between these two
        /// calls.
        /// </summary>
        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters)
        {
            if (page == null) throw new AcException(ErrorStatus.NotApplicable, "no page begun");
            PlotCatalog.Plot(toFile ? null : "[plot] engine", fileName, documentName, page.Layout.Database, page.ValidatedSettings, copies);
            page = null;
        }
        public void EndDocument(object parameters) { }
        public void EndPlot(object parameters)
        {
            if (plotting) { plotting = false; PlotFactory.running--; }
        }
        public void Dispose() => EndPlot(null);
    }
}
