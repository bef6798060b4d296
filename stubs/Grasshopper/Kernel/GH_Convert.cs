// Stand-in for the Grasshopper host's conversion helpers, written from the plug-in's calls.
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>Turns goo, values and geometry into curves or geometric goo.</summary>
    public static class GH_Convert
    {
        /// <summary>
        /// A curve from data (the plug-in always asks for Both): a Curve or curve goo, or what
        /// converts to one (lines, polylines, circles, arcs, rectangles, ellipses and their goo).
        /// False (rc untouched) when there is none.
        /// </summary>
        public static bool ToCurve(object data, ref Curve rc, GH_Conversion level)
        {
            if (!GooCast.TryCurve(data, out Curve curve))
            {
                return false;
            }
            rc = curve;
            return true;
        }

        /// <summary>
        /// The geometric goo that holds this kind of geometry or value (a one-face Brep gives a
        /// surface goo, an extrusion a Brep goo). Null when the data is not geometry.
        /// </summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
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
                case Line line:
                    return new GH_Line(line);
                case Circle circle:
                    return new GH_Circle(circle);
                case Arc arc:
                    return new GH_Arc(arc);
                case Polyline polyline:
                    return polyline.Count >= 2 ? new GH_Curve(new PolylineCurve(polyline)) : null;
            }
            return null;
        }
    }
}
