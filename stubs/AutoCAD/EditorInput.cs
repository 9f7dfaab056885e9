// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput namespace: the Editor is AutoCAD's command
// line. Every prompt prints its message (and keywords) to Console.Out and reads ONE line from
// Editor.Input (Console.In unless a test sets e.g. new StringReader("10,20\n1A 5,5\n")):
//   "x,y" or "x,y,z"        a point (GetPoint, GetCorner)
//   "<handle> [x,y]"        an entity pick (GetEntity): the handle in hex as in the drawing file, and
//                           the picked point (the middle of the entity's extents when left out)
//   "<handle> <handle> ..." objects picked one by one (GetSelection)
//   "x1,y1 x2,y2"           a crossing window (GetSelection)
//   a keyword of the prompt  PromptStatus.Keyword
//   empty line / end of input  PromptStatus.Cancel (an empty line gives None where the options AllowNone)
// A wrong pick (unknown handle, class not allowed, nothing a point can be read from) prints the
// reject message and asks again. Selections (also SelectAll, SelectCrossingWindow, SelectWindow)
// take the visible, not erased entities of the drawing's layouts, decided by their extents, and
// honour SelectionFilter: 0 entity type (DXF names, comma lists, wildcards * ? # @ . ~ [..]),
// 2 block name, 1 text, and -4 "<AND" "AND>", "<OR" "OR>", "<NOT" "NOT>", "<XOR" "XOR>" groups.
// An empty selection gives PromptStatus.Error. Points typed/passed are UCS (CurrentUserCoordinateSystem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class KeywordCollection : IEnumerable<string>
    {
        readonly List<string> words = new List<string>();
        public void Add(string globalName) => words.Add(globalName);
        /// <summary>
        /// Only the global name is kept; the local and display names are dropped, so prompts show
        /// and match global names only, while AutoCAD keeps all three and matches what is typed
        /// against the local name.
        /// </summary>
        public void Add(string globalName, string localName, string displayName) => words.Add(globalName);
        public int Count => words.Count;
        public IEnumerator<string> GetEnumerator() => words.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => words.Count == 0 ? "" : " [" + string.Join("/", words) + "]";
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message ?? ""; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        /// <summary>An empty line answers PromptStatus.None instead of Cancel.</summary>
        public bool AllowNone { get; set; }
        /// <summary>
        /// In this stub the base point is only stored and GetPoint never uses it, while AutoCAD
        /// draws a rubber-band line from it as the cursor moves.
        /// </summary>
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        readonly List<(Type type, bool exact)> allowed = new List<(Type, bool)>();
        public PromptEntityOptions(string message) : base(message) { }
        public string RejectMessage { get; private set; } = "\n*Invalid selection*";
        /// <summary>An empty line answers PromptStatus.None instead of Cancel.</summary>
        public bool AllowNone { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// This stub accepts the call at any time, unlike AutoCAD, which throws when an allowed
        /// class is added before SetRejectMessage has been called.
        /// </summary>
        public void AddAllowedClass(Type type, bool match) => allowed.Add((type, match));
        public void RemoveAllowedClass(Type type) => allowed.RemoveAll(a => a.type == type);
        internal bool Allows(Entity e) => allowed.Count == 0 || allowed.Any(a => a.exact ? e.GetType() == a.type : a.type.IsInstanceOfType(e));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects:";
        public string MessageForRemoval { get; set; } = "Remove objects:";
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string text, Point3d value) : base(status, text) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string text, ObjectId id, Point3d picked) : base(status, text) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status, "") { Value = value; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable
    {
        readonly ObjectId[] ids;
        SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet((ObjectId[])ids.Clone());
        public int Count => ids.Length;
        public SelectedObject this[int index] => new SelectedObject(ids[index]);
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
        public IEnumerator GetEnumerator() => ids.Select(i => new SelectedObject(i)).GetEnumerator();
    }

    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }
        public TypedValue[] GetFilter() => (TypedValue[])values.Clone();

        internal bool Matches(Entity e)
        {
            int i = 0;
            return Group(e, ref i, "AND", null);
        }

        // Evaluates items up to the closing "<op>>" (or the end) and combines them with op.
        bool Group(Entity e, ref int i, string op, string close)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                TypedValue v = values[i++];
                if (v.TypeCode == -4)
                {
                    string s = Convert.ToString(v.Value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
                    if (s.StartsWith("<")) { results.Add(Group(e, ref i, s.Substring(1), s.Substring(1) + ">")); continue; }
                    if (s == close) break;
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "filter operator " + s);
                }
                results.Add(Item(e, v));
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                case "XOR": return results.Count(r => r) == 1;
                case "NOT": return !results.All(r => r);
                default: return results.All(r => r);
            }
        }

        static bool Item(Entity e, TypedValue v)
        {
            string pattern = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            switch (v.TypeCode)
            {
                case 0: return Wildcard(Entity.DxfNameOf(e.GetType()), pattern);
                case 2: return e is BlockReference br && Wildcard(br.Name, pattern);
                case 1: return Wildcard(e is DBText t ? t.TextString : e is MText m ? m.Contents : null, pattern);
                // Any other group code, such as 8 for layer or 62 for colour, matches nothing in
                // this stub, whereas AutoCAD filters on those properties.
                default: return false;
            }
        }

        /// <summary>AutoCAD wildcards, case-insensitive: comma-separated patterns, ~ negates a pattern, ` escapes.</summary>
        internal static bool Wildcard(string value, string patterns)
        {
            if (value == null || patterns == null) return false;
            foreach (string raw in Regex.Split(patterns, "(?<!`),"))
            {
                string p = raw; bool negate = p.StartsWith("~");
                if (negate) p = p.Substring(1);
                var rx = new System.Text.StringBuilder("^");
                for (int k = 0; k < p.Length; k++)
                {
                    char c = p[k];
                    switch (c)
                    {
                        case '`': if (k + 1 < p.Length) rx.Append(Regex.Escape(p[++k].ToString())); break;
                        case '*': rx.Append(".*"); break;
                        case '?': rx.Append('.'); break;
                        case '#': rx.Append("[0-9]"); break;
                        case '@': rx.Append("\\p{L}"); break;
                        case '.': rx.Append("[^\\p{L}\\p{Nd}]"); break;
                        case '[':
                            int end = p.IndexOf(']', k + 1);
                            if (end < 0) { rx.Append("\\["); break; }
                            string set = p.Substring(k + 1, end - k - 1);
                            rx.Append(set.StartsWith("~") ? "[^" + Regex.Escape(set.Substring(1)).Replace("\\-", "-") + "]" : "[" + Regex.Escape(set).Replace("\\-", "-") + "]");
                            k = end; break;
                        default: rx.Append(Regex.Escape(c.ToString())); break;
                    }
                }
                bool hit = Regex.IsMatch(value, rx.Append('$').ToString(), RegexOptions.IgnoreCase);
                if (hit != negate) return true;
            }
            return false;
        }
    }

    public partial class Editor
    {
        /// <summary>Where prompts read their answers (one line each): Console.In unless set.</summary>
        public static TextReader Input { get; set; } = Console.In;

        internal Editor(Document document) { Document = document; }
        public Document Document { get; }
        /// <summary>UCS to WCS; identity unless set.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        /// <summary>Writes to the command line (Console.Out); parameters are formatted in when given.</summary>
        public void WriteMessage(string message, params object[] parameter) =>
            Console.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));

        string Ask(string message, KeywordCollection keywords)
        {
            Console.Out.Write(message + keywords + " ");
            string line = Input.ReadLine();
            Console.Out.WriteLine(line ?? "");
            return line?.Trim();
        }

        static PromptStatus Empty(string line, bool allowNone) => line != null && allowNone ? PromptStatus.None : PromptStatus.Cancel;

        static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            string[] parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int k = 0; k < parts.Length; k++)
                if (!double.TryParse(parts[k], NumberStyles.Float, CultureInfo.InvariantCulture, out v[k])) return false;
            p = new Point3d(v);
            return true;
        }

        static string Keyword(KeywordCollection keywords, string line) =>
            keywords.FirstOrDefault(k => string.Equals(k, line, StringComparison.OrdinalIgnoreCase));

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message, options.Keywords);
                if (string.IsNullOrEmpty(line)) return new PromptPointResult(Empty(line, options.AllowNone), "", Point3d.Origin);
                string kw = Keyword(options.Keywords, line);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, kw, Point3d.Origin);
                if (TryPoint(line, out Point3d p)) return new PromptPointResult(PromptStatus.OK, "", p);
                Console.Out.WriteLine("Point or option keyword required.");
            }
        }
        /// <summary>
        /// This stub returns a plain point, and the base point plays no part in it, whereas AutoCAD
        /// drags a rectangle from that base point to the cursor.
        /// </summary>
        public PromptPointResult GetCorner(PromptCornerOptions options) => GetPoint(options);
        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetPoint(new PromptCornerOptions(message, basePoint));

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message, options.Keywords);
                if (string.IsNullOrEmpty(line)) return new PromptEntityResult(Empty(line, options.AllowNone), "", ObjectId.Null, Point3d.Origin);
                string kw = Keyword(options.Keywords, line);
                if (kw != null) return new PromptEntityResult(PromptStatus.Keyword, kw, ObjectId.Null, Point3d.Origin);
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Entity e = parts.Length <= 2 ? Pickable(parts[0]) : null;
                Point3d picked = Point3d.Origin;
                bool pointOk = parts.Length == 1 || TryPoint(parts[1], out picked);
                if (e == null || !pointOk) { Console.Out.WriteLine("*Invalid selection*"); continue; }
                if (!options.Allows(e)) { Console.Out.WriteLine(options.RejectMessage); continue; }
                if (parts.Length == 1)
                {
                    Extents3d x = e.GeometricExtents;
                    picked = x.MinPoint + x.MinPoint.GetVectorTo(x.MaxPoint).MultiplyBy(0.5);
                }
                return new PromptEntityResult(PromptStatus.OK, "", e.ObjectId, picked);
            }
        }

        /// <summary>The visible, not erased entity of that handle in a layout of this drawing, or null.</summary>
        Entity Pickable(string hex)
        {
            if (!long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return null;
            if (!Document.Database.TryGetObjectId(new Handle(h), out ObjectId id)) return null;
            return Candidates().FirstOrDefault(c => c.ObjectId == id);
        }

        IEnumerable<Entity> Candidates()
        {
            var bt = (BlockTable)Document.Database.BlockTableId.Open(OpenMode.ForRead);
            foreach (ObjectId btrId in bt)
            {
                var btr = (BlockTableRecord)btrId.Open(OpenMode.ForRead);
                if (!btr.IsLayout) continue;
                foreach (ObjectId id in btr)
                    if (id.Open(OpenMode.ForRead) is Entity e && e.Visible) yield return e;
            }
        }

        PromptSelectionResult Select(IEnumerable<Entity> picked, SelectionFilter filter)
        {
            ObjectId[] ids = picked.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).Distinct().ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
        }

        static bool TryExtents(Entity e, out Extents3d x)
        {
            try { x = e.GeometricExtents; return true; }
            catch (Autodesk.AutoCAD.Runtime.Exception) { x = default(Extents3d); return false; }
        }

        IEnumerable<Entity> InWindow(Point3d corner1, Point3d corner2, bool crossing)
        {
            Point3d a = corner1.TransformBy(CurrentUserCoordinateSystem), b = corner2.TransformBy(CurrentUserCoordinateSystem);
            double x1 = Math.Min(a.X, b.X), x2 = Math.Max(a.X, b.X), y1 = Math.Min(a.Y, b.Y), y2 = Math.Max(a.Y, b.Y);
            foreach (Entity e in Candidates())
            {
                if (!TryExtents(e, out Extents3d x)) continue;
                bool inside = x.MinPoint.X >= x1 && x.MaxPoint.X <= x2 && x.MinPoint.Y >= y1 && x.MaxPoint.Y <= y2;
                bool touches = x.MinPoint.X <= x2 && x.MaxPoint.X >= x1 && x.MinPoint.Y <= y2 && x.MaxPoint.Y >= y1;
                if (crossing ? touches : inside) yield return e;
            }
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter) => Select(Candidates(), filter);
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) => Select(InWindow(pt1, pt2, true), filter);
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2) => SelectWindow(pt1, pt2, null);
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) => Select(InWindow(pt1, pt2, false), filter);

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            // Only one line is read here, whereas AutoCAD keeps prompting, adding objects to the
            // selection, until an empty answer ends it.
            string line = Ask(options.MessageForAdding, options.Keywords);
            if (string.IsNullOrEmpty(line)) return new PromptSelectionResult(PromptStatus.Cancel, null);
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && TryPoint(parts[0], out Point3d a) && TryPoint(parts[1], out Point3d b))
                return Select(InWindow(a, b, true), filter);
            return Select(parts.Select(Pickable).Where(e => e != null), filter);
        }
    }
}
