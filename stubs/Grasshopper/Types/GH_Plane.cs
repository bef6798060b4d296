// Stand-in for the Grasshopper host's plane goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Plane; casts from "x,y,z" (world XY at that origin), "ox,oy,oz;xx,xy,xz;yx,yy,yz",
    /// points, and the planes of rectangles, circles, arcs and planar curves.
    /// </summary>
    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane()
        {
        }

        public GH_Plane(Plane value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Plane"; }
        }

        /// <summary>"O(x,y,z) Z(x,y,z)": origin and normal.</summary>
        public override string ToString()
        {
            Point3d o = m_value.Origin;
            Vector3d z = m_value.ZAxis;
            return "O(" + GooCast.Format(o.X) + "," + GooCast.Format(o.Y) + "," + GooCast.Format(o.Z) + ") Z(" +
                   GooCast.Format(z.X) + "," + GooCast.Format(z.Y) + "," + GooCast.Format(z.Z) + ")";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryPlane(source, out Plane value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        /// <summary>The box of the origin.</summary>
        public override BoundingBox Boundingbox
        {
            get { return new BoundingBox(m_value.Origin, m_value.Origin); }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Plane(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value.Transform(xform);
            return this;
        }

        /// <summary>The origin and the tips of the unit X and Y axes are morphed; the plane goes through them.</summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            Point3d o = xmorph.MorphPoint(m_value.Origin);
            Point3d x = xmorph.MorphPoint(m_value.Origin + m_value.XAxis);
            Point3d y = xmorph.MorphPoint(m_value.Origin + m_value.YAxis);
            var p = new Plane(o, x - o, y - o);
            if (!p.IsValid)
            {
                p = new Plane(o, m_value.XAxis, m_value.YAxis);
            }
            return new GH_Plane(p);
        }
    }
}
