// Stand-in for AutoCAD's COM type library Autodesk.AutoCAD.Interop.Common: AcadLayout (the page setup
// of a layout, seen through COM: it reads and writes the same DatabaseServices.Layout, through
// PlotSettingsValidator's checks) and the plot enums.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcPlotRotation { ac0degrees = 0, ac90degrees = 1, ac180degrees = 2, ac270degrees = 3 }
    public enum AcPlotType { acDisplay = 0, acExtents = 1, acLimits = 2, acView = 3, acWindow = 4, acLayout = 5 }
    public enum AcPlotScale { acScaleToFit = 0, ac1_1 = 16 }
    public enum AcPreviewMode { acPartialPreview = 0, acFullPreview = 1 }
    public enum AcActiveSpace { acPaperSpace = 0, acModelSpace = 1 }

    public class AcadLayout
    {
        internal readonly Layout layout;
        static PlotSettingsValidator Validator => PlotSettingsValidator.Current;
        internal AcadLayout(Layout layout) { this.layout = layout; }

        public string Name => layout.LayoutName;
        public string ConfigName
        {
            get => layout.PlotConfigurationName;
            set => Validator.SetPlotConfigurationName(layout, value, null);
        }
        public string CanonicalMediaName
        {
            get => layout.CanonicalMediaName;
            set => Validator.SetCanonicalMediaName(layout, value);
        }
        public AcPlotRotation PlotRotation
        {
            get => (AcPlotRotation)layout.PlotRotation;
            set => Validator.SetPlotRotation(layout, (PlotRotation)value);
        }
        public AcPlotType PlotType
        {
            get => (AcPlotType)layout.PlotType;
            set => Validator.SetPlotType(layout, (PlotType)value);
        }
        public bool PlotWithPlotStyles
        {
            get => layout.PlotPlotStyles;
            set => layout.PlotPlotStyles = value;
        }
        public bool CenterPlot
        {
            get => layout.PlotCentered;
            set => Validator.SetPlotCentered(layout, value);
        }
        public bool UseStandardScale
        {
            get => layout.UseStandardScale;
            set => Validator.SetUseStandardScale(layout, value);
        }
        public AcPlotScale StandardScale
        {
            get => (AcPlotScale)layout.StdScaleType;
            set => Validator.SetStdScaleType(layout, (StdScaleType)value);
        }
        /// <summary>Only a plot style table of the catalogue (or "") is taken; another name throws.</summary>
        public string StyleSheet
        {
            get => layout.CurrentStyleSheet;
            set => Validator.SetCurrentStyleSheet(layout, value);
        }
        /// <summary>string[] of the device names.</summary>
        public object GetPlotDeviceNames()
        {
            var list = Validator.GetPlotDeviceList();
            var names = new string[list.Count];
            list.CopyTo(names, 0);
            return names;
        }
        /// <summary>string[] of the media of the layout's device (ConfigName).</summary>
        public object GetCanonicalMediaNames()
        {
            var list = Validator.GetCanonicalMediaNameList(layout);
            var names = new string[list.Count];
            list.CopyTo(names, 0);
            return names;
        }
        public void RefreshPlotDeviceInfo() => Validator.RefreshLists(layout);
        /// <summary>The window corners are double[] {x, y}.</summary>
        public void SetWindowToPlot(object LowerLeft, object UpperRight) =>
            Validator.SetPlotWindowArea(layout, new Extents2d(new Point2d((double[])LowerLeft), new Point2d((double[])UpperRight)));
    }
}
