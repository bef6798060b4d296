// Stand-in for the Grasshopper host's line goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A Line; casts from lines and linear curves.</summary>
    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line()
        {
        }

        public GH_Line(Line value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Line"; }
        }

        public override string ToString()
        {
            return "Line (L:" + GooCast.Format(m_value.Length) + ")";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryLine(source, out Line value))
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
            return new GH_Line(m_value);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            m_value = new Line(xform * m_value.From, xform * m_value.To);
            return this;
        }

        /// <summary>Both end points are morphed (a line's two control points).</summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_Line(new Line(xmorph.MorphPoint(m_value.From), xmorph.MorphPoint(m_value.To)));
        }
    }
}
