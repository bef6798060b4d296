// Stands in for RhinoCommon's Intersection.CurvePlane and its CurveIntersections result, which
// Rhino3dm lacks, written from the plug-in's calls. The plane is taken as infinite; crossings are
// found from sign changes of the signed distance over samples of every span, refined by Newton
// steps, touches from the extremes of that distance, and a stretch lying within the tolerance of
// the plane is one overlap event. Where a result cannot match Rhino exactly (where an overlap is
// said to begin and end, which of two nearly coincident hits is kept) it gives the plainest honest
// result.
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

/// <summary>
/// The static member as an extension member. The class is in the global namespace so that, like the
/// real static member, it is found wherever Intersection is, also in files that name
/// Rhino.Geometry.Intersect in full instead of importing it.
/// </summary>
public static class CurvePlaneIntersection
{
    extension(Intersection)
    {
        /// <summary>
        /// Intersections of a curve with an infinite plane, ordered along the curve; null when
        /// there are none.
        /// </summary>
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            if (!CurveMeasure.Usable(curve) || !plane.IsValid)
                return null;
            if (!(tolerance > 0.0))
                tolerance = RhinoMath.ZeroTolerance;
            var events = new CurvePlaneSolver(curve, plane, tolerance).Solve();
            return events.Count == 0 ? null : new CurveIntersections(events);
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    /// <summary>The ordered events of a curve intersection.</summary>
    public class CurveIntersections
    {
        readonly List<IntersectionEvent> events;

        internal CurveIntersections(List<IntersectionEvent> events)
        {
            this.events = events;
        }

        public int Count => events.Count;

        public IntersectionEvent this[int index] => events[index];
    }

    /// <summary>
    /// Builds IntersectionEvents. Rhino3dm's IntersectionEvent has a public constructor but no way to
    /// set its values, and nothing in Rhino3dm returns one, so its private fields are filled by
    /// reflection (the only way to hand back the event type the plug-in reads). Field meanings were
    /// read off by setting each field and reading the public properties back: m_type 3 = a point on
    /// a curve/surface pair, 4 = an overlap; m_A0/m_A1 = PointA/PointA2, m_B0/m_B1 = PointB/PointB2,
    /// m_a0/m_a1 = ParameterA/OverlapA, m_b0..m_b3 = ParameterB and the surface (here plane) parameters.
    /// </summary>
    internal static class IntersectionEvents
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        static void Set(IntersectionEvent e, string field, object value)
        {
            var f = typeof(IntersectionEvent).GetField(field, Flags);
            if (f == null)
                throw new MissingFieldException(nameof(IntersectionEvent), field);
            f.SetValue(e, value);
        }

        /// <summary>A curve/plane point event at curve parameter t.</summary>
        internal static IntersectionEvent CurvePlanePoint(Curve curve, Plane plane, double t)
        {
            Point3d a = curve.PointAt(t);
            double u, v;
            plane.ClosestParameter(a, out u, out v);
            Point3d b = plane.PointAt(u, v);
            var e = new IntersectionEvent();
            Set(e, "m_type", 3);
            Set(e, "m_A0", a);
            Set(e, "m_A1", a);
            Set(e, "m_B0", b);
            Set(e, "m_B1", b);
            Set(e, "m_a0", t);
            Set(e, "m_a1", t);
            Set(e, "m_b0", u);
            Set(e, "m_b1", v);
            Set(e, "m_b2", u);
            Set(e, "m_b3", v);
            return e;
        }

        /// <summary>A curve/plane overlap event over curve parameters t0..t1.</summary>
        internal static IntersectionEvent CurvePlaneOverlap(Curve curve, Plane plane, double t0, double t1)
        {
            Point3d a0 = curve.PointAt(t0), a1 = curve.PointAt(t1);
            double u0, v0, u1, v1;
            plane.ClosestParameter(a0, out u0, out v0);
            plane.ClosestParameter(a1, out u1, out v1);
            var e = new IntersectionEvent();
            Set(e, "m_type", 4);
            Set(e, "m_A0", a0);
            Set(e, "m_A1", a1);
            Set(e, "m_B0", plane.PointAt(u0, v0));
            Set(e, "m_B1", plane.PointAt(u1, v1));
            Set(e, "m_a0", t0);
            Set(e, "m_a1", t1);
            // Read back by SurfaceOverlapParameter as the u interval (b0, b1) and v interval (b2, b3).
            Set(e, "m_b0", u0);
            Set(e, "m_b1", u1);
            Set(e, "m_b2", v0);
            Set(e, "m_b3", v1);
            return e;
        }
    }

