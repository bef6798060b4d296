// Stand-in for the Grasshopper host's Brep goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Brep; casts from Breps, surfaces, extrusions. A morph rebuilds each face from its
    /// morphed untrimmed surface and joins the faces into one Brep (trims not kept).
    /// </summary>
    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep()
        {
        }

        public GH_Brep(Brep value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null && m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Brep"; }
        }

        /// <summary>"Closed Brep" (a solid) or "Open Brep".</summary>
        public override string ToString()
        {
            if (m_value == null)
            {
                return "Null Brep";
            }
            return m_value.IsSolid ? "Closed Brep" : "Open Brep";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryBrep(source, out Brep value))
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
            return new GH_Brep(m_value?.DuplicateBrep());
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value?.Transform(xform);
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Brep(GooCast.MorphBrep(m_value, xmorph));
        }
    }
}
