// Stand-in for the Grasshopper host's conversion helpers, written from the plug-in's calls.
using System.Drawing;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>Turns values, geometry and goo into curves or goo.</summary>
    public static class GH_Convert
    {
        /// <summary>
        /// A curve from data: Primary takes only what already is a curve (a Curve or curve goo),
        /// Secondary only what converts to one (lines, polylines, circles, arcs, rectangles and
        /// their goo), Both either. False (rc untouched) when there is none.
        /// </summary>
        public static bool ToCurve(object data, ref Curve rc, GH_Conversion level)
        {
            if (data == null)
            {
                return false;
            }
            object value = data is GH_Curve ? data : GooCast.Unwrap(data);
            bool primary = value is GH_Curve || value is Curve;
            if (primary ? level == GH_Conversion.Secondary : level == GH_Conversion.Primary)
            {
                return false;
            }
            if (!GooCast.TryCurve(value, out Curve curve))
            {
                return false;
            }
            rc = curve;
            return true;
        }

        /// <summary>
        /// Geometric goo for data: geometric goo itself, else the goo that holds that kind of
        /// geometry or value (a one-face Brep gives a Brep goo, an extrusion a Brep goo). Null
        /// when the data is not geometry.
        /// </summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            if (data is IGH_GeometricGoo goo)
            {
                return goo;
            }
            object value = GooCast.Unwrap(data);
            switch (value)
            {
                case null:
                    return null;
                case IGH_GeometricGoo inner:
                    return inner;
                case Rhino.Geometry.Point p:
                    return new GH_Point(p.Location);
                case Curve curve:
                    return GooCast.TryCurve(curve, out Curve c) ? new GH_Curve(c) : null;
                case Brep brep:
                    return new GH_Brep(brep);
                case Extrusion ex:
                    return new GH_Brep(ex.ToBrep());
                case Surface surface:
                    return GooCast.TrySurfaceBrep(surface, out Brep face) ? new GH_Surface(face) : null;
                case Mesh mesh:
                    return new GH_Mesh(mesh);
                case Point3d point:
                    return new GH_Point(point);
                case Vector3d vector:
                    return new GH_Vector(vector);
                case Plane plane:
                    return new GH_Plane(plane);
                case Line line:
                    return new GH_Line(line);
                case Circle circle:
                    return new GH_Circle(circle);
                case Arc arc:
                    return new GH_Arc(arc);
                case Rectangle3d rectangle:
                    return new GH_Rectangle(rectangle);
                case Box box:
                    return new GH_Box(box);
                case BoundingBox bb:
                    return bb.IsValid ? new GH_Box(new Box(bb)) : null;
                case Polyline polyline:
                    return polyline.Count >= 2 ? new GH_Curve(new PolylineCurve(polyline)) : null;
            }
            return null;
        }

        /// <summary>
        /// Goo for any data: goo itself, geometric goo for geometry, number, integer, boolean,
        /// text, colour, domain, domain² and transform goo for those values, else an object wrapper.
        /// </summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null:
                    return null;
                case IGH_Goo goo:
                    return goo;
                case double d:
                    return new GH_Number(d);
                case float f:
                    return new GH_Number(f);
                case decimal m:
                    return new GH_Number((double)m);
                case int i:
                    return new GH_Integer(i);
                case short s:
                    return new GH_Integer(s);
                case byte b:
                    return new GH_Integer(b);
                case long l when l >= int.MinValue && l <= int.MaxValue:
                    return new GH_Integer((int)l);
                case bool flag:
                    return new GH_Boolean(flag);
                case string text:
                    return new GH_String(text);
                case Color colour:
                    return new GH_Colour(colour);
                case Interval interval:
                    return new GH_Interval(interval);
                case UVInterval uv:
                    return new GH_Interval2D(uv);
                case Transform xform:
                    return new GH_Transform(xform);
                case ITransform step:
                    return new GH_Transform(step);
            }
            IGH_GeometricGoo geometric = ToGeometricGoo(data);
            if (geometric != null)
            {
                return geometric;
            }
            return new GH_ObjectWrapper(data);
        }
    }
}
