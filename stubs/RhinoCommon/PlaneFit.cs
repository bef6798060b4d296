// Stands in for RhinoCommon's Plane.FitPlaneToPoints, which Rhino3dm lacks, written from the
// plug-in's calls: a least-squares plane through the centroid whose normal is the direction of
// least spread of the points. Where a result cannot match Rhino exactly (which way the axes point)
// it gives the plainest honest result: X along the greatest spread, the normal turned towards +Z
// (else +Y, else +X), Y completing a right-handed frame.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

/// <summary>
/// The static member as an extension member. The class is in the global namespace so that, like the
/// real static member, it is found wherever Plane is, also in files that name Rhino.Geometry in full.
/// </summary>
public static class PlaneFit
{
    extension(Plane)
    {
        /// <summary>
        /// Least-squares plane through the points: Success, Inconclusive when the points are
        /// collinear (a plane through their line) or all coincide (a plane through the point),
        /// Failure when there are none.
        /// </summary>
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            plane = Plane.Unset;
            if (points == null)
                return PlaneFitResult.Failure;
            var pts = new List<Point3d>();
            foreach (var p in points)
            {
                if (p.IsValid)
                    pts.Add(p);
            }
            if (pts.Count == 0)
                return PlaneFitResult.Failure;

            double cx = 0, cy = 0, cz = 0;
            foreach (var p in pts)
            {
                cx += p.X;
                cy += p.Y;
                cz += p.Z;
            }
            var centre = new Point3d(cx / pts.Count, cy / pts.Count, cz / pts.Count);

            var m = new double[3, 3];
            foreach (var p in pts)
            {
                double[] d = { p.X - centre.X, p.Y - centre.Y, p.Z - centre.Z };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] += d[i] * d[j];
                }
            }

            double[] values;
            Vector3d[] vectors;
            SymmetricEigen(m, out values, out vectors);
            // values[0] >= values[1] >= values[2]
            double spread = Math.Sqrt(Math.Max(values[0], 0.0));
            double scale = Math.Max(spread, 1.0) * 1e-12;
            if (spread <= scale)
            {
                // Every point coincides: any plane through it fits; the world-aligned one is taken.
                plane = new Plane(centre, Vector3d.XAxis, Vector3d.YAxis);
                return PlaneFitResult.Inconclusive;
            }

            Vector3d x = vectors[0];
            Vector3d z = vectors[2];
            bool collinear = Math.Sqrt(Math.Max(values[1], 0.0)) <= 1e-9 * spread;
            if (collinear)
            {
                // Any plane through the line fits; take the one whose normal is nearest +Z.
                z = Vector3d.ZAxis - (Vector3d.ZAxis * x) * x;
                if (!z.Unitize())
                    z = new Plane(centre, x).XAxis;
            }
            if (z.Z < 0.0 || (z.Z == 0.0 && (z.Y < 0.0 || (z.Y == 0.0 && z.X < 0.0))))
                z = -z;
            Vector3d y = Vector3d.CrossProduct(z, x);
            y.Unitize();
            x = Vector3d.CrossProduct(y, z);
            x.Unitize();
            plane = new Plane(centre, x, y);
            return collinear ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
        }
    }

    /// <summary>Eigenvalues (descending) and unit eigenvectors of a symmetric 3x3 matrix (Jacobi).</summary>
    static void SymmetricEigen(double[,] input, out double[] values, out Vector3d[] vectors)
    {
        var a = (double[,])input.Clone();
        var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        for (int sweep = 0; sweep < 64; sweep++)
        {
            double off = a[0, 1] * a[0, 1] + a[0, 2] * a[0, 2] + a[1, 2] * a[1, 2];
            double diag = a[0, 0] * a[0, 0] + a[1, 1] * a[1, 1] + a[2, 2] * a[2, 2];
            if (off <= 1e-30 * diag || off == 0.0)
                break;
            for (int p = 0; p < 2; p++)
            {
                for (int q = p + 1; q < 3; q++)
                {
                    if (a[p, q] == 0.0)
                        continue;
                    double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
                    double t = Math.Sign(theta == 0.0 ? 1.0 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
                    double c = 1.0 / Math.Sqrt(t * t + 1.0), s = t * c;
                    for (int k = 0; k < 3; k++)
                    {
                        double akp = a[k, p], akq = a[k, q];
                        a[k, p] = c * akp - s * akq;
                        a[k, q] = s * akp + c * akq;
                    }
                    for (int k = 0; k < 3; k++)
                    {
                        double apk = a[p, k], aqk = a[q, k];
                        a[p, k] = c * apk - s * aqk;
                        a[q, k] = s * apk + c * aqk;
                    }
                    for (int k = 0; k < 3; k++)
                    {
                        double vkp = v[k, p], vkq = v[k, q];
                        v[k, p] = c * vkp - s * vkq;
                        v[k, q] = s * vkp + c * vkq;
                    }
                }
            }
        }
        var order = new[] { 0, 1, 2 };
        Array.Sort(order, (i, j) => a[j, j].CompareTo(a[i, i]));
        values = new double[3];
        vectors = new Vector3d[3];
        for (int i = 0; i < 3; i++)
        {
            int k = order[i];
            values[i] = a[k, k];
            var e = new Vector3d(v[0, k], v[1, k], v[2, k]);
            e.Unitize();
            vectors[i] = e;
        }
    }
}
