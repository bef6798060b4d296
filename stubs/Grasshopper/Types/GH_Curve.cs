// Stand-in for the Grasshopper host's curve goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Curve; casts from curves, lines, polylines, circles, arcs, rectangles and ellipses. A
    /// morph moves the control points of its NURBS form.
    /// </summary>
    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve()
        {
        }

        public GH_Curve(Curve value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null && m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Curve"; }
        }

        /// <summary>The curve's kind: "Line-like Curve", "Polyline Curve", "Circle-like Curve", "Arc-like Curve", "Polycurve" or "Nurbs Curve".</summary>
        public override string ToString()
        {
            Curve c = m_value;
            if (c == null)
            {
                return "Null Curve";
            }
            if (c is LineCurve || c.IsLinear())
            {
                return "Line-like Curve";
            }
            if (c is PolylineCurve || c.IsPolyline())
            {
                return "Polyline Curve";
            }
            if (c.IsClosed && c.IsCircle())
            {
                return "Circle-like Curve";
            }
            if (c.IsArc())
            {
                return "Arc-like Curve";
            }
            if (c is PolyCurve)
            {
                return "Polycurve";
            }
            return "Nurbs Curve";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryCurve(source, out Curve value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        public override BoundingBox Boundingbox
        {
            get { return m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(true); }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Curve(m_value?.DuplicateCurve());
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value?.Transform(xform);
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Curve(GooCast.MorphCurve(m_value, xmorph));
        }
    }
}
