// Stand-in for the Grasshopper host's rectangle goo, written from the plug-in's calls.
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A Rectangle3d; casts from rectangles and from closed four-sided curves with right angles.
    /// A transform that does not keep right angles, and a morph, give a curve goo.
    /// </summary>
    public class GH_Rectangle : GH_GeometricGoo<Rectangle3d>
    {
        public GH_Rectangle()
        {
        }

        public GH_Rectangle(Rectangle3d value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Rectangle"; }
        }

        /// <summary>"Rectangle (W x H)".</summary>
        public override string ToString()
        {
            return "Rectangle (" + GooCast.Format(m_value.Width) + " x " + GooCast.Format(m_value.Height) + ")";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryRectangle(source, out Rectangle3d value))
            {
                return false;
            }
            m_value = value;
            return true;
        }

        private Point3d[] Corners()
        {
            return new[] { m_value.Corner(0), m_value.Corner(1), m_value.Corner(2), m_value.Corner(3) };
        }

        public override BoundingBox Boundingbox
        {
            get { return m_value.BoundingBox; }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Rectangle(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            Plane plane = m_value.Plane;
            if (GooCast.KeepsFrame(xform, plane, false, false, out Plane moved))
            {
                double sx = (xform * plane.XAxis).Length;
                double sy = (xform * plane.YAxis).Length;
                Interval x = m_value.X;
                Interval y = m_value.Y;
                m_value = new Rectangle3d(moved, new Interval(x.T0 * sx, x.T1 * sx), new Interval(y.T0 * sy, y.T1 * sy));
                return this;
            }
            var curve = new PolylineCurve(m_value.ToPolyline());
            curve.Transform(xform);
            return new GH_Curve(curve);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            Point3d[] corners = Corners().Select(xmorph.MorphPoint).ToArray();
            return new GH_Curve(new PolylineCurve(new[] { corners[0], corners[1], corners[2], corners[3], corners[0] }));
        }
    }
}
