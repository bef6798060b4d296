// Stand-in for the Grasshopper host's vector goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Vector3d; casts from "x,y,z", points, a line's direction, a plane's normal. Transforms
    /// move it without translation; a morph leaves it as it is.
    /// </summary>
    public class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector()
        {
        }

        public GH_Vector(Vector3d value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Vector"; }
        }

        public override string ToString()
        {
            return GooCast.Format(m_value);
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryVector(source, out Vector3d value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        /// <summary>The box from the world origin to the vector's tip.</summary>
        public override BoundingBox Boundingbox
        {
            get { return new BoundingBox(new[] { Point3d.Origin, new Point3d(m_value) }); }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Vector(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value = xform * m_value;
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Vector(m_value);
        }
    }
}
