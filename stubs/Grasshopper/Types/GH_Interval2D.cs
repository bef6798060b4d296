// Stand-in for the Grasshopper host's two-dimensional domain goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A UVInterval; casts from "u0,u1,v0,v1" (also "u0 To u1, v0 To v1") text, an interval, a
    /// number n (0 To n both ways), a surface's domains.
    /// </summary>
    public class GH_Interval2D : GH_Goo<UVInterval>
    {
        public GH_Interval2D()
        {
        }

        public override bool IsValid
        {
            get { return m_value.U.IsValid && m_value.V.IsValid; }
        }

        public override string TypeName
        {
            get { return "Domain²"; }
        }

        /// <summary>"U(u0 To u1) V(v0 To v1)".</summary>
        public override string ToString()
        {
            return "U(" + GooCast.Format(m_value.U) + ") V(" + GooCast.Format(m_value.V) + ")";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryUVInterval(source, out UVInterval value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
