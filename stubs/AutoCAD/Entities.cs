// Stand-in for AutoCAD's entity classes in Autodesk.AutoCAD.DatabaseServices: Line, Polyline,
// DBText, MText, AttributeDefinition/AttributeReference, BlockReference, Leader, Xline, Ray, Dimension, with
// extents computed from their geometry and transforms (explode, copy into another drawing).
// Plain geometry only: polyline segments are straight (bulges and widths are not kept); a text's
// width is estimated as 0.6 x height per Latin character and 1.0 x height per CJK character
// (times the width factor), an MText's lines are 5/3 x height apart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity : DBObject
    {
        public bool Visible { get; set; } = true;
        /// <summary>The box around the entity's geometry (throws eInvalidExtents when there is none).</summary>
        public abstract Extents3d GeometricExtents { get; }
        public abstract void TransformBy(Matrix3d transform);
        public Entity GetTransformedCopy(Matrix3d transform) { var c = (Entity)Clone(); c.TransformBy(transform); return c; }
        /// <summary>Adds the simpler entities this one breaks into (copies that belong to no database).</summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new AcException(ErrorStatus.NotApplicable);
        /// <summary>Points the copy's text style / block at the same-named ones of the target database, copying them there when missing.</summary>
        internal virtual void Retarget(Database from, Database to, DuplicateRecordCloning cloning, IdMapping map) { }

        internal static string DxfNameOf(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                switch (t.Name)
                {
                    case "Line": return "LINE";
                    case "Polyline": return "LWPOLYLINE";
                    case "AttributeDefinition": return "ATTDEF";
                    case "AttributeReference": return "ATTRIB";
                    case "DBText": return "TEXT";
                    case "MText": return "MTEXT";
                    case "BlockReference": return "INSERT";
                    case "Leader": return "LEADER";
                    case "Xline": return "XLINE";
                    case "Ray": return "RAY";
                    case "Dimension": return "DIMENSION";
                }
            return "";
        }

        internal static Extents3d ExtentsOf(IEnumerable<Point3d> points)
        {
            Extents3d? e = null;
            foreach (Point3d p in points)
            {
                if (e == null) e = new Extents3d(p, p);
                else { Extents3d x = e.Value; x.AddPoint(p); e = x; }
            }
            return e ?? throw new AcException(ErrorStatus.InvalidExtents);
        }

        /// <summary>New rotation and the lengths the unit X/Y directions of a rotated item get under the transform.</summary>
        internal static double Rotate(Matrix3d m, double rotation, out double xLength, out double yLength)
        {
            Vector3d vx = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0).TransformBy(m);
            Vector3d vy = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0).TransformBy(m);
            xLength = vx.Length; yLength = vy.Length;
            return Math.Atan2(vx.Y, vx.X);
        }

        /// <summary>Corners of a w x h box whose corner "at" is offset (dx,dy) in the rotated frame.</summary>
        internal static IEnumerable<Point3d> Box(Point3d at, double rotation, double dx, double dy, double w, double h)
        {
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            foreach (var (x, y) in new[] { (dx, dy), (dx + w, dy), (dx + w, dy + h), (dx, dy + h) })
                yield return new Point3d(at.X + x * c - y * s, at.Y + x * s + y * c, at.Z);
        }

        internal static double TextWidth(string line, double height, double widthFactor) =>
            (line ?? "").Sum(ch => ch >= 0x2E80 ? 1.0 : 0.6) * height * widthFactor;
    }

    public abstract class Curve : Entity
    {
        public abstract Point3d StartPoint { get; set; }
        public abstract Point3d EndPoint { get; set; }
        public virtual bool Closed { get; set; }
        public virtual double Area => 0;
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public override Point3d StartPoint { get; set; }
        public override Point3d EndPoint { get; set; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        public Vector3d Delta => StartPoint.GetVectorTo(EndPoint);
        public double Angle { get { double a = Math.Atan2(Delta.Y, Delta.X); return a < 0 ? a + 2 * Math.PI : a; } }
        public override Extents3d GeometricExtents => ExtentsOf(new[] { StartPoint, EndPoint });
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
    }

    /// <summary>A lightweight polyline (straight segments).</summary>
    public class Polyline : Curve
    {
        List<Point2d> vertices = new List<Point2d>();
        public Polyline() { }
        public Polyline(int vertices) { }
        public int NumberOfVertices => vertices.Count;
        public double Elevation { get; set; }
        public override bool Closed { get; set; }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);
        public void RemoveVertexAt(int index) => vertices.RemoveAt(index);
        public void SetPointAt(int index, Point2d pt) => vertices[index] = pt;
        public Point2d GetPoint2dAt(int index) => vertices[index];
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, Elevation);
        public override Point3d StartPoint { get => GetPoint3dAt(0); set => vertices[0] = new Point2d(value.X, value.Y); }
        public override Point3d EndPoint
        {
            get => Closed ? StartPoint : GetPoint3dAt(vertices.Count - 1);
            set => vertices[vertices.Count - 1] = new Point2d(value.X, value.Y);
        }
        /// <summary>The enclosed area (as if closed).</summary>
        public override double Area
        {
            get
            {
                double a = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    Point2d p = vertices[i], q = vertices[(i + 1) % vertices.Count];
                    a += p.X * q.Y - q.X * p.Y;
                }
                return Math.Abs(a) / 2;
            }
        }
        public double Length
        {
            get
            {
                double l = 0;
                for (int i = 0; i + 1 < vertices.Count; i++) l += vertices[i].GetDistanceTo(vertices[i + 1]);
                return Closed && vertices.Count > 1 ? l + vertices[vertices.Count - 1].GetDistanceTo(vertices[0]) : l;
            }
        }
        public override Extents3d GeometricExtents => ExtentsOf(Enumerable.Range(0, vertices.Count).Select(GetPoint3dAt));
        public override void TransformBy(Matrix3d m)
        {
            for (int i = 0; i < vertices.Count; i++) { Point3d p = GetPoint3dAt(i).TransformBy(m); vertices[i] = new Point2d(p.X, p.Y); }
        }
        public override void Explode(DBObjectCollection entitySet)
        {
            int n = Closed ? vertices.Count : vertices.Count - 1;
            for (int i = 0; i < n; i++) entitySet.Add(new Line(GetPoint3dAt(i), GetPoint3dAt((i + 1) % vertices.Count)));
        }
        protected override void CopyOwnData() => vertices = new List<Point2d>(vertices);
    }

    public class DBText : Entity
    {
        internal string styleName = "Standard";
        public Point3d Position { get; set; }
        public double Height { get; set; } = 2.5;
        public string TextString { get; set; } = "";
        /// <summary>Radians, counter-clockwise.</summary>
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1.0;
        public ObjectId TextStyleId
        {
            get => Database?.Styles?.Find(styleName)?.ObjectId ?? ObjectId.Null;
            set => styleName = ((TextStyleTableRecord)value.Open(OpenMode.ForRead)).Name;
        }
        public string TextStyleName => styleName;
        public override Extents3d GeometricExtents => ExtentsOf(Box(Position, Rotation, 0, 0, TextWidth(TextString, Height, WidthFactor), Height));
        public override void TransformBy(Matrix3d m)
        {
            Position = Position.TransformBy(m);
            Rotation = Rotate(m, Rotation, out double xl, out double yl);
            Height *= yl;
            WidthFactor *= yl == 0 ? 1 : xl / yl;
        }
        internal override void Retarget(Database from, Database to, DuplicateRecordCloning cloning, IdMapping map) => to.EnsureStyle(from, styleName, cloning);
    }

    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position; TextString = text; Tag = tag; Prompt = prompt;
            if (!style.IsNull) TextStyleId = style;
        }
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        /// <summary>A definition shows its tag.</summary>
        public override Extents3d GeometricExtents => ExtentsOf(Box(Position, Rotation, 0, 0, TextWidth(Tag, Height, WidthFactor), Height));
    }

    public class AttributeReference : DBText
    {
        public AttributeReference() { }
        public string Tag { get; set; } = "";
        /// <summary>Takes tag, default text, height and style of the definition, placed by the block transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag; TextString = definition.TextString; Height = definition.Height; WidthFactor = definition.WidthFactor;
            styleName = definition.styleName; Position = definition.Position; Rotation = definition.Rotation;
            TransformBy(blockTransform);
        }
    }

    public class MText : Entity
    {
        internal string styleName = "Standard";
        /// <summary>Top-left corner of the text.</summary>
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        /// <summary>The text with its format codes (\P new paragraph, {\f...;} font changes, ...).</summary>
        public string Contents { get; set; } = "";
        /// <summary>Box width; 0 lets each line run as long as it is.</summary>
        public double Width { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId
        {
            get => Database?.Styles?.Find(styleName)?.ObjectId ?? ObjectId.Null;
            set => styleName = ((TextStyleTableRecord)value.Open(OpenMode.ForRead)).Name;
        }
        /// <summary>The contents without format codes; paragraphs end with "\r\n".</summary>
        public string Text
        {
            get
            {
                var sb = new StringBuilder();
                string s = Contents ?? "";
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '{' || c == '}') continue;
                    if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                    char n = s[++i];
                    if (n == 'P') sb.Append("\r\n");
                    else if (n == '~') sb.Append(' ');
                    else if ("LlOoKk".IndexOf(n) >= 0) { }
                    else if ("fFHWQTACcpS".IndexOf(n) >= 0)
                    {
                        int end = s.IndexOf(';', i);
                        string arg = end < 0 ? s.Substring(i + 1) : s.Substring(i + 1, end - i - 1);
                        if (n == 'S') sb.Append(arg.Replace('^', '/').Replace('#', '/'));
                        i = end < 0 ? s.Length : end;
                    }
                    else sb.Append(n);
                }
                return sb.ToString();
            }
        }
        public override Extents3d GeometricExtents
        {
            get
            {
                string[] lines = Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                double w = Width > 0 ? Width : lines.Max(l => TextWidth(l, TextHeight, 1));
                double h = TextHeight * (1 + (lines.Length - 1) * 5.0 / 3);
                return ExtentsOf(Box(Location, Rotation, 0, -h, w, h));
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            Location = Location.TransformBy(m);
            Rotation = Rotate(m, Rotation, out double xl, out double yl);
            TextHeight *= yl;
            Width *= xl;
        }
        internal override void Retarget(Database from, Database to, DuplicateRecordCloning cloning, IdMapping map) => to.EnsureStyle(from, styleName, cloning);
    }

    /// <summary>An insert of a block definition, with its attributes.</summary>
    public class BlockReference : Entity
    {
        internal List<AttributeReference> attributes = new List<AttributeReference>();
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        /// <summary>Radians, counter-clockwise.</summary>
        public double Rotation { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        BlockTableRecord Definition => (BlockTableRecord)BlockTableRecord.Open(OpenMode.ForRead);
        public string Name => Definition.Name;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        /// <summary>Block coordinates to drawing coordinates: move the block's origin to Position, scaled and rotated.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d o = Definition.Origin;
                var scale = new Matrix3d(new double[] { ScaleFactors.X, 0, 0, 0, 0, ScaleFactors.Y, 0, 0, 0, 0, ScaleFactors.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Point3d.Origin.GetVectorTo(Position)) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scale * Matrix3d.Displacement(o.GetVectorTo(Point3d.Origin));
            }
        }
        /// <summary>The definition's entities (attribute definitions included, attribute references not), placed as drawn.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Matrix3d m = BlockTransform;
            foreach (Entity e in Definition.entities.Where(x => !x.IsErased)) entitySet.Add(e.GetTransformedCopy(m));
        }
        /// <summary>What is drawn: the definition's entities except attribute definitions, and the attributes.</summary>
        public override Extents3d GeometricExtents
        {
            get
            {
                Matrix3d m = BlockTransform;
                var pts = new List<Point3d>();
                foreach (Entity e in Definition.entities.Where(x => !x.IsErased && !(x is AttributeDefinition)).Concat(attributes.Where(a => !a.IsErased)))
                {
                    Extents3d x;
                    try { x = e is AttributeReference ? e.GeometricExtents : e.GetTransformedCopy(m).GeometricExtents; }
                    catch (AcException) { continue; }
                    pts.Add(x.MinPoint); pts.Add(x.MaxPoint);
                }
                return ExtentsOf(pts);
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            Position = Position.TransformBy(m);
            Rotation = Rotate(m, Rotation, out double xl, out double yl);
            ScaleFactors = new Scale3d(ScaleFactors.X * xl, ScaleFactors.Y * yl, ScaleFactors.Z * Vector3d.ZAxis.TransformBy(m).Length);
            foreach (AttributeReference a in attributes) a.TransformBy(m);
        }
        /// <summary>A copy carries copies of the attributes.</summary>
        protected override void CopyOwnData() => attributes = attributes.Where(a => !a.IsErased).Select(a => (AttributeReference)a.Clone()).ToList();
        internal override void OnAdded()
        {
            foreach (AttributeReference a in attributes) if (a.Database == null) { a.OwnerId = ObjectId; Database.AddObject(a); }
        }
        internal override void Retarget(Database from, Database to, DuplicateRecordCloning cloning, IdMapping map)
        {
            BlockTableRecord = to.EnsureBlock(Definition, cloning, map);
            foreach (AttributeReference a in attributes) a.Retarget(from, to, cloning, map);
        }
    }

    public sealed class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        List<AttributeReference> Live => owner.attributes.Where(a => !a.IsErased).ToList();
        public int Count => Live.Count;
        public ObjectId this[int index] => Live[index].ObjectId;
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            owner.attributes.Add(attribute);
            attribute.OwnerId = owner.ObjectId;
            return owner.Database == null ? ObjectId.Null : owner.Database.AddObject(attribute);
        }
        public IEnumerator<ObjectId> GetEnumerator() => Live.Select(a => a.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Leader : Curve
    {
        List<Point3d> vertices = new List<Point3d>();
        public int NumVertices => vertices.Count;
        public bool AppendVertex(Point3d pt) { vertices.Add(pt); return true; }
        public Point3d VertexAt(int index) => vertices[index];
        public bool SetVertexAt(int index, Point3d pt) { vertices[index] = pt; return true; }
        public override Point3d StartPoint { get => vertices[0]; set => vertices[0] = value; }
        public override Point3d EndPoint { get => vertices[vertices.Count - 1]; set => vertices[vertices.Count - 1] = value; }
        public override Extents3d GeometricExtents => ExtentsOf(vertices);
        public override void TransformBy(Matrix3d m) { for (int i = 0; i < vertices.Count; i++) vertices[i] = vertices[i].TransformBy(m); }
        protected override void CopyOwnData() => vertices = new List<Point3d>(vertices);
    }

    /// <summary>The stand-in's base of Xline and Ray: a curve from BasePoint along UnitDir, unbounded, so it has no extents and no end.</summary>
    public abstract class UnboundedCurve : Curve
    {
        public Point3d BasePoint { get; set; }
        public Vector3d UnitDir { get; set; } = new Vector3d(1, 0, 0);
        public override Point3d StartPoint { get => BasePoint; set => BasePoint = value; }
        public override Point3d EndPoint { get => throw new AcException(ErrorStatus.NotApplicable); set => throw new AcException(ErrorStatus.NotApplicable); }
        public override Extents3d GeometricExtents => throw new AcException(ErrorStatus.InvalidExtents);
        public override void TransformBy(Matrix3d m) { BasePoint = BasePoint.TransformBy(m); UnitDir = UnitDir.TransformBy(m).GetNormal(); }
    }

    /// <summary>A construction line, unbounded both ways.</summary>
    public class Xline : UnboundedCurve { }

    /// <summary>A ray, unbounded one way.</summary>
    public class Ray : UnboundedCurve { }

    public abstract class Dimension : Entity
    {
        /// <summary>Text override ("" shows the measurement).</summary>
        public string DimensionText { get; set; } = "";
    }

    /// <summary>A dimension measuring the distance of two points, its line running through DimLinePoint.</summary>
    public class AlignedDimension : Dimension
    {
        public AlignedDimension() { }
        /// <summary>
        /// The dimStyle argument is ignored in this stub, so no dimension style is set, unlike
        /// AutoCAD's constructor, which assigns it as the dimension's style.
        /// </summary>
        public AlignedDimension(Point3d xLine1Point, Point3d xLine2Point, Point3d dimLinePoint, string dimText, ObjectId dimStyle)
        { XLine1Point = xLine1Point; XLine2Point = xLine2Point; DimLinePoint = dimLinePoint; DimensionText = dimText ?? ""; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public double Measurement => XLine1Point.DistanceTo(XLine2Point);
        /// <summary>The two measured points and the ends of the dimension line.</summary>
        public override Extents3d GeometricExtents
        {
            get
            {
                Vector3d d = XLine1Point.GetVectorTo(XLine2Point), v = XLine1Point.GetVectorTo(DimLinePoint);
                double l2 = d.X * d.X + d.Y * d.Y + d.Z * d.Z;
                Vector3d off = l2 == 0 ? v : v - d.MultiplyBy((v.X * d.X + v.Y * d.Y + v.Z * d.Z) / l2);
                return ExtentsOf(new[] { XLine1Point, XLine2Point, XLine1Point + off, XLine2Point + off });
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m); DimLinePoint = DimLinePoint.TransformBy(m);
        }
    }
}
