// Stand-in for AutoCAD's plotter configuration (Autodesk.AutoCAD.PlottingServices.PlotConfigManager,
// PlotConfigInfo) and for what a plot produces. The stand-in knows a fixed catalogue of devices,
// their canonical media names and the plot style tables (PlotCatalog). A plot produces a text record:
//   drawing: <file>            device: <pc3 name>        media: <canonical media name>
//   rotation: 0|90|180|270     plot type: Display|Extents|Limits|View|Window|Layout
//   window: minX,minY maxX,maxY   (window and display plots; display = the last ZoomWindow, else everything)
//   scale: ScaleToFit|...      centered: True|False      style sheet: <name>    plot styles: True|False
//   copies: <n>                entities: <n>, then one line per model-space entity inside the area: "<DXF name> <handle>"
// PlotToFile writes the record to the named file; plots to the device, the plot engine's device plots
// and previews append it, after a header line "[plot] <how>" / "[preview] <mode>", to the spool file
// (%ACAD_SPOOL%, else acad-spool.txt in the temp folder) and write it to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotConfigInfo
    {
        internal PlotConfigInfo(string name) { DeviceName = name; }
        public string DeviceName { get; }
        public override string ToString() => DeviceName;
    }

    public class PlotConfigInfoCollection : IEnumerable<PlotConfigInfo>
    {
        readonly List<PlotConfigInfo> items;
        internal PlotConfigInfoCollection(IEnumerable<string> names) { items = names.Select(n => new PlotConfigInfo(n)).ToList(); }
        public int Count => items.Count;
        public PlotConfigInfo this[int index] => items[index];
        public IEnumerator<PlotConfigInfo> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class PlotConfigManager
    {
        public static PlotConfigInfoCollection Devices => new PlotConfigInfoCollection(PlotCatalog.Devices.Keys);
    }

    /// <summary>The devices the stand-in plots to, with their media, and the plot style tables.</summary>
    internal static class PlotCatalog
    {
        internal const string None = "None";
        internal static readonly Dictionary<string, string[]> Devices = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { None, new[] { "none_user_media" } },
            { "AutoCAD PDF (General Documentation).pc3", Iso("ISO_full_bleed_", "ISO_expand_", "ISO_") },
            { "DWG To PDF.pc3", Iso("ISO_full_bleed_", "ISO_expand_", "ISO_") },
            { "DWF6 ePlot.pc3", Iso("ISO_full_bleed_", "ISO_expand_", "ISO_") },
            { "PublishToWeb PNG.pc3", Iso("ISO_").Concat(new[] { "XGA_(1024.00_x_768.00_Pixels)" }).ToArray() },
            { "Default Windows System Printer.pc3", new[] { "ISO_A4_竖_(210.00_x_297.00_MM)", "ISO_A4_横_(297.00_x_210.00_MM)",
                "ISO_A3_竖_(297.00_x_420.00_MM)", "ISO_A3_横_(420.00_x_297.00_MM)", "Letter_(8.50_x_11.00_Inches)" } },
        };
        internal static readonly string[] StyleSheets = { "acad.ctb", "monochrome.ctb", "Grayscale.ctb", "acad.stb", "monochrome.stb" };

        /// <summary>ISO A0-A4 in each family, portrait then landscape, e.g. ISO_A4_(210.00_x_297.00_MM).</summary>
        static string[] Iso(params string[] families)
        {
            double[,] sizes = { { 841, 1189 }, { 594, 841 }, { 420, 594 }, { 297, 420 }, { 210, 297 } };
            var names = new List<string>();
            foreach (string family in families)
                for (int a = 0; a < 5; a++)
                {
                    names.Add(string.Format(CultureInfo.InvariantCulture, "{0}A{1}_({2:F2}_x_{3:F2}_MM)", family, a, sizes[a, 0], sizes[a, 1]));
                    names.Add(string.Format(CultureInfo.InvariantCulture, "{0}A{1}_({3:F2}_x_{2:F2}_MM)", family, a, sizes[a, 0], sizes[a, 1]));
                }
            return names.ToArray();
        }

        internal static string[] MediaOf(string device) =>
            Devices.TryGetValue(device ?? "", out string[] media) ? (string[])media.Clone() : throw new Runtime.Exception(ErrorStatus.InvalidInput, "no plot device " + device);

        internal static string DeviceName(string device) =>
            Devices.Keys.FirstOrDefault(k => string.Equals(k, device, StringComparison.OrdinalIgnoreCase)) ?? throw new Runtime.Exception(ErrorStatus.InvalidInput, "no plot device " + device);

        internal static string SpoolPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ACAD_SPOOL");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "acad-spool.txt") : path;
            }
        }

        /// <summary>
        /// Plots model space of db with the settings s. header null: the record goes to file; else to
        /// the spool and console after the header. False when the device is "None" (nothing to plot to).
        /// </summary>
        internal static bool Plot(string header, string file, string drawing, Database db, PlotSettings s, int copies)
        {
            if (string.Equals(s.PlotConfigurationName, None, StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("plot: no plot device is set for " + drawing);
                return false;
            }
            string record = Record(drawing, db, s, copies);
            if (header == null)
                File.WriteAllText(file, record, Encoding.UTF8);
            else
            {
                File.AppendAllText(SpoolPath, header + Environment.NewLine + record + Environment.NewLine, Encoding.UTF8);
                Console.Write(header + Environment.NewLine + record);
            }
            return true;
        }

        static string Record(string drawing, Database db, PlotSettings s, int copies)
        {
            var sb = new StringBuilder();
            Func<double, string> n = v => v.ToString(CultureInfo.InvariantCulture);
            Extents2d? area = s.PlotType == PlotType.Window ? s.PlotWindowArea : s.PlotType == PlotType.Display ? LayoutManager.ViewOf(db) : null;
            sb.AppendLine("drawing: " + drawing);
            sb.AppendLine("device: " + s.PlotConfigurationName);
            sb.AppendLine("media: " + s.CanonicalMediaName);
            sb.AppendLine("rotation: " + ((int)s.PlotRotation * 90));
            sb.AppendLine("plot type: " + s.PlotType);
            if (area.HasValue)
                sb.AppendLine("window: " + n(area.Value.MinPoint.X) + "," + n(area.Value.MinPoint.Y) + " " + n(area.Value.MaxPoint.X) + "," + n(area.Value.MaxPoint.Y));
            sb.AppendLine("scale: " + (s.UseStandardScale ? s.StdScaleType.ToString() : "custom"));
            sb.AppendLine("centered: " + s.PlotCentered);
            sb.AppendLine("style sheet: " + s.CurrentStyleSheet);
            sb.AppendLine("plot styles: " + s.PlotPlotStyles);
            sb.AppendLine("copies: " + copies);
            List<string> entities = Entities(db, area);
            sb.AppendLine("entities: " + entities.Count);
            foreach (string e in entities) sb.AppendLine(e);
            return sb.ToString();
        }

        /// <summary>Model-space entities whose extents overlap the area (all of them when there is none).</summary>
        static List<string> Entities(Database db, Extents2d? area)
        {
            var found = new List<string>();
            if (db == null) return found;
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            if (area.HasValue)
            {
                Point2d a = area.Value.MinPoint, b = area.Value.MaxPoint;
                x1 = Math.Min(a.X, b.X); y1 = Math.Min(a.Y, b.Y); x2 = Math.Max(a.X, b.X); y2 = Math.Max(a.Y, b.Y);
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var space = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    if (!(tr.GetObject(id, OpenMode.ForRead) is Entity e)) continue;
                    if (area.HasValue)
                    {
                        Extents3d ext;
                        try { ext = e.GeometricExtents; } catch (Runtime.Exception) { continue; }
                        if (ext.MaxPoint.X < x1 || ext.MinPoint.X > x2 || ext.MaxPoint.Y < y1 || ext.MinPoint.Y > y2) continue;
                    }
                    found.Add(id.ObjectClass.DxfName + " " + id.Handle);
                }
                tr.Commit();
            }
            return found;
        }
    }
}
