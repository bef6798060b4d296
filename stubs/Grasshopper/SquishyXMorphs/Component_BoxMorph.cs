// Stand-in for the box morph of Grasshopper's morph library, written from the plug-in's calls.
using System;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    public static class Component_BoxMorph
    {
        /// <summary>
        /// Takes a reference box onto a twisted box: a point's coordinates in the reference box,
        /// normalised 0..1 over its plane's intervals, are evaluated trilinearly in the twisted box.
        /// Points outside the reference box extrapolate.
        /// </summary>
        public class GH_BoxMorph : SpaceMorph
        {
            private readonly Box m_reference;
            private readonly GH_TwistedBox m_target;

            public GH_BoxMorph(Box reference, GH_TwistedBox target)
            {
                m_reference = reference;
                m_target = new GH_TwistedBox(target);
            }

            public override Point3d MorphPoint(Point3d point)
            {
                Plane plane = m_reference.Plane;
                Vector3d d = point - plane.Origin;
                double u = Normalise(m_reference.X, d * plane.XAxis);
                double v = Normalise(m_reference.Y, d * plane.YAxis);
                double w = Normalise(m_reference.Z, d * plane.ZAxis);
                return m_target.PointAt(u, v, w);
            }

            /// <summary>
            /// A flat interval (zero length) has no scale: every coordinate maps to 0 on it.
            /// </summary>
            private static double Normalise(Interval interval, double t)
            {
                if (Math.Abs(interval.Length) <= 0.0)
                {
                    return 0.0;
                }
                return (t - interval.T0) / interval.Length;
            }
        }
    }
}
