// Stand-in for the Grasshopper host's circle goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Circle. A transform that does not keep it round, and a morph, give a curve goo.
    /// </summary>
    public class GH_Circle : GH_GeometricGoo<Circle>
    {
        public GH_Circle(Circle value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Circle"; }
        }

        /// <summary>"Circle (R:r)".</summary>
        public override string ToString()
        {
            return "Circle (R:" + GooCast.Format(m_value.Radius) + ")";
        }

        public override BoundingBox Boundingbox
        {
            get { return m_value.BoundingBox; }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Circle(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (GooCast.KeepsFrame(xform, m_value.Plane, false, true, out Plane moved))
            {
                Circle c = m_value;
                if (c.Transform(xform))
                {
                    m_value = c;
                    return this;
                }
            }
            NurbsCurve curve = m_value.ToNurbsCurve();
            curve.Transform(xform);
            return new GH_Curve(curve);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Curve(GooCast.MorphCurve(new ArcCurve(m_value), xmorph));
        }
    }
}
