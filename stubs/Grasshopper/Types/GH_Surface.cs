// Stand-in for the Grasshopper host's surface goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A surface held, as the host holds it, as a Brep of one face (trimmed or not). Casts from
    /// surfaces and one-face Breps; CastTo a Surface gives a copy of the face's untrimmed surface,
    /// CastTo a Brep a copy of the Brep. A morph rebuilds the face from its morphed untrimmed
    /// surface (trims are not kept).
    /// </summary>
    public class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface()
        {
        }

        public GH_Surface(Brep value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null && m_value.IsValid && m_value.Faces.Count == 1; }
        }

        public override string TypeName
        {
            get { return "Surface"; }
        }

        /// <summary>"Untrimmed Surface" or "Trimmed Surface".</summary>
        public override string ToString()
        {
            if (m_value == null)
            {
                return "Null Surface";
            }
            return m_value.IsSurface ? "Untrimmed Surface" : "Trimmed Surface";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TrySurfaceBrep(source, out Brep value))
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
            return new GH_Surface(m_value?.DuplicateBrep());
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value?.Transform(xform);
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Surface(GooCast.MorphBrep(m_value, xmorph));
        }
    }
}
