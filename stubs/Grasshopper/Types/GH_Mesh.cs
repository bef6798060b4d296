// Stand-in for the Grasshopper host's mesh goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A Mesh; casts from meshes only. A morph moves every vertex.</summary>
    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh()
        {
        }

        public GH_Mesh(Mesh value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null && m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Mesh"; }
        }

        /// <summary>"Mesh (V:vertices F:faces)".</summary>
        public override string ToString()
        {
            if (m_value == null)
            {
                return "Null Mesh";
            }
            return "Mesh (V:" + m_value.Vertices.Count + " F:" + m_value.Faces.Count + ")";
        }

        public override bool CastFrom(object source)
        {
            // Only a Mesh casts here, and a Brep or surface fails; Grasshopper's own mesh goo
            // meshes a Brep handed to it instead.
            if (!GooCast.TryMesh(source, out Mesh value))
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
            return new GH_Mesh(m_value?.DuplicateMesh());
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value?.Transform(xform);
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Mesh(GooCast.MorphMesh(m_value, xmorph));
        }
    }
}
