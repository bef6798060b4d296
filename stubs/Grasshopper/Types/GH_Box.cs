// Stand-in for the Grasshopper host's box goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Box; casts from Breps (or extrusions) that are boxes. A transform that does not keep
    /// right angles, and a morph, give a Brep goo.
    /// </summary>
    public class GH_Box : GH_GeometricGoo<Box>
    {
        public GH_Box()
        {
        }

        public GH_Box(Box value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Box"; }
        }

        /// <summary>"Box (X x Y x Z)": its three sizes.</summary>
        public override string ToString()
        {
            return "Box (" + GooCast.Format(m_value.X.Length) + " x " + GooCast.Format(m_value.Y.Length) + " x " +
                   GooCast.Format(m_value.Z.Length) + ")";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryBox(source, out Box value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        public override BoundingBox Boundingbox
        {
            get { return m_value.BoundingBox; }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Box(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (GooCast.KeepsFrame(xform, m_value.Plane, true, false, out Plane moved))
            {
                Point3d[] corners = m_value.GetCorners();
                for (int i = 0; i < corners.Length; i++)
                {
                    corners[i] = xform * corners[i];
                }
                m_value = new Box(moved, corners);
                return this;
            }
            Brep brep = m_value.ToBrep();
            brep.Transform(xform);
            return new GH_Brep(brep);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Brep(GooCast.MorphBrep(m_value.ToBrep(), xmorph));
        }
    }
}
