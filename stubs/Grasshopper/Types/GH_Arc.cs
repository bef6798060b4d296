// Stand-in for the Grasshopper host's arc goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// An Arc. A transform that does not keep it round, and a morph, give a curve goo.
    /// </summary>
    public class GH_Arc : GH_GeometricGoo<Arc>
    {
        public GH_Arc(Arc value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Arc"; }
        }

        /// <summary>"Arc (R:r A:degrees)".</summary>
        public override string ToString()
        {
            return "Arc (R:" + GooCast.Format(m_value.Radius) + " A:" + GooCast.Format(m_value.AngleDegrees) + ")";
        }

        public override BoundingBox Boundingbox
        {
            get { return m_value.BoundingBox(); }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Arc(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (GooCast.KeepsFrame(xform, m_value.Plane, false, true, out Plane moved))
            {
                Arc a = m_value;
                if (a.Transform(xform))
                {
                    m_value = a;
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
