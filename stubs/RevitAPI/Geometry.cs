// Stand-in for Revit's API (Autodesk.Revit.DB geometry): points, transforms, curves, faces and solids,
// kept as plain triangles, in decimal feet as Revit keeps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? new XYZ(0, 0, 0) : this / l; }
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => DistanceTo(o) < 1e-9;
        public double AngleTo(XYZ o)
        {
            double d = DotProduct(o) / (GetLength() * o.GetLength());
            return Math.Acos(Math.Max(-1, Math.Min(1, d)));
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
    }

    public class Transform
    {
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        /// <summary>Rotation by angle (radians) about an axis through the origin.</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
        }
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform r) => new Transform { Origin = OfPoint(r.Origin), BasisX = OfVector(r.BasisX), BasisY = OfVector(r.BasisY), BasisZ = OfVector(r.BasisZ) };
    }

    public class Plane
    {
        public XYZ Origin { get; internal set; }
        public XYZ Normal { get; internal set; }
        public XYZ XVec { get; internal set; }
        public XYZ YVec { get; internal set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        internal static BoundingBoxXYZ Of(IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            if (list.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                Max = new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z))
            };
        }
    }

    public abstract class GeometryObject
    {
        internal abstract IEnumerable<XYZ[]> Triangles(); // world triangles, for ray casts and boxes
        internal abstract GeometryObject Transformed(Transform t);
        internal virtual IEnumerable<XYZ> Points() => Triangles().SelectMany(t => t);
    }

    public abstract class Curve : GeometryObject
    {
        internal List<XYZ> pts = new List<XYZ>();
        /// <summary>
        /// Any index other than 0 gives the end point in this stub, while Revit throws for an index
        /// other than 0 or 1.
        /// </summary>
        public XYZ GetEndPoint(int index) => index == 0 ? pts[0] : pts[pts.Count - 1];
        public virtual double Length { get { double l = 0; for (int i = 1; i < pts.Count; i++) l += pts[i - 1].DistanceTo(pts[i]); return l; } }
        public double ApproximateLength => Length;
        /// <summary>Point at a parameter; normalized runs 0..1 along the length, raw runs 0..Length.</summary>
        public XYZ Evaluate(double parameter, bool normalized)
        {
            double target = normalized ? parameter * Length : parameter;
            for (int i = 1; i < pts.Count; i++)
            {
                double seg = pts[i - 1].DistanceTo(pts[i]);
                if (target <= seg || i == pts.Count - 1)
                    return seg == 0 ? pts[i - 1] : pts[i - 1] + (pts[i] - pts[i - 1]) * (target / seg);
                target -= seg;
            }
            return pts[0];
        }
        public IList<XYZ> Tessellate() => pts.ToList();
        internal override IEnumerable<XYZ[]> Triangles() => Enumerable.Empty<XYZ[]>();
        internal override IEnumerable<XYZ> Points() => pts;
    }

    public class Line : Curve
    {
        public static Line CreateBound(XYZ a, XYZ b)
        {
            if (a.DistanceTo(b) < 0.00256) throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return new Line { pts = { a, b } };
        }
        public XYZ Direction => (pts[1] - pts[0]).Normalize();
        public XYZ Origin => pts[0];
        internal override GeometryObject Transformed(Transform t) => new Line { pts = pts.Select(t.OfPoint).ToList() };
    }

    /// <summary>A spline through its points, measured here as the polyline through them.</summary>
    public class HermiteSpline : Curve
    {
        internal override GeometryObject Transformed(Transform t) => new HermiteSpline { pts = pts.Select(t.OfPoint).ToList() };
    }

    public class Mesh : GeometryObject
    {
        internal List<XYZ[]> tris = new List<XYZ[]>();
        public IList<XYZ> Vertices => tris.SelectMany(t => t).Distinct(new XyzComparer()).ToList();
        public int NumTriangles => tris.Count;
        public MeshTriangle get_Triangle(int index) => new MeshTriangle(tris[index]);
        internal override IEnumerable<XYZ[]> Triangles() => tris;
        internal override GeometryObject Transformed(Transform t) => new Mesh { tris = tris.Select(x => x.Select(t.OfPoint).ToArray()).ToList() };
    }

    public class MeshTriangle
    {
        readonly XYZ[] v;
        internal MeshTriangle(XYZ[] v) { this.v = v; }
        public XYZ get_Vertex(int i) => v[i];
    }

    internal class XyzComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ a, XYZ b) => a.IsAlmostEqualTo(b);
        public int GetHashCode(XYZ p) => Math.Round(p.X, 6).GetHashCode() ^ Math.Round(p.Y, 6).GetHashCode() ^ Math.Round(p.Z, 6).GetHashCode();
    }

    /// <summary>A face as a polygon (its vertices in order), triangulated as a fan.</summary>
    public class Face : GeometryObject
    {
        internal List<XYZ> poly = new List<XYZ>();
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
        internal static Face Of(IList<XYZ> polygon, ElementId material = null)
        {
            XYZ n = Normal(polygon);
            bool planar = polygon.All(p => Math.Abs((p - polygon[0]).DotProduct(n)) < 1e-6);
            Face f = planar ? new PlanarFace() : new Face();
            f.poly = polygon.ToList();
            if (material != null) f.MaterialElementId = material;
            return f;
        }
        internal static XYZ Normal(IList<XYZ> p)
        {
            XYZ n = XYZ.Zero;
            for (int i = 0; i < p.Count; i++) n = n + p[i].CrossProduct(p[(i + 1) % p.Count]); // Newell's method
            return n.Normalize();
        }
        /// <summary>
        /// Fan triangles cover the face only when its polygon is convex, so this area holds only
        /// for convex faces. Revit measures the true face.
        /// </summary>
        public double Area => Triangles().Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).GetLength() / 2);
        public Mesh Triangulate() => new Mesh { tris = Triangles().ToList() };
        internal override IEnumerable<XYZ[]> Triangles()
        {
            for (int i = 1; i + 1 < poly.Count; i++) yield return new[] { poly[0], poly[i], poly[i + 1] };
        }
        internal override GeometryObject Transformed(Transform t) => Of(poly.Select(t.OfPoint).ToList(), MaterialElementId);
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal => Normal(poly);
        public XYZ Origin => poly[0];
    }

    public class FaceArray : IEnumerable
    {
        internal List<Face> items = new List<Face>();
        public int Size => items.Count;
        public Face get_Item(int i) => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        internal List<Face> faces = new List<Face>();
        public FaceArray Faces => new FaceArray { items = faces };
        internal override IEnumerable<XYZ[]> Triangles() => faces.SelectMany(f => f.Triangles());
        internal override GeometryObject Transformed(Transform t) => new Solid { faces = faces.Select(f => (Face)f.Transformed(t)).ToList() };
        /// <summary>A box from min to max corner, its faces outward, each face starting at its lowest corner.</summary>
        internal static Solid Box(XYZ a, XYZ b)
        {
            Func<double, double, double, XYZ> p = (x, y, z) => new XYZ(x, y, z);
            var s = new Solid();
            s.faces.Add(Face.Of(new[] { p(a.X, a.Y, a.Z), p(a.X, b.Y, a.Z), p(b.X, b.Y, a.Z), p(b.X, a.Y, a.Z) })); // bottom, normal -Z
            s.faces.Add(Face.Of(new[] { p(a.X, a.Y, b.Z), p(b.X, a.Y, b.Z), p(b.X, b.Y, b.Z), p(a.X, b.Y, b.Z) })); // top, +Z
            s.faces.Add(Face.Of(new[] { p(a.X, a.Y, a.Z), p(b.X, a.Y, a.Z), p(b.X, a.Y, b.Z), p(a.X, a.Y, b.Z) })); // -Y
            s.faces.Add(Face.Of(new[] { p(a.X, b.Y, a.Z), p(a.X, b.Y, b.Z), p(b.X, b.Y, b.Z), p(b.X, b.Y, a.Z) })); // +Y
            s.faces.Add(Face.Of(new[] { p(a.X, a.Y, a.Z), p(a.X, a.Y, b.Z), p(a.X, b.Y, b.Z), p(a.X, b.Y, a.Z) })); // -X
            s.faces.Add(Face.Of(new[] { p(b.X, a.Y, a.Z), p(b.X, b.Y, a.Z), p(b.X, b.Y, b.Z), p(b.X, a.Y, b.Z) })); // +X
            return s;
        }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal List<GeometryObject> items = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        internal override IEnumerable<XYZ[]> Triangles() => items.SelectMany(i => i.Triangles());
        internal override IEnumerable<XYZ> Points() => items.SelectMany(i => i.Points());
        internal override GeometryObject Transformed(Transform t) => new GeometryElement { items = items.Select(i => i.Transformed(t)).ToList() };
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryElement symbolGeometry;
        public Transform Transform { get; internal set; }
        public GeometryElement GetSymbolGeometry() => symbolGeometry;
        public GeometryElement GetInstanceGeometry() => (GeometryElement)symbolGeometry.Transformed(Transform);
        internal override IEnumerable<XYZ[]> Triangles() => GetInstanceGeometry().Triangles();
        internal override IEnumerable<XYZ> Points() => GetInstanceGeometry().Points();
        internal override GeometryObject Transformed(Transform t) => new GeometryInstance { symbolGeometry = symbolGeometry, Transform = t.Multiply(Transform) };
    }

    public class Options
    {
        public View View { get; set; }
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }

    public class Reference
    {
        internal Reference(ElementId id, XYZ point = null) { ElementId = id; GlobalPoint = point; }
        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; }
    }

    public class ReferenceWithContext
    {
        readonly Reference reference;
        internal ReferenceWithContext(Reference r) { reference = r; }
        public Reference GetReference() => reference;
    }

    /// <summary>Casts a real ray against the target element's triangles (faces) or triangle sides (edges).</summary>
    public class ReferenceIntersector
    {
        readonly ElementId target;
        readonly FindReferenceTarget kind;
        readonly View3D view;
        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
        {
            target = targetElementId; kind = targetType; view = view3d;
        }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction)
        {
            if (view == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("view3d");
            Element e = view.Document.GetElement(target);
            if (e == null) return null;
            XYZ d = direction.Normalize();
            double best = double.MaxValue;
            foreach (var t in e.WorldGeometry().Triangles())
            {
                // Every kind but Edge is cast against triangles, and curves have none here. So
                // unlike Revit, a Curve target never finds a curve.
                double s = kind == FindReferenceTarget.Edge ? EdgeHit(origin, d, t) : TriangleHit(origin, d, t);
                if (s >= 0 && s < best) best = s;
            }
            if (best == double.MaxValue) return null;
            return new ReferenceWithContext(new Reference(target, origin + d * best));
        }

        static double TriangleHit(XYZ o, XYZ d, XYZ[] t)
        {
            XYZ e1 = t[1] - t[0], e2 = t[2] - t[0], p = d.CrossProduct(e2);
            double det = e1.DotProduct(p);
            if (Math.Abs(det) < 1e-12) return -1;
            XYZ s = o - t[0];
            double u = s.DotProduct(p) / det;
            if (u < -1e-9 || u > 1 + 1e-9) return -1;
            XYZ q = s.CrossProduct(e1);
            double v = d.DotProduct(q) / det;
            if (v < -1e-9 || u + v > 1 + 1e-9) return -1;
            return e2.DotProduct(q) / det;
        }

        static double EdgeHit(XYZ o, XYZ d, XYZ[] t)
        {
            double best = -1;
            for (int i = 0; i < 3; i++)
            {
                XYZ a = t[i], b = t[(i + 1) % 3], u = b - a, w = o - a;
                XYZ n = d.CrossProduct(u);
                if (n.GetLength() < 1e-12) continue;
                if (Math.Abs(w.DotProduct(n.Normalize())) > 1e-6) continue; // the ray misses the edge's line
                double s = (a - o).CrossProduct(u).DotProduct(n) / n.DotProduct(n);
                double r = (a - o).CrossProduct(d).DotProduct(n) / n.DotProduct(n);
                if (s >= 0 && r >= -1e-9 && r <= 1 + 1e-9 && (best < 0 || s < best)) best = s;
            }
            return best;
        }
    }

    public class TessellatedFace
    {
        public TessellatedFace(IList<XYZ> vertices, ElementId materialId) { Vertices = vertices.ToList(); MaterialId = materialId; }
        internal List<XYZ> Vertices { get; }
        internal ElementId MaterialId { get; }
    }

    public class TessellatedShapeBuilder
    {
        readonly List<Face> faces = new List<Face>();
        bool open;
        TessellatedShapeBuilderResult result;
        public void OpenConnectedFaceSet(bool isSolid) { open = true; }
        public void AddFace(TessellatedFace face)
        {
            if (!open) throw new Autodesk.Revit.Exceptions.InvalidOperationException("No open face set.");
            faces.Add(Face.Of(face.Vertices, face.MaterialId));
        }
        public void CloseConnectedFaceSet() { open = false; }
        /// <summary>
        /// This always builds one Solid from every face added, closed or not. Revit checks the
        /// faces and, depending on the builder's target and fallback, may give a mesh or no result.
        /// </summary>
        public void Build() { result = new TessellatedShapeBuilderResult(new Solid { faces = faces.ToList() }); }
        public TessellatedShapeBuilderResult GetBuildResult() => result;
    }

    public class TessellatedShapeBuilderResult
    {
        readonly Solid solid;
        internal TessellatedShapeBuilderResult(Solid s) { solid = s; }
        public IList<GeometryObject> GetGeometricalObjects() => new List<GeometryObject> { solid };
    }
}
