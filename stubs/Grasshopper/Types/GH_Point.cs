// Stand-in for the Grasshopper host's point goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A Point3d; casts from "x,y,z", vectors, a plane's origin.</summary>
    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point()
        {
        }

        public GH_Point(Point3d value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Point"; }
        }

        public override string ToString()
        {
            return GooCast.Format(m_value);
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryPoint(source, out Point3d value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        public override BoundingBox Boundingbox
        {
            get { return new BoundingBox(m_value, m_value); }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Point(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value = xform * m_value;
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Point(xmorph.MorphPoint(m_value));
        }
    }
}
