// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Layout and LayoutManager. Every database
// has the one layout "Model" (model space); it is created with the database's first plot use, is
// registered in the database (so Transaction.GetObject opens it) and keeps its page setup while the
// database lives (the drawing file does not store page setups). The database also remembers the
// last zoom window, which a Display plot shows.
using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Layout : PlotSettings
    {
        internal Layout(string name) : base(true) { LayoutName = name; }
        public string LayoutName { get; set; }
    }

    public class LayoutManager
    {
        internal const string Model = "Model";
        class PlotState { internal Layout Model; internal Extents2d? View; }
        static readonly ConditionalWeakTable<Database, PlotState> states = new ConditionalWeakTable<Database, PlotState>();

        LayoutManager() { }
        /// <summary>Works on HostApplicationServices.WorkingDatabase.</summary>
        public static LayoutManager Current { get; } = new LayoutManager();
        public string CurrentLayout
        {
            get => Model;
            set { if (!LayoutExists(value)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, value); }
        }
        public bool LayoutExists(string name) => string.Equals(name, Model, StringComparison.OrdinalIgnoreCase);
        public ObjectId GetLayoutId(string name) => LayoutExists(name) ? ModelOf(HostApplicationServices.WorkingDatabase).ObjectId : ObjectId.Null;

        /// <summary>The "Model" layout of db, made and registered on first use.</summary>
        internal static Layout ModelOf(Database db)
        {
            PlotState state = states.GetOrCreateValue(db);
            if (state.Model == null)
            {
                state.Model = new Layout(Model);
                db.AddObject(state.Model);
            }
            return state.Model;
        }
        /// <summary>The last zoom window of db; null after ZoomExtents/ZoomAll (the whole drawing).</summary>
        internal static Extents2d? ViewOf(Database db) => db != null && states.TryGetValue(db, out PlotState s) ? s.View : null;
        internal static void SetView(Database db, Extents2d? view) => states.GetOrCreateValue(db).View = view;
    }
}
