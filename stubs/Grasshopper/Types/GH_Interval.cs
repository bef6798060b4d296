// Stand-in for the Grasshopper host's domain goo, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>An interval; casts from "a To b" or "a,b" text and from a number n (0 To n).</summary>
    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval()
        {
        }

        public GH_Interval(Interval value)
            : base(value)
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
