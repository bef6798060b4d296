// Stands in for RhinoCommon's AreaMassProperties and VolumeMassProperties, which Rhino3dm lacks,
// written from the plug-in's calls (Compute for a closed planar curve, a brep or a mesh; Area,
// Volume, Centroid). Everything is numeric integration: a curve's area is Green's formula
// (half the vector area of the closed curve) by Gauss quadrature over its spans; a face's area is
// Gauss quadrature of |Su x Sv| over the spans of its surface when the face is untrimmed, and for a
// trimmed face Green's theorem in parameter space along its trim loops (the integrand integrated
// across u from the domain's start, then around the loops in v); volumes and centroids use the
// divergence theorem over the faces of a closed brep or the triangles of a closed mesh. Where a
// result cannot match Rhino exactly (the last digits of the quadrature, what counts as planar, the
// refusal of open breps and meshes for volumes), it gives the plainest honest result.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>Area of a closed planar curve, a brep or a mesh.</summary>
    public class AreaMassProperties
    {
        AreaMassProperties(double area)
        {
            Area = area;
        }

        /// <summary>The area.</summary>
        public double Area { get; }

        /// <summary>Area enclosed by a closed planar curve; null when it is open or not planar.</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null)
            {
                throw new ArgumentNullException(nameof(closedPlanarCurve));
            }
            Curve c = closedPlanarCurve;
            if (!c.IsValid || !c.IsClosed)
            {
                return null;
            }
            // Planar within a thousandth of the curve's size.
            double size = c.GetBoundingBox(false).Diagonal.Length;
            if (!c.IsPlanar(Math.Max(1e-3 * size, RhinoMath.ZeroTolerance)))
            {
                return null;
            }
            // Vector area: half the integral of P x dP around the curve (about a point near it).
            Point3d origin = c.PointAtStart;
            Vector3d sum = Vector3d.Zero;
            int spans = Math.Max(1, c.SpanCount);
            for (int k = 0; k < spans; k++)
            {
                Interval d = c.SpanCount > 0 ? c.SpanDomain(k) : c.Domain;
                const int pieces = 4;
                for (int q = 0; q < pieces; q++)
                {
                    double a = d.ParameterAt((double)q / pieces), b = d.ParameterAt((double)(q + 1) / pieces);
                    double half = 0.5 * (b - a), mid = 0.5 * (a + b);
                    for (int g = 0; g < CurveMeasure.GaussX.Length; g++)
                    {
                        Vector3d[] dv = c.DerivativeAt(mid + half * CurveMeasure.GaussX[g], 1);
                        if (dv == null || dv.Length < 2)
                        {
                            return null;
                        }
                        Vector3d p = new Vector3d(dv[0].X - origin.X, dv[0].Y - origin.Y, dv[0].Z - origin.Z);
                        sum += Vector3d.CrossProduct(p, dv[1]) * (CurveMeasure.GaussW[g] * half);
                    }
                }
            }
            return new AreaMassProperties(0.5 * sum.Length);
        }

        /// <summary>Sum of the areas of the brep's faces (each within its trims).</summary>
        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null)
            {
                throw new ArgumentNullException(nameof(brep));
            }
            if (brep.Faces.Count == 0)
            {
                return null;
            }
            double area = 0.0;
            foreach (BrepFace face in brep.Faces)
            {
                double[] a = FaceIntegral.Integrate(face, 1, (p, n) => new[] { n.Length });
                if (a == null)
                {
                    return null;
                }
                area += Math.Abs(a[0]);
            }
            return new AreaMassProperties(area);
        }

        /// <summary>Sum of the areas of the mesh's faces (quads as two triangles).</summary>
        public static AreaMassProperties Compute(Mesh mesh)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException(nameof(mesh));
            }
            if (!mesh.IsValid || mesh.Faces.Count == 0)
            {
                return null;
            }
            double area = 0.0;
            foreach (Point3d[] t in FaceIntegral.Triangles(mesh))
            {
                area += 0.5 * Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]).Length;
            }
            return new AreaMassProperties(area);
        }
    }

    /// <summary>Volume and centroid of a closed brep or a closed mesh.</summary>
    public class VolumeMassProperties
    {
        VolumeMassProperties(double volume, Point3d centroid)
        {
            Volume = volume;
            Centroid = centroid;
        }

        /// <summary>The volume.</summary>
        public double Volume { get; }

        /// <summary>The volume centroid in world coordinates.</summary>
        public Point3d Centroid { get; }

        /// <summary>Volume of a closed brep; null when it is not closed.</summary>
        public static VolumeMassProperties Compute(Brep brep)
        {
            if (brep == null)
            {
                throw new ArgumentNullException(nameof(brep));
            }
            if (brep.Faces.Count == 0 || !brep.IsSolid)
            {
                return null;
            }
            // Divergence theorem about the box centre: V = 1/3 of the flux of (P - c), and the first
            // moments are the fluxes of (x^2/2, 0, 0), (0, y^2/2, 0), (0, 0, z^2/2).
            Point3d c = brep.GetBoundingBox(false).Center;
            var sum = new double[4];
            foreach (BrepFace face in brep.Faces)
            {
                double sign = face.OrientationIsReversed ? -1.0 : 1.0;
                double[] f = FaceIntegral.Integrate(face, 4, (p, n) =>
                {
                    Vector3d r = p - c;
                    return new[]
                    {
                        sign * (r * n) / 3.0,
                        sign * 0.5 * r.X * r.X * n.X,
                        sign * 0.5 * r.Y * r.Y * n.Y,
                        sign * 0.5 * r.Z * r.Z * n.Z,
                    };
                });
                if (f == null)
                {
                    return null;
                }
                for (int k = 0; k < 4; k++)
                {
                    sum[k] += f[k];
                }
            }
            return Result(sum, c);
        }

        /// <summary>Volume of a closed mesh; null when it is not closed.</summary>
        public static VolumeMassProperties Compute(Mesh mesh)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException(nameof(mesh));
            }
            if (!mesh.IsValid || mesh.Faces.Count == 0 || !mesh.IsClosed)
            {
                return null;
            }
            // Signed tetrahedra from the box centre to each triangle.
            Point3d c = mesh.GetBoundingBox(false).Center;
            var sum = new double[4];
            foreach (Point3d[] t in FaceIntegral.Triangles(mesh))
            {
                Vector3d a = t[0] - c, b = t[1] - c, d = t[2] - c;
                double v = a * Vector3d.CrossProduct(b, d) / 6.0;
                sum[0] += v;
                sum[1] += v * (a.X + b.X + d.X) / 4.0;
                sum[2] += v * (a.Y + b.Y + d.Y) / 4.0;
                sum[3] += v * (a.Z + b.Z + d.Z) / 4.0;
            }
            return Result(sum, c);
        }

        static VolumeMassProperties Result(double[] sum, Point3d c)
        {
            double volume = sum[0];
            if (!(Math.Abs(volume) > 0.0) || double.IsNaN(volume) || double.IsInfinity(volume))
            {
                return null;
            }
            // Inward-facing normals make every sum negative; the ratios stay right.
            var centroid = new Point3d(c.X + sum[1] / volume, c.Y + sum[2] / volume, c.Z + sum[3] / volume);
            return new VolumeMassProperties(Math.Abs(volume), centroid);
        }
    }

    /// <summary>Integrals over brep faces (in parameter space, integrand given Su x Sv) and mesh triangles.</summary>
    internal static class FaceIntegral
    {
        /// <summary>The integral of g(P, Su x Sv) du dv over the face's region of its parameter space.</summary>
        internal static double[] Integrate(BrepFace face, int dim, Func<Point3d, Vector3d, double[]> g)
        {
            if (face == null)
            {
                return null;
            }
            return Untrimmed(face) ? OverDomain(face, dim, g) : AroundLoops(face, dim, g);
        }

        /// <summary>One loop whose trims all lie on the sides of the domain: the whole surface.</summary>
        static bool Untrimmed(BrepFace face)
        {
            if (face.Loops.Count != 1)
            {
                return false;
            }
            foreach (BrepTrim trim in face.OuterLoop.Trims)
            {
                IsoStatus s = trim.IsoStatus;
                if (s != IsoStatus.West && s != IsoStatus.East && s != IsoStatus.South && s != IsoStatus.North)
                {
                    return false;
                }
            }
            return true;
        }

        static bool Evaluate(Surface s, double u, double v, out Point3d p, out Vector3d n)
        {
            Vector3d[] d;
            n = Vector3d.Zero;
            if (!s.Evaluate(u, v, 1, out p, out d) || d == null || d.Length < 2)
            {
                return false;
            }
            n = Vector3d.CrossProduct(d[0], d[1]);
            return true;
        }

        /// <summary>Tensor Gauss quadrature over every span of the domain.</summary>
        static double[] OverDomain(BrepFace face, int dim, Func<Point3d, Vector3d, double[]> g)
        {
            double[] su = SurfaceWork.Spans(face, 0), sv = SurfaceWork.Spans(face, 1);
            double[] x = CurveMeasure.GaussX, w = CurveMeasure.GaussW;
            var sum = new double[dim];
            for (int i = 0; i + 1 < su.Length; i++)
            {
                double hu = 0.5 * (su[i + 1] - su[i]), mu = 0.5 * (su[i + 1] + su[i]);
                if (hu <= 0.0)
                {
                    continue;
                }
                for (int j = 0; j + 1 < sv.Length; j++)
                {
                    double hv = 0.5 * (sv[j + 1] - sv[j]), mv = 0.5 * (sv[j + 1] + sv[j]);
                    if (hv <= 0.0)
                    {
                        continue;
                    }
                    for (int a = 0; a < x.Length; a++)
                    {
                        for (int b = 0; b < x.Length; b++)
                        {
                            Point3d p;
                            Vector3d n;
                            if (!Evaluate(face, mu + hu * x[a], mv + hv * x[b], out p, out n))
                            {
                                return null;
                            }
                            double[] f = g(p, n);
                            double weight = w[a] * w[b] * hu * hv;
                            for (int k = 0; k < dim; k++)
                            {
                                sum[k] += weight * f[k];
                            }
                        }
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Green's theorem in parameter space: the integral over the trimmed region equals the sum
        /// over the trim loops of G dv, where G(u, v) integrates the integrand across u from the
        /// domain's start. Outer loops run counterclockwise and inner ones clockwise; should the
        /// region come out negative, every result is turned.
        /// </summary>
        static double[] AroundLoops(BrepFace face, int dim, Func<Point3d, Vector3d, double[]> g)
        {
            double[] su = SurfaceWork.Spans(face, 0);
            double u0 = face.Domain(0).T0;
            double[] x = CurveMeasure.GaussX, w = CurveMeasure.GaussW;
            var sum = new double[dim];
            double region = 0.0;
            foreach (BrepLoop loop in face.Loops)
            {
                foreach (BrepTrim trim in loop.Trims)
                {
                    int spans = Math.Max(1, trim.SpanCount);
                    for (int k = 0; k < spans; k++)
                    {
                        Interval d = trim.SpanCount > 0 ? trim.SpanDomain(k) : trim.Domain;
                        const int pieces = 2;
                        for (int q = 0; q < pieces; q++)
                        {
                            double a = d.ParameterAt((double)q / pieces), b = d.ParameterAt((double)(q + 1) / pieces);
                            double half = 0.5 * (b - a), mid = 0.5 * (a + b);
                            for (int e = 0; e < x.Length; e++)
                            {
                                Vector3d[] dt = trim.DerivativeAt(mid + half * x[e], 1);
                                if (dt == null || dt.Length < 2)
                                {
                                    return null;
                                }
                                double dv = dt[1].Y * w[e] * half;
                                if (dv == 0.0)
                                {
                                    continue;
                                }
                                double u = dt[0].X, v = dt[0].Y;
                                region += (u - u0) * dv;
                                double[] across = Across(face, su, u0, u, v, dim, g);
                                if (across == null)
                                {
                                    return null;
                                }
                                for (int c = 0; c < dim; c++)
                                {
                                    sum[c] += across[c] * dv;
                                }
                            }
                        }
                    }
                }
            }
            if (region < 0.0)
            {
                for (int c = 0; c < dim; c++)
                {
                    sum[c] = -sum[c];
                }
            }
            return sum;
        }

        /// <summary>The integral of the integrand along u from u0 to u at fixed v (Gauss per span).</summary>
        static double[] Across(BrepFace face, double[] spans, double u0, double u, double v, int dim, Func<Point3d, Vector3d, double[]> g)
        {
            var sum = new double[dim];
            double[] x = CurveMeasure.GaussX, w = CurveMeasure.GaussW;
            for (int i = 0; i + 1 < spans.Length; i++)
            {
                double a = Math.Max(u0, spans[i]), b = Math.Min(u, spans[i + 1]);
                if (b <= a)
                {
                    continue;
                }
                double half = 0.5 * (b - a), mid = 0.5 * (a + b);
                for (int e = 0; e < x.Length; e++)
                {
                    Point3d p;
                    Vector3d n;
                    if (!Evaluate(face, mid + half * x[e], v, out p, out n))
                    {
                        return null;
                    }
                    double[] f = g(p, n);
                    for (int c = 0; c < dim; c++)
                    {
                        sum[c] += w[e] * half * f[c];
                    }
                }
            }
            return sum;
        }

        /// <summary>The mesh's faces as triangles (a quad as ABC and ACD).</summary>
        internal static IEnumerable<Point3d[]> Triangles(Mesh mesh)
        {
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                MeshFace f = mesh.Faces[i];
                Point3d a = mesh.Vertices[f.A], b = mesh.Vertices[f.B], c = mesh.Vertices[f.C];
                yield return new[] { a, b, c };
                if (f.IsQuad)
                {
                    yield return new[] { a, c, (Point3d)mesh.Vertices[f.D] };
                }
            }
        }
    }
}
