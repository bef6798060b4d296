/*
 * Builds a net of wave-shaped curves on a surface from a grid of points in the unit parameter
 * square. The grid rows are paired into zigzag point lists, and each list is interpolated into a
 * cubic curve. Waves from the forward and the reversed point list are interleaved so neighbouring
 * waves share a grid row. Each wave is then trimmed at both ends, stretched in Y, resampled,
 * sorted by Y and clamped into the unit square. The samples' X and Y are read as surface
 * parameters u and v and interpolated into curves on the surface, which are the single output
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Grasshopper component taking a surface, two counts and a flip flag and returning a list of
    /// curves; all geometry work happens in SolveInstance.
    /// </summary>
    public class NetOnSurface : GH_Component
    {
        public NetOnSurface() : base("Net On Surface", "NetSrf", "Create a net of interpolated curves on a surface.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to apply net on", GH_ParamAccess.item);
            // Count U is rounded down to an even number in SolveInstance, and one wave is made per
            // unit of the rounded count, so the default 10 gives ten curves.
            pManager.AddIntegerParameter("Count U", "U", "Number of net curves in the {u} direction", GH_ParamAccess.item, 10);
            // Count V, kept as vd, sets the grid's density along v (2·V+6 intervals), the Y
            // stretch factor and the number of samples per wave.
            pManager.AddIntegerParameter("Count V", "V", "Number of net waves in the {v} direction", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Flip", "F", "Flip direction of net curves along surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Net curves on surface", GH_ParamAccess.list);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfNetSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("B1CCE1AD-F2B8-4399-A286-5B381C27DD19");
            }
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_Surface gh_srf = null;
            // A missing or invalid surface ends the solve with no output and no message.
            if (!DA.GetData(0, ref gh_srf)) { return; }
            if (!gh_srf.IsValid) { return; }
            Surface srf = null;
            // The Grasshopper surface wrapper is converted to a RhinoCommon Surface for the
            // geometry calls below.
            gh_srf.CastTo<Surface>(out srf);
            int cu = 0;
            int cv = 0;
            bool flip = false;
            DA.GetData(0, ref srf);
            DA.GetData(1, ref cu);
            DA.GetData(2, ref cv);
            DA.GetData(3, ref flip);

            if (flip)
            {
                // Transposing swaps the surface's u and v, so the waves run across the other
                // direction.
                srf = srf.Transpose();
            }


            // vd keeps the requested V count before cv becomes the grid's interval count; with the
            // default 5, cv becomes 16.
            double vd = cv;

            cv *= 2;
            cv += 6;

            // Clearing the lowest bit rounds a positive count down to even (7 becomes 6, 10 stays
            // 10); the waves are built from pairs of grid rows, which needs an even row count.
            cu &= ~1; //round on even int
            if (cu < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Count U must be at least 2.");
                return;
            }

            Interval unit = new Interval(0.0, 1.0);
            // Unit domains let the grid's X and Y, which lie in or near the unit square, be used
            // directly as u and v at the end.
            srf.SetDomain(0, unit);
            srf.SetDomain(1, unit);
            List<Point3d> pts = new List<Point3d>();
            // The grid has cu+1 rows of cv+1 points, stored row after row; X = i/cu, and Y runs
            // from -3/cv to 1-3/cv, so with cv=16 Y goes from -0.1875 to 0.8125 in steps of
            // 0.0625.
            for (int i = 0; i < cu + 1; i++)
            {
                for (int j = 0; j < cv + 1; j++)
                {
                    Point3d pt = new Point3d((float)i / cu, (float)j / cv - 3f / cv, 0);
                    pts.Add(pt);

                }
            }
            // Each row has an odd count (cv+1), so taking every other point of the flat list picks
            // even-j points in even rows and odd-j points in odd rows; with cv=16, row 0 gives 9
            // points, row 1 gives 8, and each row pair fills 17 entries.
            List<Point3d> pts_allvs = new List<Point3d>();
            for (int i = 0; i < pts.Count; i += 2)
            {
                pts_allvs.Add(pts[i]);
            }
            // Start index of each row pair in pts_allvs: 0, cv+1, 2(cv+1), up to (cu/2)(cv+1); the
            // loop below builds one wave per entry except the last, giving cu/2 waves.
            List<int> rowStartIndex_v2n = new List<int>();
            rowStartIndex_v2n.Add(0);
            rowStartIndex_v2n.Add(cv + 1);
            for (int i = 2; i < cu / 2 + 1; i++)
            {
                rowStartIndex_v2n.Add(i * (cv + 1));
            }
            List<Curve> crvs = new List<Curve>();
            // Each wave alternates between an even row and the next odd row while Y advances one
            // grid step per point, so it zigzags between X=2k/cu and (2k+1)/cu; the final pass
            // adds the first point of the next pair, which RemoveAt drops, leaving cv+1 points.
            for (int i = 0; i < rowStartIndex_v2n.Count - 1; i++)
            {
                List<Point3d> ptsonecurve = new List<Point3d>();
                for (int j = rowStartIndex_v2n[i]; j < rowStartIndex_v2n[i] + cv / 2 + 1; j++)
                {
                    ptsonecurve.Add(pts_allvs[j]);
                    ptsonecurve.Add(pts_allvs[j + cv / 2 + 1]);
                }
                ptsonecurve.RemoveAt(ptsonecurve.Count - 1);

                // Degree-3 interpolation through the zigzag turns it into a smooth wave.
                Curve c1 = Curve.CreateInterpolatedCurve(ptsonecurve, 3);
                crvs.Add(c1);
            }
            //2nd half
            pts_allvs.Reverse();
            // Reading the reversed list with the same start indices pairs each even row, counted
            // from the top, with the odd row below it, so these waves run from high Y to low Y and
            // cover the row pairs between the first set's waves.
            List<int> rowStartIndex_v1n = new List<int>();
            rowStartIndex_v1n.Add(0);
            rowStartIndex_v1n.Add(cv + 1);
            for (int i = 2; i < cu / 2 + 1; i++)
            {
                rowStartIndex_v1n.Add(i * (cv + 1));
            }
            List<Curve> crvs2 = new List<Curve>();
            for (int i = 0; i < rowStartIndex_v1n.Count - 1; i++)
            {
                List<Point3d> ptsonecurve2 = new List<Point3d>();
                for (int j = rowStartIndex_v2n[i]; j < rowStartIndex_v2n[i] + cv / 2 + 1; j++)
                {
                    ptsonecurve2.Add(pts_allvs[j]);
                    ptsonecurve2.Add(pts_allvs[j + cv / 2 + 1]);
                }
                ptsonecurve2.RemoveAt(ptsonecurve2.Count - 1);

                Curve c1 = Curve.CreateInterpolatedCurve(ptsonecurve2, 3);
                crvs2.Add(c1);
            }
            // After reversing the list, crvs2[i] spans rows 2i+1 and 2i+2, next to crvs[i]; each
            // one is also reversed in the loop below so it runs with Y increasing like the first
            // set.
            crvs2.Reverse();
            List<Curve> crvs3 = new List<Curve>();
            // Interleaving gives cu waves in row order: rows 0-1, 1-2, 2-3 and so on.
            for (int i = 0; i < crvs.Count; i++)
            {
                crvs3.Add(crvs[i]);
                crvs2[i].Reverse();
                crvs3.Add(crvs2[i]);
            }
            //gap
            List<Curve> crvsTrimmed = new List<Curve>();
            for (int i = 0; i < crvs3.Count; i++)
            {
                // With a 0..1 domain, trimming removes 3/cv of normalized parameter from each end;
                // with cv=16, the kept range is 0.1875 to 0.8125.
                crvs3[i].Domain = new Interval(0, 1);
                Curve c2 = crvs3[i].Trim(3f / cv, 1f - 3f / cv);
                crvsTrimmed.Add(c2);
                

            }
            List<Curve> crvsScaled = new List<Curve>();
            for (int i = 0; i < crvsTrimmed.Count; i++)
            {
                // The Y stretch about the world X axis is (V+3)/V, which is 1.6 for V=5, so a
                // point at Y=0.5 moves to 0.8; Transform changes the trimmed curve itself, which
                // is also the one added to crvsScaled.
                double scaleFactor = (float)(vd + 3f) / vd;

                Curve c2 = crvsTrimmed[i];
                c2.Transform(Transform.Scale(Plane.WorldXY, 1, scaleFactor, 1));
                c2.Domain = new Interval(0, 1);
                crvsScaled.Add(c2);

            }
            //projectback
            List<Curve> crvs4 = new List<Curve>();
            for (int i = 0; i < crvsScaled.Count; i++)
            {
                Point3d[] pts0 = new Point3d[0];
                //how many ptes
                int pts_co1 = Convert.ToInt32(vd * 4);

                // DivideByCount without ends returns 4·V−1 interior points, 19 for V=5; their
                // first and last parameters mark where the extra end samples begin.
                crvsScaled[i].DivideByCount(pts_co1, false, out pts0);


                double start_pt_t;
                crvsScaled[i].ClosestPoint(pts0[0], out start_pt_t);

                double end_pt_t;
                crvsScaled[i].ClosestPoint(pts0[pts0.Length - 1], out end_pt_t);


                // Ten more samples are taken before the first division point, at steps of
                // start_pt_t/10 from parameter 0, and ten after the last one, starting one step
                // past it with the same spacing.
                int dv = 10;
                Point3d[] pts_trim = new Point3d[dv * 2];
                double step = start_pt_t / dv;
                for (int j = 0; j < dv; j++)
                {
                    pts_trim[j] = crvsScaled[i].PointAt(step * j);
                    
                    pts_trim[j + dv] = crvsScaled[i].PointAt(step * j + end_pt_t + step);
                    
                }

                List<Point3d> ptsonecurvefull = pts0.ToList().Concat(pts_trim.ToList()).ToList();

                // Array.Sort with the Y values as keys reorders the points in parallel, so the
                // surface curve passes through them in increasing Y.
                double[] sorted = new double[ptsonecurvefull.Count];
                for (int j = 0; j < ptsonecurvefull.Count; j++)
                {
                    sorted[j] = ptsonecurvefull[j].Y;
                }
                Point3d[] arrayptsonecurvefull = ptsonecurvefull.ToArray();
                Array.Sort(sorted, arrayptsonecurvefull);
                // make uvpts
                List<Point2d> uvpts = new List<Point2d>();
                for (int j = 0; j < arrayptsonecurvefull.Length; j++)
                {
                    double u = 0, v = 0;
                    u = arrayptsonecurvefull[j].X;
                    // Y is clamped to 0.00001..0.99999 so every sample stays inside the unit v
                    // domain; X is used as u unchanged.
                    if (arrayptsonecurvefull[j].Y < .00001)
                    {
                        v = .00001;
                    }
                    else if (arrayptsonecurvefull[j].Y > .99999)
                    {
                        v = .99999;
                    }
                    else
                    {
                        v = arrayptsonecurvefull[j].Y;
                    }
                    Point2d uvst = new Point2d(u, v);
                    uvpts.Add(uvst);
                }
                // On the unit-domain surface, X and Y now act as u and v, and the curve is
                // interpolated through them on the surface with a tolerance of 0.0001.
                Curve crv4 = srf.InterpolatedCurveOnSurfaceUV(uvpts, .0001);
                crvs4.Add(crv4);
            }
            DA.SetDataList(0, crvs4);
        }
    }
}