    internal sealed class CurvePlaneSolver
    {
        readonly Curve curve;
        readonly Plane plane;
        readonly Vector3d normal;
        readonly double tol;

        internal CurvePlaneSolver(Curve curve, Plane plane, double tolerance)
        {
            this.curve = curve;
            this.plane = plane;
            normal = plane.ZAxis;
            normal.Unitize();
            tol = tolerance;
        }

        /// <summary>Signed distance from the plane at t.</summary>
        double F(double t) => (curve.PointAt(t) - plane.Origin) * normal;

        /// <summary>Its derivative at t.</summary>
        double G(double t) => CurveMeasure.Derivative(curve, t) * normal;

        struct Hit
        {
            internal double T0, T1;
            internal bool Overlap;
        }

        internal List<IntersectionEvent> Solve()
        {
            int per = Math.Max(8, 2 * curve.Degree + 4);
            if (curve.SpanCount <= 1)
                per = 32;
            var ts = CurveMeasure.SampleParameters(curve, per);
            int n = ts.Count;
            var f = new double[n];
            for (int i = 0; i < n; i++)
                f[i] = F(ts[i]);

            var hits = new List<Hit>();

            // Overlaps: runs of samples within tolerance whose stretch stays within it throughout.
            var inOverlap = new bool[n];
            int s0 = 0;
            while (s0 < n)
            {
                if (Math.Abs(f[s0]) > tol)
                {
                    s0++;
                    continue;
                }
                int s1 = s0;
                while (s1 + 1 < n && Math.Abs(f[s1 + 1]) <= tol && StaysWithin(ts[s1], ts[s1 + 1]))
                    s1++;
                if (s1 > s0)
                {
                    double a = s0 > 0 ? Boundary(ts[s0 - 1], ts[s0]) : ts[s0];
                    double b = s1 + 1 < n ? Boundary(ts[s1 + 1], ts[s1]) : ts[s1];
                    // Measured along the curve: a closed curve lying in the plane ends where it starts.
                    if (CurveMeasure.Length(curve, a, b) > 10.0 * tol)
                    {
                        hits.Add(new Hit { T0 = a, T1 = b, Overlap = true });
                        for (int k = s0; k <= s1; k++)
                            inOverlap[k] = true;
                    }
                }
                s0 = s1 + 1;
            }

            // Crossings and touches between consecutive samples outside the overlaps.
            var nearHit = new bool[n];
            for (int i = 0; i + 1 < n; i++)
            {
                if (inOverlap[i] && inOverlap[i + 1])
                    continue;
                int before = hits.Count;
                double a = ts[i], b = ts[i + 1];
                double fa = f[i], fb = f[i + 1];
                double ga = G(a + 1e-12 * (b - a)), gb = G(b - 1e-12 * (b - a));
                if (ga * gb < 0.0)
                {
                    // The distance turns inside: look on either side of the turn.
                    double m = Turn(a, b, ga);
                    double fm = F(m);
                    AddCrossing(hits, a, m, fa, fm);
                    AddCrossing(hits, m, b, fm, fb);
                    if (Math.Abs(fm) <= tol && fa * fm > 0.0 && fm * fb > 0.0)
                        hits.Add(new Hit { T0 = m, T1 = m });
                }
                else
                {
                    AddCrossing(hits, a, b, fa, fb);
                }
                if (hits.Count > before)
                {
                    nearHit[i] = true;
                    nearHit[i + 1] = true;
                }
            }

            // Samples (span ends, kinks, curve ends) that touch the plane without crossing it.
            for (int i = 0; i < n; i++)
            {
                if (inOverlap[i] || nearHit[i] || Math.Abs(f[i]) > tol)
                    continue;
                bool lowest = (i == 0 || Math.Abs(f[i]) <= Math.Abs(f[i - 1])) && (i == n - 1 || Math.Abs(f[i]) <= Math.Abs(f[i + 1]));
                if (lowest)
                    hits.Add(new Hit { T0 = ts[i], T1 = ts[i] });
            }

            return Events(hits);
        }

