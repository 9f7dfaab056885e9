// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.PlotSettings and PlotSettingsValidator
// (with PlotRotation, PlotType, StdScaleType): a layout's page setup, changed through the validator,
// which checks device, media and style sheet names against the stand-in's catalogue (PlotCatalog.cs).
using System;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Imitates AutoCAD's page setup. PlotSettings holds the values behind internal setters, so
    /// changes go through the single PlotSettingsValidator. The validator checks device, media and
    /// style-sheet names against PlotCatalog, and takes a device's first media when none is given.
    /// </summary>
    public enum PlotRotation { Degrees000 = 0, Degrees090 = 1, Degrees180 = 2, Degrees270 = 3 }
    public enum PlotType { Display = 0, Extents = 1, Limits = 2, View = 3, Window = 4, Layout = 5 }
    /// <summary>
    /// Only two standard scales are defined here, while AutoCAD's StdScaleType lists many more.
    /// </summary>
    public enum StdScaleType { ScaleToFit = 0, StdScale1To1 = 16 }

    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType) { ModelType = modelType; }
        public bool ModelType { get; private set; }
        public string PlotConfigurationName { get; internal set; } = PlotCatalog.None;
        public string CanonicalMediaName { get; internal set; } = "none_user_media";
        public PlotRotation PlotRotation { get; internal set; }
        public PlotType PlotType { get; internal set; } = PlotType.Display;
        public Extents2d PlotWindowArea { get; internal set; }
        public bool PlotCentered { get; internal set; }
        public bool UseStandardScale { get; internal set; } = true;
        public StdScaleType StdScaleType { get; internal set; } = StdScaleType.ScaleToFit;
        public string CurrentStyleSheet { get; internal set; } = "";
        public bool PlotPlotStyles { get; set; } = true;

        /// <summary>Takes over every page-setup value of another PlotSettings (or Layout).</summary>
        public void CopyFrom(RXObject other)
        {
            var s = other as PlotSettings ?? throw new AcException(ErrorStatus.InvalidInput);
            ModelType = s.ModelType;
            PlotConfigurationName = s.PlotConfigurationName; CanonicalMediaName = s.CanonicalMediaName;
            PlotRotation = s.PlotRotation; PlotType = s.PlotType; PlotWindowArea = s.PlotWindowArea;
            PlotCentered = s.PlotCentered; UseStandardScale = s.UseStandardScale; StdScaleType = s.StdScaleType;
            CurrentStyleSheet = s.CurrentStyleSheet; PlotPlotStyles = s.PlotPlotStyles;
        }
    }

    public class PlotSettingsValidator
    {
        PlotSettingsValidator() { }
        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();

        /// <summary>Sets the device and its media; a null media keeps the current one if the device has it, else takes the device's first.</summary>
        public void SetPlotConfigurationName(PlotSettings s, string plotDeviceName, string mediaName)
        {
            string device = PlotCatalog.DeviceName(plotDeviceName);
            string[] media = PlotCatalog.MediaOf(device);
            if (mediaName == null)
                mediaName = media.Contains(s.CanonicalMediaName) ? s.CanonicalMediaName : media[0];
            else if (!media.Contains(mediaName))
                throw new AcException(ErrorStatus.InvalidInput, "no media " + mediaName + " on " + device);
            s.PlotConfigurationName = device;
            s.CanonicalMediaName = mediaName;
        }
        public void SetCanonicalMediaName(PlotSettings s, string mediaName) => SetPlotConfigurationName(s, s.PlotConfigurationName, mediaName);
        /// <summary>A window plot needs a window first.</summary>
        public void SetPlotType(PlotSettings s, PlotType type)
        {
            Extents2d w = s.PlotWindowArea;
            if (type == PlotType.Window && w.MinPoint.X == w.MaxPoint.X && w.MinPoint.Y == w.MaxPoint.Y)
                throw new AcException(ErrorStatus.InvalidInput, "no plot window");
            s.PlotType = type;
        }
        public void SetPlotWindowArea(PlotSettings s, Extents2d window) => s.PlotWindowArea = window;
        public void SetPlotRotation(PlotSettings s, PlotRotation rotation) => s.PlotRotation = rotation;
        public void SetPlotCentered(PlotSettings s, bool centered) => s.PlotCentered = centered;
        public void SetUseStandardScale(PlotSettings s, bool useStandard) => s.UseStandardScale = useStandard;
        public void SetStdScaleType(PlotSettings s, StdScaleType scale) { s.StdScaleType = scale; s.UseStandardScale = true; }
        public void SetCurrentStyleSheet(PlotSettings s, string styleSheet)
        {
            if (styleSheet != "" && !PlotCatalog.StyleSheets.Contains(styleSheet, StringComparer.OrdinalIgnoreCase))
                throw new AcException(ErrorStatus.InvalidInput, "no plot style table " + styleSheet);
            s.CurrentStyleSheet = styleSheet;
        }
        public StringCollection GetCanonicalMediaNameList(PlotSettings s)
        {
            var list = new StringCollection();
            list.AddRange(PlotCatalog.MediaOf(s.PlotConfigurationName));
            return list;
        }
        /// <summary>
        /// Lists the catalogue's devices, not the plotters configured on the machine as AutoCAD
        /// does.
        /// </summary>
        public StringCollection GetPlotDeviceList()
        {
            var list = new StringCollection();
            list.AddRange(PlotCatalog.Devices.Keys.ToArray());
            return list;
        }
        /// <summary>Re-reads the device's media list: a media the device no longer has gives way to its first.</summary>
        public void RefreshLists(PlotSettings s) => SetPlotConfigurationName(s, s.PlotConfigurationName, null);
    }
}
