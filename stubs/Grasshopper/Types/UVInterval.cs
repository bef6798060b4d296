// Stand-in for the Grasshopper host's two-dimensional domain value, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A pair of intervals, U and V.</summary>
    public struct UVInterval
    {
        private readonly Interval u;
        private readonly Interval v;

        public UVInterval(Interval u, Interval v)
        {
            this.u = u;
            this.v = v;
        }

        public Interval U
        {
            get { return u; }
        }

        public Interval V
        {
            get { return v; }
        }

        public double U0
        {
            get { return u.T0; }
        }

        public double U1
        {
            get { return u.T1; }
        }

        public double V0
        {
            get { return v.T0; }
        }

        public double V1
        {
            get { return v.T1; }
        }
    }
}
