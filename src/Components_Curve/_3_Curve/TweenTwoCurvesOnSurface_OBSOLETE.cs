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
    public class TweenTwoCurvesOnSurface_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenTwoCurvesOnSurface class.
        /// </summary>
        public TweenTwoCurvesOnSurface_OBSOLETE()
          : base("Tween Two Curves On Surface", "Twn2CrvsSrf",
              "Tween between two curves on a surface, if curves are not on the surface they will be pulled to it.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order fixes the DA indices: A 0, B 1, surface 2, factor 3, refit 4, sample
            // count 5.
            pManager.AddCurveParameter("Curve A", "A", "Curve on surface to tween from", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Curve on surface to tween to", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5);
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
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare a variable for the input parameters.
            Curve A = null;
            // Access the input parameters individually by their index.
            GH_Curve tempA = null;
            // Any input that is missing or invalid ends the solve with no output set.
            if (!DA.GetData(0, ref tempA)) { return; } if (!tempA.IsValid) { return; }
            tempA.CastTo<Curve>(out A);
            DA.GetData(0, ref A);

            // Declare a variable for the input parameters.
            Curve B = null;
            // Access the input parameters individually by their index.
            GH_Curve tempB = null;
            if (!DA.GetData(1, ref tempB)) { return; } if (!tempB.IsValid) { return; }
            tempB.CastTo<Curve>(out B);
            DA.GetData(1, ref B);

            // Declare a variable for the input parameters.
            Surface S = null;
            // Access the input parameters individually by their index.
            GH_Surface tempS = null;
            if (!DA.GetData(2, ref tempS)) { return; } if (!tempS.IsValid) { return; }
            tempS.CastTo<Surface>(out S);
            DA.GetData(2, ref S);

            // Declare a variable for the input parameters.
            double F = 0;
            // Access the input parameters individually by their index.
            DA.GetData(3, ref F);

            // Declare a variable for the input parameters.
            bool R = false;
            // Access the input parameters individually by their index.
            DA.GetData(4, ref R);

            // Declare a variable for the input parameters.
            int P = 0;
            // Access the input parameters individually by their index.
            DA.GetData(5, ref P);

            // A and B go into one list so the rebuild, open, pull and loft steps below are shared
            // code for both curves.
            List<Curve> tweenCurves = new List<Curve> { A, B };

            // Use optional sample point or refit match method on curves.
            if (P > 0) { for (int i = 0; i < tweenCurves.Count; i++) { tweenCurves[i] = tweenCurves[i].Rebuild(P, tweenCurves[i].Degree, false) ?? tweenCurves[i]; } }
            // Refit is applied after the sample rebuild, so with both options set the sampled
            // curves are fitted.
            if (R) { for (int i = 0; i < tweenCurves.Count; i++) { tweenCurves[i] = tweenCurves[i].Fit(tweenCurves[i].Degree, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()); } }

            // Set input surface domain to 0 to 1 in U and V.
            Interval uv_domain1 = new Interval(0, 1);
            // The unit UV domain makes pulled points and later PointAt calls use the same [0,1]
            // parameter range.
            S.SetDomain(0, uv_domain1);
            S.SetDomain(1, uv_domain1);

            // Open closed input curves, this works the best as a base to tween from.
            // Change curve start and end points by searching forward from parameter zero to set current curve arc length.
            // This uses iterated parameters and trim methods to get the forwards parameter value.
            int deepSearch = 1;
            // The seam gap widens each pass until Trim returns an open curve. deepSearch carries
            // over from A to B and is also used in the closable tolerance below.
            for (int i = 0; i < tweenCurves.Count; i++)
            {
                while (tweenCurves[i].IsClosed)
                {
                    // Get point at parameter and current distance.
                    Point3d p1 = tweenCurves[i].PointAtLength(GH_Component.DocumentTolerance() * deepSearch);
                    Point3d p2 = tweenCurves[i].PointAtLength(tweenCurves[i].GetLength() - (GH_Component.DocumentTolerance() * deepSearch));
                    // Get closest parameters to points.
                    double t1; tweenCurves[i].ClosestPoint(p1, out t1);
                    double t2; tweenCurves[i].ClosestPoint(p2, out t2);
                    // Set interval domain to parameter points.
                    Interval domain = new Interval(t1, t2);
                    // Make domain our closest point values are in increasing order.
                    domain.MakeIncreasing();
                    // Split curve at domain values.
                    tweenCurves[i] = tweenCurves[i].Trim(domain);
                    // Increment deepsearch parameter for extra distance.
                    deepSearch++;
                    // At 1000 passes the loop stops, even if the curve is still closed.
                    if (deepSearch == 1000) { break; }
                }
            }

            // Get all control points on curves, these points are in 3D space.
            // Calculate their closest points to the surface.
            // Create new curves in UV space using found UV closest point values.
            List<NurbsCurve> pullCrvs = new List<NurbsCurve>();
            // Control points are replaced by closest (u, v) parameters with z 0, and weights and
            // knots are kept. This gives a parameter-space copy with the same structure.
            for (int i = 0; i < tweenCurves.Count; i++)
            {
                NurbsCurve unitC = tweenCurves[i].ToNurbsCurve();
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

            // Refit degree 2 pulled curves to degree 4 before lofting.
            List<Curve> loftableCrvs = new List<Curve>();
            for (int i = 0; i < pullCrvs.Count; i++)
            {
                Curve loftableCrv;
                // Here the degree test reads the pulled curve, which shares the source degree
                // because it is created with unitC.Degree.
                if (pullCrvs[i].Degree == 2) { loftableCrv = pullCrvs[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()); }
                else { loftableCrv = pullCrvs[i]; }
                loftableCrvs.Add(loftableCrv);
            }

            // Loft UV curves into surface, extract U curve at input factor.
            // Convert the U curve to a NURBS curve.
            Brep[] uvloftBrep = Brep.CreateFromLoft(loftableCrvs, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
            // Only the first surface of the first loft Brep is used. A factor of 0 gives A's side
            // and 1 gives B's side along the loft U domain.
            Surface uvloft = uvloftBrep[0].Surfaces[0];
            double t = uvloft.Domain(0).ParameterAt(F);
            Curve isoCurve = uvloft.IsoCurve(1, t);
            NurbsCurve tweenNurbs = isoCurve.ToNurbsCurve();

            // If tween closable then fix end to close to start.
            if (tweenNurbs.IsClosable(GH_Component.DocumentTolerance() * (deepSearch * 2))) { tweenNurbs.SetEndPoint(tweenNurbs.PointAtLength(0)); }

            // Convert UV space points into 3D space points.
            // Create NURBS curve from these points.
            // Apply control point weights and knots.
            List<Point3d> pushedPoints = new List<Point3d>();
            List<double> pushedWeights = new List<double>();
            List<double> pushedKnots = new List<double>();
            // Control points are mapped back by S.PointAt at their (u, v). The rebuilt curve
            // follows S only at those points.
            for (int n = 0; n < tweenNurbs.Points.Count; n++)
            {
                Point3d uvp = tweenNurbs.Points[n].Location;
                Point3d p = S.PointAt(uvp.X, uvp.Y);
                pushedPoints.Add(p);
                double pw = tweenNurbs.Points[n].Weight;
                pushedWeights.Add(pw);
            }
            for (int kn = 0; kn < tweenNurbs.Knots.Count; kn++)
            {
                double k1 = tweenNurbs.Knots[kn];
                pushedKnots.Add(k1);
            }
            // The curve is created with the tween's degree, so the copied knots line up with it.
            NurbsCurve pushed = NurbsCurve.Create(false, tweenNurbs.Degree, pushedPoints);
            for (int n = 0; n < pushed.Points.Count; n++) { pushed.Points[n] = new ControlPoint(pushedPoints[n], pushedWeights[n]); }
            for (int n = 0; n < pushed.Knots.Count; n++) { pushed.Knots[n] = pushedKnots[n]; }

            // Set tween curve to output.
            DA.SetData(0, pushed);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2CrvsSrfIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this id.
            get { return new Guid("a7703b07-7d74-48fe-bd3e-34014b717fe3"); }
        }

        /// <summary>
        /// The exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
