using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Source code of component GUI.
    /// </summary>
    public class TweenConsecutiveCurvesOnSurface_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveCurvesOnSurface class.
        /// </summary>
        public TweenConsecutiveCurvesOnSurface_OBSOLETE()
          : base("Tween Consecutive Curves On Surface", "TwnConCrvsSrf",
              "Tween consecutively between a set of curves on a surface, if curves are not on the surface they will be pulled to it.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order fixes the DA indices used in SolveInstance: curves 0, surface 1, factors
            // 2, interpolation 3, refit 4, sample count 5.
            pManager.AddCurveParameter("Curves", "C",
                "Set of curves on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S",
                "Surface to tween curves on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "0 = Straight" + Environment.NewLine +
                "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine +
                "If true, Refit match method is used if possible. When input curves are refit their " +
                "control points are redistributed, added to, and removed from based on the curves " +
                "curvature without changing their shapes. Refit results in tighter shaped tweens, " +
                "with curvature based control point distribution.",
                GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Sample Point", "P",
                "Optional Sample Point match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
                Environment.NewLine + "If an integer greater than zero, Sample Point match method " +
                "is used. When input curves are sampled their control points are recreated by " +
                "equally dividing by the input integer. Sample point results in looser shaped tweens, " +
                "with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves on surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare a variable for the input parameters.
            List<Curve> C = new List<Curve>();
            // Access the input parameters individually by their index.
            DA.GetDataList(0, C);

            // Declare a variable for the input parameters.
            Surface S = null;
            // Access the input parameters individually by their index.
            GH_Surface tempS = null;
            // Stops before any geometry work when the surface is missing or invalid, so S is set
            // before SetDomain and ClosestPoint run below.
            if (!DA.GetData(1, ref tempS)) { return; } if (!tempS.IsValid) { return; }
            tempS.CastTo<Surface>(out S);
            DA.GetData(1, ref S);

            // Declare a variable for the input parameters.
            List<double> F = new List<double>();
            // Access the input parameters individually by their index.
            DA.GetDataList(2, F);

            // Declare a variable for the input parameters.
            int I = 0;
            // Access the input parameters individually by their index.
            DA.GetData(3, ref I);

            // Declare a variable for the input parameters.
            bool R = false;
            // Access the input parameters individually by their index.
            DA.GetData(4, ref R);

            // Declare a variable for the input parameters.
            int P = 0;
            // Access the input parameters individually by their index.
            DA.GetData(5, ref P);

            // Perform a series of checks to determine if the input parameters are correct.
            if (C.Count.Equals(1))
            {
                // Only a count of exactly one is rejected here. An empty list goes on, and then
                // the consecutive loops run no pairs.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Tween Consecutive Curves requires atleast two curves. " +
                    "Tweens will be null in lists containing only one curve.");
                return;
            }
            if (I < 0 || I > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                 "Valid interpolation values are 0,1,2,3. " +
                 "Straight interpolation will be used because the current interpolation value is not in this range.");
                I = 0;
            }

            // Use optional sample point or refit match method on curves.
            if (P > 0) { for (int i = 0; i < C.Count; i++) { C[i] = C[i].Rebuild(P, C[i].Degree, false) ?? C[i]; } }
            // Refit runs after the sample rebuild, so with both options set the rebuilt curves are
            // the ones that get fitted.
            if (R) { for (int i = 0; i < C.Count; i++) { C[i] = C[i].Fit(C[i].Degree, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()); } }

            // Set input surface domain to 0 to 1 in U and V.
            Interval uv_domain1 = new Interval(0, 1);
            // A unit domain in U and V makes the pulled control points land in [0,1] x [0,1], the
            // same range PointAt reads when mapping back.
            S.SetDomain(0, uv_domain1);
            S.SetDomain(1, uv_domain1);

            // Open closed input curves, this works the best as a base to tween from.
            // Change curve start and end points by searching forward from parameter zero to set current curve arc length.
            // This uses iterated parameters and trim methods to get the forwards parameter value.
            int deepSearch = 1;
            // Each closed curve is trimmed open by a tolerance-scaled gap at its seam. The gap
            // grows every pass until Trim gives an open curve.
            for (int i = 0; i < C.Count; i++)
            {
                while (C[i].IsClosed)
                {
                    // Get point at parameter and current distance.
                    Point3d p1 = C[i].PointAtLength(GH_Component.DocumentTolerance() * deepSearch);
                    // The second point is measured back from the full length, so the kept span
                    // runs from just after the start to just before the end.
                    Point3d p2 = C[i].PointAtLength(C[i].GetLength() - (GH_Component.DocumentTolerance() * deepSearch));
                    // Get closest parameters to points.
                    double t1; C[i].ClosestPoint(p1, out t1);
                    double t2; C[i].ClosestPoint(p2, out t2);
                    // Set interval domain to parameter points.
                    Interval domain = new Interval(t1, t2);
                    // Make domain our closest point values are in increasing order.
                    domain.MakeIncreasing();
                    // Split curve at domain values.
                    C[i] = C[i].Trim(domain);
                    // Increment deepsearch parameter for extra distance.
                    deepSearch++;
                    // Caps the search at 1000 passes. deepSearch is shared by all curves and never
                    // reset, so later curves start from the gap size already reached.
                    if (deepSearch == 1000) { break; }
                }
            }

            // Get all control points on curves, these points are in 3D space.
            // Calculate their closest points to the surface.
            // Create new curves in UV space using found UV closest point values.
            List<NurbsCurve> pullCrvs = new List<NurbsCurve>();
            // Each curve's control points are replaced by their (u, v) closest-point parameters
            // with z set to 0. Weights and knots are kept, so the result is a planar curve in
            // parameter space with the same structure.
            for (int i = 0; i < C.Count; i++)
            {
                NurbsCurve unitC = C[i].ToNurbsCurve();
                List<Point3d> pulledPoints = new List<Point3d>();
                List<double> pulledWeights = new List<double>();
                List<double> pulledKnots = new List<double>();

                for (int n = 0; n < unitC.Points.Count; n++)
                {
                    Point3d cp = unitC.Points[n].Location;
                    double u; double v;
                    S.ClosestPoint(cp, out u, out v);
                    Point3d pp = new Point3d(u, v, 0);
                    pulledPoints.Add(pp);
                    double pw = unitC.Points[n].Weight;
                    pulledWeights.Add(pw);
                }
                // The knots are copied one to one into a curve of the same degree and point count,
                // so the knot counts match when they are written back.
                for (int kn = 0; kn < unitC.Knots.Count; kn++)
                {
                    double k1 = unitC.Knots[kn];
                    pulledKnots.Add(k1);
                }
                // Create a new NURBS curve with pulled points
                NurbsCurve pulledCrv = NurbsCurve.Create(false, unitC.Degree, pulledPoints);
                // Set control points and its properties
                for (int n = 0; n < pulledCrv.Points.Count; n++) { pulledCrv.Points[n] = new ControlPoint(pulledPoints[n], pulledWeights[n]); }
                // Set knots and its properies
                for (int kn = 0; kn < pulledCrv.Knots.Count; kn++) { pulledCrv.Knots[kn] = pulledKnots[kn]; }
                pullCrvs.Add(pulledCrv);
            }

            List<NurbsCurve> tweenCrvs = new List<NurbsCurve>();

            // Refit degree 2 pulled curves to degree 4 before lofting.
            List<Curve> loftableCrvs = new List<Curve>();
            for (int i = 0; i < pullCrvs.Count; i++)
            {
                Curve loftableCrv;
                // Which curves get fitted to degree 4 depends on the degree of the curve in C, not
                // on the pulled curve. Both have the same degree, because the pulled curve is
                // built with unitC.Degree.
                if (C[i].Degree == 2) { loftableCrv = pullCrvs[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()); }
                else { loftableCrv = pullCrvs[i]; }
                loftableCrvs.Add(loftableCrv);
            }

            List<LoftType> autoLoftTypeList = new List<LoftType>();
            autoLoftTypeList.Add(LoftType.Straight);
            autoLoftTypeList.Add(LoftType.Normal);
            autoLoftTypeList.Add(LoftType.Tight);
            autoLoftTypeList.Add(LoftType.Uniform);

            // Loft UV curves into surface, extract U curve at each input factor.
            // Convert the U curve to a NURBS curve.
            if (I > 0)
            {
                // Smooth loft types make one surface through all curves. The per-pair factors must
                // then be remapped onto that surface's U range.
                Brep[] uvloftBrep = Brep.CreateFromLoft(loftableCrvs, Point3d.Unset, Point3d.Unset, autoLoftTypeList[I], false);
                Surface uvloft = uvloftBrep[0].Surfaces[0];
                // A unit domain lets the fuValues found by ClosestPoint serve directly as
                // fractions of the loft's U range.
                Interval uvloft_domain = new Interval(0, 1);
                uvloft.SetDomain(0, uvloft_domain);
                uvloft.SetDomain(1, uvloft_domain);

                // The first and last curves are fixed at U 0 and 1. Each inner curve takes the U
                // value that occurs most often among 100 closest points. Values count as the same
                // only when they are exactly equal. Array.Sort sorts by frequency, so the last
                // entry is the most frequent one.
                List<double> fuValues = new List<double>();
                // For each inner curve sample 100 points and use the most frequent closest U parameter on the loft.
                for (int i = 0; i < loftableCrvs.Count; i++) { if (i.Equals(0)) { fuValues.Add(0.0); } else if (i.Equals(loftableCrvs.Count - 1)) { fuValues.Add(1.0); } else { List<double> closestU = new List<double>(); int maxU = 100; Point3d[] culvepoints = new Point3d[maxU]; double[] diviceDistances = loftableCrvs[i].DivideByCount(maxU - 1, true, out culvepoints); for (int n = 0; n < culvepoints.Length; n++) { double cu = 0; double cv = 0; uvloft.ClosestPoint(culvepoints[n], out cu, out cv); closestU.Add(cu); } List<double> values = new List<double>(); List<int> frequencies = new List<int>(); for (int n = 0; n < closestU.Count; n++) { bool found = false; for (int m = 0; m < values.Count; m++) { if (values[m] == closestU[n]) { frequencies[m]++; found = true; break; } } if (!found) { values.Add(closestU[n]); frequencies.Add(1); } } double[] arrayValues = values.ToArray(); int[] arrayIntegers = frequencies.ToArray(); Array.Sort(arrayIntegers, arrayValues); fuValues.Add(arrayValues[arrayValues.Length - 1]); } }

                for (int x = 0; x < loftableCrvs.Count - 1; x++)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        double F1 = 0;
                        double F2 = 1;
                        double T1 = fuValues[x];
                        double T2 = fuValues[x + 1];
                        double T = F[i];
                        // Maps a factor from pair space to loft U. For example, with fuValues 0.4
                        // and 0.8 and a factor of 0.5, T = 0.4 + 0.5 * 0.4 = 0.6.
                        T = T1 + (F[i] - F1) * (T2 - T1) / (F2 - F1);
                        double t = uvloft.Domain(0).ParameterAt(T);
                        Curve isoCurve = uvloft.IsoCurve(1, t);
                        NurbsCurve tweenNurbs = isoCurve.ToNurbsCurve();
                        tweenCrvs.Add(tweenNurbs);
                    }
                }
            }
            // Straight lofts are made one pair at a time, so each factor is read directly on that
            // pair's own surface with no U remapping.
            if (I.Equals(0))
            {
                List<Surface> uvloftList = new List<Surface>();
                // Loft curve UV curves into surface, extract U curve at each input factor.
                // Repeat for remaining UV curves.
                // Convert the U curve to a NURBS curve.
                for (int x = 0; x < loftableCrvs.Count - 1; x++)
                {
                    List<Curve> crvList = new List<Curve> { loftableCrvs[x], loftableCrvs[x + 1] };
                    Brep[] uvloftBrep = Brep.CreateFromLoft(crvList, Point3d.Unset, Point3d.Unset, autoLoftTypeList[I], false);
                    Surface uvloft = uvloftBrep[0].Surfaces[0];
                    uvloftList.Add(uvloft);
                }

                for (int i = 0; i < uvloftList.Count; i++)
                {
                    for (int f = 0; f < F.Count; f++)
                    {
                        // The pair lofts keep their own domain, so ParameterAt turns a factor of 0
                        // to 1 into that domain. Factors outside that range extrapolate.
                        double t = uvloftList[i].Domain(0).ParameterAt(F[f]);
                        Curve isoCurve = uvloftList[i].IsoCurve(1, t);
                        NurbsCurve tweenNurbs = isoCurve.ToNurbsCurve();
                        tweenCrvs.Add(tweenNurbs);
                    }
                }
            }

            // For each tween fix end to close to start.
            for (int i = 0; i < tweenCrvs.Count; i++) { if (tweenCrvs[i].IsClosable(GH_Component.DocumentTolerance() * (deepSearch * 2))) { tweenCrvs[i].SetEndPoint(tweenCrvs[i].PointAtLength(0)); } }

            // Convert UV space points into 3D space points.
            // Create NURBS curve from these points.
            // Apply control point weights and knots.
            List<NurbsCurve> pushCrvs = new List<NurbsCurve>();
            // Each tween is mapped back by evaluating S at every control point's (u, v). Only
            // control points are mapped, so the curve between them is not pulled onto S.
            for (int i = 0; i < tweenCrvs.Count; i++)
            {
                List<Point3d> pushedPoints = new List<Point3d>();
                List<double> pushedWeights = new List<double>();
                List<double> pushedKnots = new List<double>();
                for (int n = 0; n < tweenCrvs[i].Points.Count; n++)
                {
                    Point3d uvp = tweenCrvs[i].Points[n].Location;
                    Point3d p = S.PointAt(uvp.X, uvp.Y);
                    pushedPoints.Add(p);
                    double pw = tweenCrvs[i].Points[n].Weight;
                    pushedWeights.Add(pw);
                }
                for (int kn = 0; kn < tweenCrvs[i].Knots.Count; kn++)
                {
                    double k1 = tweenCrvs[i].Knots[kn];
                    pushedKnots.Add(k1);
                }
                // The tween's own degree is used, so the knot copy below fits this curve.
                NurbsCurve pushedCrv = NurbsCurve.Create(false, tweenCrvs[i].Degree, pushedPoints);
                for (int n = 0; n < pushedCrv.Points.Count; n++) { pushedCrv.Points[n] = new ControlPoint(pushedPoints[n], pushedWeights[n]); }
                for (int n = 0; n < pushedCrv.Knots.Count; n++) { pushedCrv.Knots[n] = pushedKnots[n]; }
                pushCrvs.Add(pushedCrv);
            }

            // Set tween curves to output.
            DA.SetDataList(0, pushCrvs);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnConCrvsSrfIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // The saved definitions refer to the component by this id.
            get { return new Guid("04130186-94b8-46d4-a970-f2bee23b4d08"); }
        }

        /// <summary>
        /// The exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
