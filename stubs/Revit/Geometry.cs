// Stand-in for Revit's geometry API: only the members the add-in calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double k) => new XYZ(X * k, Y * k, Z * k);
        public XYZ Negate() => Multiply(-1);
        internal double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        internal double GetLength() => Math.Sqrt(DotProduct(this));
        internal double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public XYZ Normalize() { var l = GetLength(); return l == 0 ? this : Multiply(1 / l); }
        public double AngleTo(XYZ o) => Math.Acos(Math.Max(-1, Math.Min(1, Normalize().DotProduct(o.Normalize()))));
        public static XYZ operator *(XYZ p, double k) => p.Multiply(k);
        public static XYZ operator *(double k, XYZ p) => p.Multiply(k);
    }

    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId { get; private set; } = ElementId.InvalidElementId;
        public void SetGraphicsStyleId(ElementId id) { GraphicsStyleId = id; }
    }

    public enum SetComparisonResult { Disjoint, Overlap, Subset, Superset, Equal }

    /// <summary>A curve, held as the polyline through its points (two for a line, sampled for an arc).</summary>
    public abstract class Curve : GeometryObject
    {
        const double Tolerance = 1e-9;
        internal XYZ[] m_Points;

        public XYZ GetEndPoint(int index) => index == 0 ? m_Points[0] : m_Points[m_Points.Length - 1];

        /// <summary>
        /// Measures to the polyline, so on an arc it can miss the true curve by the chords' sag, up
        /// to about 0.0012 times the radius with 64 chords, while Revit measures to the exact
        /// curve.
        /// </summary>
        public double Distance(XYZ point)
        {
            double best = double.MaxValue;
            for (int i = 1; i < m_Points.Length; i++) best = Math.Min(best, SegmentDistance(point, m_Points[i - 1], m_Points[i]));
            return best;
        }

        public SetComparisonResult Intersect(Curve other)
        {
            bool thisInOther = m_Points.All(p => other.Distance(p) < Tolerance);
            bool otherInThis = other.m_Points.All(p => Distance(p) < Tolerance);
            if (thisInOther && otherInThis) return SetComparisonResult.Equal;
            if (thisInOther) return SetComparisonResult.Subset;
            if (otherInThis) return SetComparisonResult.Superset;
            for (int i = 1; i < m_Points.Length; i++)
                for (int j = 1; j < other.m_Points.Length; j++)
                    if (SegmentsDistance(m_Points[i - 1], m_Points[i], other.m_Points[j - 1], other.m_Points[j]) < Tolerance)
                        return SetComparisonResult.Overlap;
            return SetComparisonResult.Disjoint;
        }

        static double SegmentDistance(XYZ p, XYZ a, XYZ b)
        {
            var ab = b.Subtract(a);
            var t = ab.DotProduct(ab) == 0 ? 0 : Math.Max(0, Math.Min(1, p.Subtract(a).DotProduct(ab) / ab.DotProduct(ab)));
            return p.DistanceTo(a.Add(ab * t));
        }

        static double SegmentsDistance(XYZ a, XYZ b, XYZ c, XYZ d)
        {
            // Closest points of two segments: clamp the parameters of the infinite lines, then both ends.
            XYZ u = b.Subtract(a), v = d.Subtract(c), w = a.Subtract(c);
            double uu = u.DotProduct(u), uv = u.DotProduct(v), vv = v.DotProduct(v), uw = u.DotProduct(w), vw = v.DotProduct(w);
            double den = uu * vv - uv * uv;
            double s = den < 1e-12 ? 0 : Math.Max(0, Math.Min(1, (uv * vw - vv * uw) / den));
            double t = vv == 0 ? 0 : Math.Max(0, Math.Min(1, (vw + s * uv) / vv));
            var best = a.Add(u * s).DistanceTo(c.Add(v * t));
            return new[] { best, SegmentDistance(a, c, d), SegmentDistance(b, c, d), SegmentDistance(c, a, b), SegmentDistance(d, a, b) }.Min();
        }
    }

    public class Line : Curve
    {
        /// <summary>Fails on a line shorter than Revit's short-curve tolerance, as Revit does.</summary>
        public static Line CreateBound(XYZ end0, XYZ end1)
        {
            if (end0.DistanceTo(end1) < 1.0 / 256) throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Line { m_Points = new[] { end0, end1 } };
        }

        public XYZ Evaluate(double parameter, bool normalized)
        {
            var t = normalized ? parameter : parameter / m_Points[0].DistanceTo(m_Points[1]);
            return m_Points[0].Add(m_Points[1].Subtract(m_Points[0]) * t);
        }
    }

    public class Arc : Curve
    {
        /// <summary>The circular arc from end0 to end1 through pointOnArc; fails when the three points lie on a line.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0.Subtract(pointOnArc), b = end1.Subtract(pointOnArc), n = a.CrossProduct(b);
            if (n.GetLength() < 1e-9) throw new ArgumentException("The points must not lie on a line.");
            var center = pointOnArc.Add((b * a.DotProduct(a)).Subtract(a * b.DotProduct(b)).CrossProduct(n) * (1 / (2 * n.DotProduct(n))));
            XYZ x = end0.Subtract(center), y = n.Normalize().CrossProduct(x);
            double Angle(XYZ p) { var q = p.Subtract(center); var t = Math.Atan2(q.DotProduct(y), q.DotProduct(x)); return t < 0 ? t + 2 * Math.PI : t; }
            double mid = Angle(pointOnArc), end = Angle(end1);
            if (mid > end) end -= 2 * Math.PI;
            const int samples = 64;
            var points = new XYZ[samples + 1];
            for (int i = 0; i <= samples; i++)
            {
                var t = end * i / samples;
                points[i] = center.Add(x * Math.Cos(t)).Add(y * Math.Sin(t));
            }
            points[samples] = end1;
            return new Arc { m_Points = points };
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> m_Curves = new List<Curve>();
        internal CurveLoop(IEnumerable<Curve> curves) { m_Curves.AddRange(curves); }
        public IEnumerator<Curve> GetEnumerator() => m_Curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshTriangle
    {
        readonly XYZ[] m_Vertices;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { m_Vertices = new[] { a, b, c }; }
        public XYZ get_Vertex(int index) => m_Vertices[index];
    }

    public class Mesh : GeometryObject
    {
        readonly List<MeshTriangle> m_Triangles;
        internal Mesh(List<MeshTriangle> triangles, ElementId materialId) { m_Triangles = triangles; MaterialElementId = materialId; }
        public int NumTriangles => m_Triangles.Count;
        public MeshTriangle get_Triangle(int index) => m_Triangles[index];
        public ElementId MaterialElementId { get; }
    }

    public abstract class Face : GeometryObject
    {
        public ElementId MaterialElementId { get; protected set; } = ElementId.InvalidElementId;
        public Reference Reference { get; internal set; }
        public abstract Mesh Triangulate();
        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();
        public abstract XYZ ComputeNormal(UV point);
    }

    /// <summary>
    /// The stand-in's one concrete face: a flat face bounded by a closed outline of points. It is how
    /// model geometry is made on the stand-in.
    /// </summary>
    public class PlanarFace : Face
    {
        readonly List<XYZ> m_Outline;
        readonly XYZ m_Normal;

        public PlanarFace(IList<XYZ> outline, ElementId materialId)
        {
            m_Outline = new List<XYZ>(outline);
            MaterialElementId = materialId;
            // Newell's normal: it also gives the outline's winding.
            var n = new XYZ(0, 0, 0);
            for (int i = 0; i < m_Outline.Count; i++)
            {
                XYZ a = m_Outline[i], b = m_Outline[(i + 1) % m_Outline.Count];
                n = n.Add(new XYZ((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y)));
            }
            m_Normal = n.Normalize();
        }

        internal bool SpansTriangle => m_Outline.Count >= 3 && m_Normal.GetLength() > 0;

        public override XYZ ComputeNormal(UV point) => m_Normal;

        public override IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var edges = m_Outline.Select((p, i) => (Curve)Line.CreateBound(p, m_Outline[(i + 1) % m_Outline.Count]));
            return new List<CurveLoop> { new CurveLoop(edges) };
        }

        /// <summary>Ear clipping: a corner of the remaining outline is cut off when it is convex and holds no other point.</summary>
        public override Mesh Triangulate()
        {
            var left = new List<XYZ>(m_Outline);
            var triangles = new List<MeshTriangle>();
            while (left.Count > 3)
            {
                int ear = Enumerable.Range(0, left.Count).First(i => IsEar(left, i));
                triangles.Add(new MeshTriangle(left[(ear + left.Count - 1) % left.Count], left[ear], left[(ear + 1) % left.Count]));
                left.RemoveAt(ear);
            }
            triangles.Add(new MeshTriangle(left[0], left[1], left[2]));
            return new Mesh(triangles, MaterialElementId);
        }

        bool IsEar(List<XYZ> ring, int i)
        {
            XYZ a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
            if (b.Subtract(a).CrossProduct(c.Subtract(b)).DotProduct(m_Normal) <= 1e-12) return false;
            return ring.All(p => p == a || p == b || p == c || !Inside(p, a, b, c));
        }

        bool Inside(XYZ p, XYZ a, XYZ b, XYZ c) =>
            b.Subtract(a).CrossProduct(p.Subtract(a)).DotProduct(m_Normal) >= 0
            && c.Subtract(b).CrossProduct(p.Subtract(b)).DotProduct(m_Normal) >= 0
            && a.Subtract(c).CrossProduct(p.Subtract(c)).DotProduct(m_Normal) >= 0;
    }

    public class Solid : GeometryObject
    {
        readonly List<Face> m_Faces;
        /// <summary>
        /// Public in this stub; Revit has no public constructor for Solid and makes solids only
        /// through its builders and geometry tools.
        /// </summary>
        public Solid(IEnumerable<Face> faces) { m_Faces = new List<Face>(faces); }
        public IEnumerable<Face> Faces => m_Faces;
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> m_Objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) { m_Objects = new List<GeometryObject>(objects); }
        public IEnumerator<GeometryObject> GetEnumerator() => m_Objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Options
    {
        public View View { get; set; }
        public bool ComputeReferences { get; set; }
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_SURFACE }

    public class Reference
    {
        /// <summary>A reference to a face of an element; GlobalPoint and UVPoint are where it was picked.</summary>
        public Reference(ElementId elementId, GeometryObject geometryObject)
        {
            ElementId = elementId;
            GeometryObject = geometryObject;
        }
        public ElementId ElementId { get; }
        internal GeometryObject GeometryObject { get; }
        public ElementReferenceType ElementReferenceType => GeometryObject is Face ? ElementReferenceType.REFERENCE_TYPE_SURFACE : ElementReferenceType.REFERENCE_TYPE_NONE;
        public XYZ GlobalPoint { get; set; }
        public UV UVPoint { get; set; } = new UV(0, 0);
    }

    public enum TessellatedShapeBuilderTarget { AnyGeometry, Solid, Mesh }
    public enum TessellatedShapeBuilderFallback { Abort, Mesh, Salvage }

    public class TessellatedFace
    {
        public TessellatedFace(IList<XYZ> outerLoopVertices, ElementId materialId) { Face = new PlanarFace(outerLoopVertices, materialId); }
        internal PlanarFace Face { get; }
    }

    public class TessellatedShapeBuilderResult
    {
        readonly List<GeometryObject> m_Objects;
        internal TessellatedShapeBuilderResult(List<GeometryObject> objects, bool invalid) { m_Objects = objects; HasInvalidData = invalid; }
        public bool HasInvalidData { get; }
        public IList<GeometryObject> GetGeometricalObjects() => m_Objects;
    }

    /// <summary>Builds one solid from the added faces; a face whose points don't span a triangle is invalid data and is left out.</summary>
    public class TessellatedShapeBuilder
    {
        readonly List<PlanarFace> m_Faces = new List<PlanarFace>();
        TessellatedShapeBuilderResult m_Result;
        public TessellatedShapeBuilderTarget Target { get; set; }
        public TessellatedShapeBuilderFallback Fallback { get; set; }
        /// <summary>
        /// Face sets, isSolid, Target and Fallback have no effect here: Build gives one solid of
        /// the faces that span a triangle, or nothing, while Revit follows the target and fallback
        /// and may give a mesh or fail on an open shell.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid) { }
        public void CloseConnectedFaceSet() { }
        public void AddFace(TessellatedFace face) { m_Faces.Add(face.Face); }
        public void Build()
        {
            var valid = m_Faces.Where(f => f.SpansTriangle).ToList();
            var objects = valid.Count > 0 ? new List<GeometryObject> { new Solid(valid) } : new List<GeometryObject>();
            m_Result = new TessellatedShapeBuilderResult(objects, valid.Count < m_Faces.Count);
        }
        public TessellatedShapeBuilderResult GetBuildResult() => m_Result;
    }
}
