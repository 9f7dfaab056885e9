// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry namespace: points, vectors, affine matrices,
// and for the extents (Extents3d, Extents2d, in Autodesk.AutoCAD.DatabaseServices), with the arithmetic the plug-ins and the stand-in's entities use.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public Point2d(double[] xy) : this(xy[0], xy[1]) { }
        public double X { get; }
        public double Y { get; }
        public static Point2d Origin => new Point2d(0, 0);
        public double[] ToArray() => new[] { X, Y };
        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { double l = Length; return new Vector3d(X / l, Y / l, Z / l); }
        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);
        public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);
        public Vector3d TransformBy(Matrix3d m) { m.Apply(X, Y, Z, 0, out double x, out double y, out double z); return new Vector3d(x, y, z); }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator *(double f, Vector3d v) => v.MultiplyBy(f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0) { }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        public Point3d Subtract(Vector3d v) => new Point3d(X - v.X, Y - v.Y, Z - v.Z);
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public bool IsEqualTo(Point3d p) => DistanceTo(p) < 1e-10;
        public double[] ToArray() => new[] { X, Y, Z };
        public Point3d TransformBy(Matrix3d m) { m.Apply(X, Y, Z, 1, out double x, out double y, out double z); return new Point3d(x, y, z); }
        public static Point3d operator +(Point3d p, Vector3d v) => p.Add(v);
        public static Point3d operator -(Point3d p, Vector3d v) => p.Subtract(v);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>A 4x4 matrix in row order acting on column vectors (affine transforms).</summary>
    public struct Matrix3d
    {
        readonly double[] m;
        public Matrix3d(double[] data) { if (data.Length != 16) throw new ArgumentException("16 values expected"); m = (double[])data.Clone(); }
        double[] M => m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public double this[int row, int column] => M[row * 4 + column];
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Scaling(double f, Point3d center) =>
            Displacement(Point3d.Origin.GetVectorTo(center)) * new Matrix3d(new double[] { f, 0, 0, 0, 0, f, 0, 0, 0, 0, f, 0, 0, 0, 0, 1 }) * Displacement(center.GetVectorTo(Point3d.Origin));
        /// <summary>Rotation by angle (radians, counter-clockwise) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[] {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1 });
            return Displacement(Point3d.Origin.GetVectorTo(center)) * r * Displacement(center.GetVectorTo(Point3d.Origin));
        }
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.M, y = b.M, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }
        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;
        /// <summary>Inverse of an affine matrix (throws on a singular one).</summary>
        public Matrix3d Inverse()
        {
            double[] a = M;
            double det = a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
            if (Math.Abs(det) < 1e-300) throw new InvalidOperationException("singular matrix");
            double[] i = new double[16];
            i[0] = (a[5] * a[10] - a[6] * a[9]) / det; i[1] = (a[2] * a[9] - a[1] * a[10]) / det; i[2] = (a[1] * a[6] - a[2] * a[5]) / det;
            i[4] = (a[6] * a[8] - a[4] * a[10]) / det; i[5] = (a[0] * a[10] - a[2] * a[8]) / det; i[6] = (a[2] * a[4] - a[0] * a[6]) / det;
            i[8] = (a[4] * a[9] - a[5] * a[8]) / det; i[9] = (a[1] * a[8] - a[0] * a[9]) / det; i[10] = (a[0] * a[5] - a[1] * a[4]) / det;
            for (int r = 0; r < 3; r++) i[r * 4 + 3] = -(i[r * 4] * a[3] + i[r * 4 + 1] * a[7] + i[r * 4 + 2] * a[11]);
            i[15] = 1;
            return new Matrix3d(i);
        }
        internal void Apply(double x, double y, double z, double w, out double rx, out double ry, out double rz)
        {
            double[] a = M;
            rx = a[0] * x + a[1] * y + a[2] * z + a[3] * w;
            ry = a[4] * x + a[5] * y + a[6] * z + a[7] * w;
            rz = a[8] * x + a[9] * y + a[10] * z + a[11] * w;
        }
        public bool IsEqualTo(Matrix3d other) { for (int k = 0; k < 16; k++) if (Math.Abs(M[k] - other.M[k]) > 1e-12) return false; return true; }
        public override string ToString() => "(" + string.Join(",", Array.ConvertAll(M, v => v.ToString(CultureInfo.InvariantCulture))) + ")";
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    using Autodesk.AutoCAD.Geometry;

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public struct Extents2d
    {
        public Extents2d(Point2d min, Point2d max) { MinPoint = min; MaxPoint = max; }
        public Extents2d(double minX, double minY, double maxX, double maxY) : this(new Point2d(minX, minY), new Point2d(maxX, maxY)) { }
        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }
}