        bool StaysWithin(double a, double b)
        {
            for (int j = 1; j < 4; j++)
            {
                if (Math.Abs(F(a + (b - a) * j / 4.0)) > tol)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Where an overlap starts between a sample outside it (off) and one inside (on): where the
        /// curve reaches the plane, else where |F| comes within tolerance.
        /// </summary>
        double Boundary(double off, double on)
        {
            // A vertex on the plane, or a crossing, rather than a point a tolerance short of it.
            double fOff = F(off), fOn = F(on);
            if (fOn == 0.0)
                return on;
            if (fOff * fOn < 0.0)
            {
                for (int iter = 0; iter < 60; iter++)
                {
                    double m = 0.5 * (off + on);
                    if (F(m) * fOff > 0.0)
                        off = m;
                    else
                        on = m;
                }
                return on;
            }
            for (int iter = 0; iter < 60; iter++)
            {
                double m = 0.5 * (off + on);
                if (Math.Abs(F(m)) <= tol)
                    on = m;
                else
                    off = m;
            }
            return on;
        }

        /// <summary>Where the derivative of the distance changes sign between a and b.</summary>
        double Turn(double a, double b, double ga)
        {
            for (int iter = 0; iter < 60; iter++)
            {
                double m = 0.5 * (a + b);
                double gm = G(m);
                if (gm * ga > 0.0)
                {
                    a = m;
                    ga = gm;
                }
                else
                {
                    b = m;
                }
            }
            return 0.5 * (a + b);
        }

        void AddCrossing(List<Hit> hits, double a, double b, double fa, double fb)
        {
            if (fa == 0.0)
            {
                hits.Add(new Hit { T0 = a, T1 = a });
                return;
            }
            if (fb == 0.0)
            {
                hits.Add(new Hit { T0 = b, T1 = b });
                return;
            }
            if (fa * fb > 0.0)
                return;
            // Newton steps on F kept inside the bracket by bisection.
            double lo = a, hi = b, flo = fa;
            double t = a + (b - a) * fa / (fa - fb);
            for (int iter = 0; iter < 100; iter++)
            {
                double ft = F(t);
                if (ft == 0.0)
                    break;
                if (ft * flo > 0.0)
                {
                    lo = t;
                    flo = ft;
                }
                else
                {
                    hi = t;
                }
                double g = G(t);
                double next = g != 0.0 ? t - ft / g : double.NaN;
                if (Math.Abs(next - t) <= 1e-15 * (Math.Abs(t) + 1.0))
                {
                    t = next;
                    break;
                }
                if (!(next > lo && next < hi))
                    next = 0.5 * (lo + hi);
                if (!(hi - lo > 1e-15 * (Math.Abs(t) + 1.0)))
                    break;
                t = next;
            }
            hits.Add(new Hit { T0 = t, T1 = t });
        }

        /// <summary>Sorts the hits, drops points inside overlaps and points that repeat one another.</summary>
        List<IntersectionEvent> Events(List<Hit> hits)
        {
            hits.Sort((x, y) => x.T0.CompareTo(y.T0));
            var kept = new List<Hit>();
            foreach (var h in hits)
            {
                if (!h.Overlap)
                {
                    bool covered = false;
                    foreach (var o in hits)
                    {
                        if (o.Overlap && h.T0 >= o.T0 && h.T0 <= o.T1)
                            covered = true;
                    }
                    if (covered)
                        continue;
                    // The same hit found twice (from both sides of a sample, or as a crossing and
                    // a touch) lies within tolerance of the last one, and barely further along.
                    if (kept.Count > 0 && !kept[kept.Count - 1].Overlap)
                    {
                        double prev = kept[kept.Count - 1].T0;
                        if (curve.PointAt(prev).DistanceTo(curve.PointAt(h.T0)) <= tol && CurveMeasure.Length(curve, prev, h.T0) <= 2.0 * tol)
                            continue;
                    }
                }
                kept.Add(h);
            }
            // On a closed curve a hit at the end is the hit at the start again.
            if (curve.IsClosed && kept.Count > 1)
            {
                Hit first = kept[0], last = kept[kept.Count - 1];
                if (!first.Overlap && !last.Overlap && curve.PointAt(first.T0).DistanceTo(curve.PointAt(last.T0)) <= tol)
                    kept.RemoveAt(kept.Count - 1);
            }
            var events = new List<IntersectionEvent>();
            foreach (var h in kept)
            {
                events.Add(h.Overlap
                    ? IntersectionEvents.CurvePlaneOverlap(curve, plane, h.T0, h.T1)
                    : IntersectionEvents.CurvePlanePoint(curve, plane, h.T0));
            }
            return events;
        }
    }
}
