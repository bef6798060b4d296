// Stand-in for the Grasshopper host's domain goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>An interval; casts from "a To b", "a,b" and a number n (0 To n).</summary>
    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval()
        {
        }

        public GH_Interval(Interval value)
            : base(value)
        {
        }

        public GH_Interval(GH_Interval other)
            : base(other)
        {
        }

        public override bool IsValid
        {
            get { return m_value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Domain"; }
        }

        public override string TypeDescription
        {
            get { return "A numeric domain between two values"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Interval(m_value);
        }

        public override string ToString()
        {
            return GooCast.Format(m_value);
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryInterval(source, out Interval value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
