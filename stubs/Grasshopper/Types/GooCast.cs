// Stand-in for the Grasshopper host's goo conversions, written from the plug-in's calls: the casts
// every goo shares (text, plain values, other goo, geometry), the panel's number format, and the
// morphing of geometry through SpaceMorph.MorphPoint (the only morph member Rhino3dm has).
// A morphed Brep is rebuilt face by face from each face's morphed untrimmed NURBS surface; the faces
// are joined (Brep.JoinBreps, at the document tolerance) along the edges that still coincide, so a
// closed brep stays closed (trims are not kept): the plainest honest result without the host's
// morph engine.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    internal static class GooCast
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private const double Tol = 1e-9;

        // ---------------------------------------------------------------- CastTo

        /// <summary>
        /// The shared CastTo: the goo itself, its value (geometry copied, so the goo's own stays
        /// untouched), or a plain conversion of the value.
        /// </summary>
        internal static bool CastTo<Q>(IGH_Goo self, object value, out Q target)
        {
            if (self is Q same)
            {
                target = same;
                return true;
            }
            if (value is Q direct)
            {
                target = value is GeometryBase geometry ? (Q)(object)geometry.Duplicate() : direct;
                return true;
            }
            if (value != null && TryConvert(typeof(Q), value, out object converted) && converted is Q q)
            {
                target = q;
                return true;
            }
            target = default(Q);
            return false;
        }

        /// <summary>Converts a value (or text) to type t, when there is a plain conversion.</summary>
        internal static bool TryConvert(Type t, object source, out object result)
        {
            result = null;
            bool ok = false;
            if (t == typeof(double)) { ok = TryDouble(source, out double v); result = v; }
            else if (t == typeof(int)) { ok = TryInt(source, out int v); result = v; }
            else if (t == typeof(bool)) { ok = TryBool(source, out bool v); result = v; }
            else if (t == typeof(Color)) { ok = TryColor(source, out Color v); result = v; }
            else if (t == typeof(Point3d)) { ok = TryPoint(source, out Point3d v); result = v; }
            else if (t == typeof(Vector3d)) { ok = TryVector(source, out Vector3d v); result = v; }
            else if (t == typeof(Plane)) { ok = TryPlane(source, out Plane v); result = v; }
            else if (t == typeof(Interval)) { ok = TryInterval(source, out Interval v); result = v; }
            else if (t == typeof(UVInterval)) { ok = TryUVInterval(source, out UVInterval v); result = v; }
            else if (t == typeof(Line)) { ok = TryLine(source, out Line v); result = v; }
            else if (t == typeof(Rectangle3d)) { ok = TryRectangle(source, out Rectangle3d v); result = v; }
            else if (t == typeof(Box)) { ok = TryBox(source, out Box v); result = v; }
            else if (t == typeof(Circle)) { ok = TryCircle(source, out Circle v); result = v; }
            else if (t == typeof(Arc)) { ok = TryArc(source, out Arc v); result = v; }
            else if (t == typeof(Polyline)) { ok = TryPolyline(source, out Polyline v); result = v; }
            else if (t == typeof(Transform)) { ok = TryTransform(source, out Transform v); result = v; }
            else if (typeof(Curve).IsAssignableFrom(t)) { ok = TryCurve(source, out Curve v); result = v; }
            else if (typeof(Brep).IsAssignableFrom(t)) { ok = TryBrep(source, out Brep v); result = v; }
            else if (typeof(Surface).IsAssignableFrom(t)) { ok = TrySurface(source, out Surface v); result = v; }
            else if (typeof(Mesh).IsAssignableFrom(t)) { ok = TryMesh(source, out Mesh v); result = v; }
            return ok && result != null && t.IsInstanceOfType(result);
        }

        /// <summary>A goo's value (its ScriptVariable, when it has one), else the object itself.</summary>
        internal static object Unwrap(object source)
        {
            return source is IGH_Goo goo ? goo.ScriptVariable() ?? source : source;
        }

        // ---------------------------------------------------------------- text

        internal static bool ParseNumber(string text, out double value)
        {
            return double.TryParse(text.Trim(), NumberStyles.Float, Inv, out value);
        }

        /// <summary>Every number in text, separated by commas, semicolons or spaces.</summary>
        internal static bool ParseNumbers(string text, out double[] values)
        {
            values = null;
            string[] parts = Regex.Split(text.Trim(), @"[,;\s]+").Where(p => p.Length > 0).ToArray();
            if (parts.Length == 0)
            {
                return false;
            }
            var list = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!ParseNumber(parts[i], out list[i]))
                {
                    return false;
                }
            }
            values = list;
            return true;
        }

        /// <summary>Text with "To" between numbers read as a separator ("0 To 1" is 0,1).</summary>
        private static bool ParseDomainNumbers(string text, out double[] values)
        {
            return ParseNumbers(Regex.Replace(text, @"(?i)\s*\bto\b\s*|(?<=\d)\s*to\s*(?=[-+.\d])", ","), out values);
        }

        // ---------------------------------------------------------------- plain values

        internal static bool TryDouble(object source, out double value)
        {
            source = Unwrap(source);
            value = 0;
            switch (source)
            {
                case double d: value = d; return true;
                case int i: value = i; return true;
                case byte b: value = b; return true;
                case bool flag: value = flag ? 1 : 0; return true;
                case string text: return ParseNumber(text, out value);
            }
            return false;
        }

        internal static bool TryInt(object source, out int value)
        {
            source = Unwrap(source);
            value = 0;
            if (source is int i)
            {
                value = i;
                return true;
            }
            if (source is bool flag)
            {
                value = flag ? 1 : 0;
                return true;
            }
            if (!TryDouble(source, out double d))
            {
                return false;
            }
            return Round(d, out value);
        }

        private static bool Round(double d, out int value)
        {
            value = 0;
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                return false;
            }
            double r = Math.Round(d, MidpointRounding.AwayFromZero);
            if (r < int.MinValue || r > int.MaxValue)
            {
                return false;
            }
            value = (int)r;
            return true;
        }

        internal static bool TryBool(object source, out bool value)
        {
            source = Unwrap(source);
            value = false;
            if (source is bool flag)
            {
                value = flag;
                return true;
            }
            if (source is string text)
            {
                switch (text.Trim().ToLowerInvariant())
                {
                    case "true":
                    case "1":
                        value = true;
                        return true;
                    case "false":
                    case "0":
                        value = false;
                        return true;
                }
                return false;
            }
            if (TryDouble(source, out double d))
            {
                value = d != 0;
                return true;
            }
            return false;
        }

        internal static bool TryColor(object source, out Color value)
        {
            source = Unwrap(source);
            value = Color.Empty;
            if (source is Color c)
            {
                value = c;
                return true;
            }
            // Only a Color, or text of three or four whole numbers from 0 to 255, casts in this
            // stub; Grasshopper's colour conversion also reads colour names such as "Red", which
            // give false here.
            var text = source as string;
            if (text == null)
            {
                return false;
            }
            if (ParseNumbers(text, out double[] n) && (n.Length == 3 || n.Length == 4))
            {
                var channels = new int[n.Length];
                for (int i = 0; i < n.Length; i++)
                {
                    if (!Round(n[i], out channels[i]) || channels[i] < 0 || channels[i] > 255)
                    {
                        return false;
                    }
                }
                value = n.Length == 3
                    ? Color.FromArgb(channels[0], channels[1], channels[2])
                    : Color.FromArgb(channels[0], channels[1], channels[2], channels[3]);
                return true;
            }
            return false;
        }

        internal static bool TryPoint(object source, out Point3d value)
        {
            source = Unwrap(source);
            value = Point3d.Unset;
            switch (source)
            {
                case Point3d p: value = p; return true;
                case Vector3d v: value = new Point3d(v); return true;
                case Plane pl: value = pl.Origin; return true;
                case string text:
                    if (ParseNumbers(text, out double[] n) && n.Length == 3)
                    {
                        value = new Point3d(n[0], n[1], n[2]);
                        return true;
                    }
                    return false;
            }
            return false;
        }

        internal static bool TryVector(object source, out Vector3d value)
        {
            source = Unwrap(source);
            value = Vector3d.Unset;
            switch (source)
            {
                case Vector3d v: value = v; return true;
                case Point3d p: value = new Vector3d(p); return true;
                case Line line: value = line.Direction; return true;
                case Plane pl: value = pl.ZAxis; return true;
                case string text:
                    if (ParseNumbers(text, out double[] n) && n.Length == 3)
                    {
                        value = new Vector3d(n[0], n[1], n[2]);
                        return true;
                    }
                    return false;
            }
            return false;
        }

        internal static bool TryPlane(object source, out Plane value)
        {
            source = Unwrap(source);
            value = Plane.Unset;
            switch (source)
            {
                case Plane p: value = p; return true;
                case Rectangle3d r: value = r.Plane; return true;
                case Circle c: value = c.Plane; return true;
                case Arc a: value = a.Plane; return true;
                case Curve curve: return curve.TryGetPlane(out value);
                case Point3d pt: value = new Plane(pt, Vector3d.XAxis, Vector3d.YAxis); return true;
                case string text:
                    if (!ParseNumbers(text, out double[] n))
                    {
                        return false;
                    }
                    if (n.Length == 3)
                    {
                        value = new Plane(new Point3d(n[0], n[1], n[2]), Vector3d.XAxis, Vector3d.YAxis);
                        return true;
                    }
                    if (n.Length == 9)
                    {
                        value = new Plane(new Point3d(n[0], n[1], n[2]), new Vector3d(n[3], n[4], n[5]), new Vector3d(n[6], n[7], n[8]));
                        return value.IsValid;
                    }
                    return false;
            }
            return false;
        }

        internal static bool TryInterval(object source, out Interval value)
        {
            source = Unwrap(source);
            value = Interval.Unset;
            if (source is Interval i)
            {
                value = i;
                return true;
            }
            if (source is string text)
            {
                if (!ParseDomainNumbers(text, out double[] n) || n.Length != 2)
                {
                    return false;
                }
                value = new Interval(n[0], n[1]);
                return true;
            }
            if (!(source is bool) && TryDouble(source, out double d))
            {
                value = new Interval(0, d);
                return true;
            }
            return false;
        }

        internal static bool TryUVInterval(object source, out UVInterval value)
        {
            source = Unwrap(source);
            value = new UVInterval();
            switch (source)
            {
                case UVInterval uv: value = uv; return true;
                case Interval i: value = new UVInterval(i, i); return true;
                case Brep brep when brep.Faces.Count == 1:
                    value = new UVInterval(brep.Faces[0].Domain(0), brep.Faces[0].Domain(1));
                    return true;
                case Surface surface:
                    value = new UVInterval(surface.Domain(0), surface.Domain(1));
                    return true;
                case string text:
                    if (!ParseDomainNumbers(text, out double[] n) || n.Length != 4)
                    {
                        return false;
                    }
                    value = new UVInterval(new Interval(n[0], n[1]), new Interval(n[2], n[3]));
                    return true;
            }
            if (!(source is bool) && TryDouble(source, out double d))
            {
                value = new UVInterval(new Interval(0, d), new Interval(0, d));
                return true;
            }
            return false;
        }

        internal static bool TryLine(object source, out Line value)
        {
            source = Unwrap(source);
            value = Line.Unset;
            switch (source)
            {
                case Line line: value = line; return true;
                case LineCurve lc: value = lc.Line; return true;
                case Curve curve when curve.IsLinear():
                    value = new Line(curve.PointAtStart, curve.PointAtEnd);
                    return true;
            }
            return false;
        }

        internal static bool TryPolyline(object source, out Polyline value)
        {
            source = Unwrap(source);
            value = null;
            switch (source)
            {
                case Line line: value = new Polyline(new[] { line.From, line.To }); return true;
                case Rectangle3d r: value = r.ToPolyline(); return true;
                case Curve curve: return curve.TryGetPolyline(out value);
            }
            return false;
        }

        internal static bool TryRectangle(object source, out Rectangle3d value)
        {
            source = Unwrap(source);
            value = Rectangle3d.Unset;
            if (source is Rectangle3d r)
            {
                value = r;
                return true;
            }
            if (!(source is Curve))
            {
                return false;
            }
            if (!TryPolyline(source, out Polyline pl) || pl.Count != 5 || !pl.IsClosed)
            {
                return false;
            }
            double size = pl.BoundingBox.Diagonal.Length;
            for (int i = 0; i < 4; i++)
            {
                Vector3d a = pl[i + 1] - pl[i];
                Vector3d b = pl[(i + 2) % 4] - pl[i + 1];
                if (a.Length <= Tol * size || b.Length <= Tol * size || Math.Abs(a * b) > 1e-6 * a.Length * b.Length)
                {
                    return false;
                }
            }
            var plane = new Plane(pl[0], pl[1] - pl[0], pl[3] - pl[0]);
            value = new Rectangle3d(plane, pl[0], pl[2]);
            return value.IsValid;
        }

        internal static bool TryBox(object source, out Box value)
        {
            source = Unwrap(source);
            value = Box.Unset;
            switch (source)
            {
                case Extrusion ex: return BoxFromBrep(ex.ToBrep(), out value);
                case Brep brep: return BoxFromBrep(brep, out value);
            }
            return false;
        }

        /// <summary>
        /// A box from a Brep that is one: a closed Brep of six faces and eight vertices whose
        /// vertices are the corners of a box (found from one vertex and its three edges).
        /// </summary>
        private static bool BoxFromBrep(Brep brep, out Box value)
        {
            value = Box.Unset;
            if (brep == null || !brep.IsSolid || brep.Faces.Count != 6 || brep.Vertices.Count != 8 || brep.Edges.Count != 12)
            {
                return false;
            }
            Point3d origin = brep.Vertices[0].Location;
            var axes = new List<Vector3d>();
            foreach (int e in brep.Vertices[0].EdgeIndices())
            {
                BrepEdge edge = brep.Edges[e];
                Point3d other = edge.StartVertex.VertexIndex == 0 ? edge.EndVertex.Location : edge.StartVertex.Location;
                axes.Add(other - origin);
            }
            if (axes.Count != 3)
            {
                return false;
            }
            for (int i = 0; i < 3; i++)
            {
                Vector3d a = axes[i];
                Vector3d b = axes[(i + 1) % 3];
                if (a.Length == 0 || Math.Abs(a * b) > 1e-6 * a.Length * b.Length)
                {
                    return false;
                }
            }
            var plane = new Plane(origin, axes[0], axes[1]);
            Point3d[] vertices = brep.DuplicateVertices();
            var box = new Box(plane, vertices);
            double tolerance = 1e-6 * Math.Max(1, box.BoundingBox.Diagonal.Length);
            foreach (Point3d corner in box.GetCorners())
            {
                if (vertices.Min(v => v.DistanceTo(corner)) > tolerance)
                {
                    return false;
                }
            }
            value = box;
            return true;
        }

        internal static bool TryCircle(object source, out Circle value)
        {
            source = Unwrap(source);
            value = Circle.Unset;
            switch (source)
            {
                case Arc a when a.IsCircle: value = new Circle(a); return true;
                case Curve curve: return curve.TryGetCircle(out value);
            }
            return false;
        }

        internal static bool TryArc(object source, out Arc value)
        {
            source = Unwrap(source);
            value = Arc.Unset;
            switch (source)
            {
                case Circle c: value = new Arc(c, 2 * Math.PI); return true;
                case Curve curve: return curve.TryGetArc(out value);
            }
            return false;
        }

        internal static bool TryTransform(object source, out Transform value)
        {
            source = Unwrap(source);
            value = Transform.Unset;
            switch (source)
            {
                case Transform x: value = x; return true;
                case string text:
                    if (!ParseNumbers(text, out double[] n) || n.Length != 16)
                    {
                        return false;
                    }
                    var m = new Transform(1.0);
                    for (int row = 0; row < 4; row++)
                    {
                        for (int col = 0; col < 4; col++)
                        {
                            m[row, col] = n[row * 4 + col];
                        }
                    }
                    value = m;
                    return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- geometry

        internal static bool TryCurve(object source, out Curve value)
        {
            source = Unwrap(source);
            value = null;
            switch (source)
            {
                case Curve curve: value = curve; break;
                case Line line when line.IsValid: value = new LineCurve(line); break;
                case Polyline pl when pl.Count >= 2: value = new PolylineCurve(pl); break;
                case Circle c when c.IsValid: value = new ArcCurve(c); break;
                case Arc a when a.IsValid: value = new ArcCurve(a); break;
                case Rectangle3d r when r.IsValid: value = new PolylineCurve(r.ToPolyline()); break;
                case Ellipse e when e.IsValid: value = e.ToNurbsCurve(); break;
            }
            return value != null;
        }

        /// <summary>A one-face Brep, as a surface goo holds: from a Surface or a Brep of one face.</summary>
        internal static bool TrySurfaceBrep(object source, out Brep value)
        {
            source = Unwrap(source);
            value = null;
            switch (source)
            {
                case Brep brep: value = brep; break;
                case Extrusion ex: value = ex.ToBrep(); break;
                case Surface surface: value = Brep.CreateFromSurface(surface); break;
            }
            return value != null && value.Faces.Count == 1;
        }

        /// <summary>A surface: the untrimmed surface of a one-face Brep.</summary>
        internal static bool TrySurface(object source, out Surface value)
        {
            value = Unwrap(source) is Brep brep && brep.Faces.Count == 1 ? brep.Faces[0].DuplicateSurface() : null;
            return value != null;
        }

        internal static bool TryBrep(object source, out Brep value)
        {
            source = Unwrap(source);
            value = null;
            switch (source)
            {
                case Brep brep: value = brep; break;
                case Extrusion ex: value = ex.ToBrep(); break;
                case Surface surface: value = Brep.CreateFromSurface(surface); break;
            }
            return value != null;
        }

        internal static bool TryMesh(object source, out Mesh value)
        {
            value = Unwrap(source) as Mesh;
            return value != null;
        }

        // ---------------------------------------------------------------- text out

        /// <summary>A number as a panel shows it: invariant culture, at most 15 significant digits.</summary>
        internal static string Format(double value)
        {
            if (value == 0)
            {
                value = 0;
            }
            return value.ToString("G15", Inv);
        }

        internal static string Format(Point3d p)
        {
            return "{" + Format(p.X) + ", " + Format(p.Y) + ", " + Format(p.Z) + "}";
        }

        internal static string Format(Vector3d v)
        {
            return "{" + Format(v.X) + ", " + Format(v.Y) + ", " + Format(v.Z) + "}";
        }

        internal static string Format(Interval i)
        {
            return Format(i.T0) + " To " + Format(i.T1);
        }

        // ---------------------------------------------------------------- transforms

        /// <summary>
        /// Whether an affine transform takes the plane's X and Y (and Z, when solid) directions to
        /// mutually perpendicular directions (equal in length when uniform): then boxes, rectangles,
        /// circles and arcs stay what they are. Gives the transformed plane.
        /// </summary>
        internal static bool KeepsFrame(Transform xform, Plane plane, bool solid, bool uniform, out Plane result)
        {
            result = Plane.Unset;
            if (!xform.IsValid || !xform.IsAffine)
            {
                return false;
            }
            Vector3d x = xform * plane.XAxis;
            Vector3d y = xform * plane.YAxis;
            Vector3d z = xform * plane.ZAxis;
            if (x.Length < Tol || y.Length < Tol || (solid && z.Length < Tol))
            {
                return false;
            }
            const double angle = 1e-9;
            if (Math.Abs(x * y) > angle * x.Length * y.Length)
            {
                return false;
            }
            if (solid && (Math.Abs(x * z) > angle * x.Length * z.Length || Math.Abs(y * z) > angle * y.Length * z.Length))
            {
                return false;
            }
            if (uniform && Math.Abs(x.Length - y.Length) > angle * Math.Max(x.Length, y.Length))
            {
                return false;
            }
            result = new Plane(xform * plane.Origin, x, y);
            return result.IsValid;
        }

        // ---------------------------------------------------------------- morphs

        /// <summary>The curve's NURBS form with every control point moved (weights kept).</summary>
        internal static NurbsCurve MorphCurve(Curve curve, SpaceMorph xmorph)
        {
            NurbsCurve nc = curve?.ToNurbsCurve();
            if (nc == null)
            {
                return null;
            }
            for (int i = 0; i < nc.Points.Count; i++)
            {
                ControlPoint cp = nc.Points[i];
                nc.Points.SetPoint(i, xmorph.MorphPoint(cp.Location), cp.Weight);
            }
            return nc;
        }

        /// <summary>The surface's NURBS form with every control point moved (weights kept).</summary>
        internal static NurbsSurface MorphSurface(Surface surface, SpaceMorph xmorph)
        {
            NurbsSurface ns = surface?.ToNurbsSurface();
            if (ns == null)
            {
                return null;
            }
            for (int u = 0; u < ns.Points.CountU; u++)
            {
                for (int v = 0; v < ns.Points.CountV; v++)
                {
                    ControlPoint cp = ns.Points.GetControlPoint(u, v);
                    ns.Points.SetPoint(u, v, xmorph.MorphPoint(cp.Location), cp.Weight);
                }
            }
            return ns;
        }

        /// <summary>
        /// Each face's untrimmed surface morphed into a Brep of its own, the faces joined at the
        /// document tolerance into one Brep (trims not kept).
        /// </summary>
        internal static Brep MorphBrep(Brep brep, SpaceMorph xmorph)
        {
            if (brep == null)
            {
                return null;
            }
            var pieces = new List<Brep>();
            foreach (BrepFace face in brep.Faces)
            {
                NurbsSurface ns = MorphSurface(face.UnderlyingSurface(), xmorph);
                Brep piece = ns == null ? null : Brep.CreateFromSurface(ns);
                if (piece == null)
                {
                    continue;
                }
                if (face.OrientationIsReversed)
                {
                    piece.Flip();
                }
                pieces.Add(piece);
            }
            var result = new Brep();
            foreach (Brep joined in Brep.JoinBreps(pieces, Instances.DocumentTolerance))
            {
                result.Append(joined);
            }
            return result;
        }

        /// <summary>A copy of the mesh with every vertex moved; normals recomputed.</summary>
        internal static Mesh MorphMesh(Mesh mesh, SpaceMorph xmorph)
        {
            Mesh copy = mesh?.DuplicateMesh();
            if (copy == null)
            {
                return null;
            }
            for (int i = 0; i < copy.Vertices.Count; i++)
            {
                copy.Vertices.SetVertex(i, xmorph.MorphPoint(copy.Vertices.Point3dAt(i)));
            }
            if (copy.FaceNormals.Count > 0)
            {
                copy.FaceNormals.ComputeFaceNormals();
            }
            if (copy.Normals.Count > 0)
            {
                copy.Normals.ComputeNormals();
            }
            return copy;
        }
    }
}
