/*
 * Builds tween curves between curves lying on or near a surface by working in the surface's UV
 * parameter space. The input curves can first be rebuilt and refit, and closed curves are opened
 * by trimming. Each control point is then replaced by its closest-point (u, v) on the surface,
 * which gives flat curves in UV space. These are lofted, all at once for Normal, Tight and Uniform
 * or pair by pair for Straight, and each factor is turned into an isocurve on the loft. The UV
 * isocurves are mapped back onto the surface by evaluating each control point's X and Y as surface
 * parameters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Represents a Braravel Grasshopper component.
    /// </summary>
    public class TweenThroughCurvesOnSurface_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TweenThroughCurvesOnSurface_OBSOLETE"/> class.
        /// </summary>
        public TweenThroughCurvesOnSurface_OBSOLETE()
            : base("Tween Through Curves On Surface", "TwnThruCrvsSrf", "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.", "Braravel", "Curve")
        {
        }

        //Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            // The default factor of 0.5 gives the tween halfway between the first two curves.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last point = Curve at last index)" + Environment.NewLine + Environment.NewLine
            + "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine
            + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine
            + "For instance:" + Environment.NewLine
            + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.",
            GH_ParamAccess.list, 0.5);
            // This value indexes the loftTypes list built further down.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine 
                + "If true, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine
            + "If an integer greater than zero, Sample Point match method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }
        //Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.item);
        }
        
        //Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> Curves = new List<Curve>();
            DA.GetDataList(0, Curves);

            GH_Surface gSurface = null;
            // With no surface, or an invalid one, the solve stops with no output.
            if (!DA.GetData(1, ref gSurface) || !gSurface.IsValid) return;

            Surface Surface = null;
            gSurface.CastTo(out Surface); 
            DA.GetData(1, ref Surface);

            List<double> Factors = new List<double>();
            DA.GetDataList(2, Factors);

            int InterpolationType = 0;
            DA.GetData(3, ref InterpolationType);

            bool Refit = false;
            DA.GetData(4, ref Refit);

            int SamplePoint = 0;
            DA.GetData(5, ref SamplePoint);

            // Only a single-curve list is caught here; it raises the warning and sets no output.
            if (Curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // An out-of-range value is reset to 0 so the loftTypes lookup stays in range.
                if(InterpolationType < 0 || InterpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    InterpolationType = 0;
                }
                if(SamplePoint > 0)
                {
                    for (int i = 0; i < Curves.Count; i++)
                    {
                        // Rebuild keeps each curve's degree and gives it SamplePoint control
                        // points; when Rebuild returns null, the input curve is kept.
                        Curves[i] = Curves[i].Rebuild(SamplePoint, Curves[i].Degree, false) ?? Curves[i];
                    }
                }

                if (Refit)
                {
                    for (int i = 0; i < Curves.Count; i++)
                    {
                        // Refitting runs after any rebuild, using the curve's own degree and the
                        // document tolerances.
                        Curves[i] = Curves[i].Fit(Curves[i].Degree, DocumentTolerance(), DocumentAngleTolerance());
                    }
                }

                List<int> indicies = new List<int>();
                List<double> tweens = new List<double>();

                // Each factor is split into a segment index and a local parameter. With 5 curves,
                // 2.5 gives index 2 and t 0.5, and 7 clamps to index 3 and t 1. A factor of -1
                // gives index 0 and t 0, and 2.0 gives index 2 and t 0, the start of that segment.
                for (int i = 0; i < Factors.Count; i++)
                {
                    int ind = 0;
                    double t = 0;

                    if (Factors[i] <= 0)
                    {
                        ind = 0;
                        t = 0;
                    }
                    else if (Factors[i] >= Curves.Count - 1)
                    {
                        ind = Curves.Count - 2;
                        t = 1;
                    }
                    else
                    {
                        ind = (int)Math.Floor(Factors[i]);
                        t = Factors[i] % 1;
                    }

                    indicies.Add(ind);
                    tweens.Add(t);
                }

                // With both domains set to 0 to 1, the (u, v) values from ClosestPoint below are
                // fractions, and PointAt at the end reads them the same way.
                Interval UV = new Interval(0, 1);
                Surface.SetDomain(0, UV);
                Surface.SetDomain(1, UV);

                // f grows by one on every trim pass and is not reset between curves, so later
                // closed curves start with larger trims. Its final value also scales the closing
                // tolerance further down.
                int f = 1;
                for (int i = 0; i < Curves.Count; i++)
                {
                    // Each pass keeps only the part between the points DocumentTolerance()*f along
                    // from each end. The loop stops once the trimmed curve reports open, or when f
                    // reaches 1000.
                    while (Curves[i].IsClosed)
                    {
                        Point3d start;
                        Point3d end;
                        start = Curves[i].PointAtLength(DocumentTolerance() * f);
                        end = Curves[i].PointAtLength(Curves[i].GetLength() - DocumentTolerance() * f);
                        double tstart;
                        double tend;
                        Curves[i].ClosestPoint(start, out tstart);
                        Curves[i].ClosestPoint(end, out tend);
                        Interval domain = new Interval(tstart, tend);
                        // This keeps the interval valid when the end point's closest parameter is
                        // smaller than the start point's.
                        domain.MakeIncreasing();
                        Curves[i] = Curves[i].Trim(domain);
                        f++;

                        if (f == 1000) break;
                    }
                }

                List<NurbsCurve> pullC = new List<NurbsCurve>();

                for (int c = 0; c < Curves.Count; c++)
                {
                    // Each curve's control points become their closest-point surface parameters
                    // stored as (u, v, 0). The result is a planar UV curve that keeps the input
                    // curve's weights and knots.
                    NurbsCurve currentC = Curves[c].ToNurbsCurve();
                    List<Point3d> pointsofCurrentC = new List<Point3d>();
                    List<double> weightsofCurrentC = new List<double>();
                    List<double> knotsofCurrentC = new List<double>();

                    for (int p = 0; p < currentC.Points.Count; p++)
                    {
                        Point3d currenttPoint = currentC.Points[p].Location;
                        double u = 0;
                        double v = 0;
                        Surface.ClosestPoint(currenttPoint, out u, out v);
                        Point3d uvpoint = new Point3d(u, v, 0);
                        pointsofCurrentC.Add(uvpoint);
                        double weight = currentC.Points[p].Weight;
                        weightsofCurrentC.Add(weight);
                    }
                    for (int k = 0; k < currentC.Knots.Count; k++)
                    {
                        double knot = currentC.Knots[k];
                        knotsofCurrentC.Add(knot);
                    }

                    // Create with the same point count and degree gives the same knot count, so
                    // the copied weights and knots fit index for index.
                    NurbsCurve uvC = NurbsCurve.Create(false, currentC.Degree, pointsofCurrentC);
                    for (int p = 0; p < uvC.Points.Count; p++)
                    {
                        uvC.Points[p] = new ControlPoint(pointsofCurrentC[p], weightsofCurrentC[p]);
                    }
                    for (int k = 0; k < uvC.Knots.Count; k++)
                    {
                        uvC.Knots[k] = knotsofCurrentC[k];
                    }
                    pullC.Add(uvC);
                }

                List<NurbsCurve> curves = new List<NurbsCurve>();
                List<Curve> fixedUVC = new List<Curve>();
                for (int i = 0; i < pullC.Count; i++)
                {
                    Curve pull;
                    // Degree-2 UV curves are refit at degree 4; all other curves go to the loft as
                    // built.
                    if (Curves[i].Degree == 2)
                    {
                        pull = pullC[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        pull = pullC[i];
                    }
                    fixedUVC.Add(pull);
                }
                
                // The list is ordered to match the Interpolation Type input: 0 Straight, 1 Normal,
                // 2 Tight, 3 Uniform.
                List<LoftType> loftTypes = new List<LoftType>();
                loftTypes.Add(LoftType.Straight);
                loftTypes.Add(LoftType.Normal);
                loftTypes.Add(LoftType.Tight);
                loftTypes.Add(LoftType.Uniform);
                
                // Normal, Tight and Uniform loft all the UV curves together. The first face's
                // surface is used, with its domain set to 0 to 1 so that u runs across the curves.
                if (InterpolationType > 0)
                {
                    Brep[] lofted = Brep.CreateFromLoft(fixedUVC, Point3d.Unset, Point3d.Unset, loftTypes[InterpolationType], false);
                    Surface loftedSurface = lofted[0].Surfaces[0];
                    Interval nt = new Interval(0, 1);
                    loftedSurface.SetDomain(0, nt);
                    loftedSurface.SetDomain(1, nt);

                    // divParmsV holds, for each input curve, the u where it sits on the loft. That
                    // is 0 for the first curve and 1 for the last, and for each interior curve a
                    // value estimated from 100 samples.
                    List<double> divParmsV = new List<double>();
                    for (int i = 0; i < fixedUVC.Count; i++)
                    {
                        if (i == 0)
                        {
                            divParmsV.Add(0);
                        }
                        else if (i == fixedUVC.Count - 1)
                        {
                            divParmsV.Add(1);
                        }
                        else
                        {
                            List<double> parello = new List<double>();
                            int divNumber = 100;
                            Point3d[] points = new Point3d[divNumber];
                            // Dividing into 99 segments with the ends included gives 100 points,
                            // and the closest u on the loft is collected for each one.
                            double[] pars = fixedUVC[i].DivideByCount(divNumber - 1, true, out points);
                            for (int j = 0; j < points.Length; j++)
                            {
                                double thisU, thisV;
                                loftedSurface.ClosestPoint(points[j], out thisU, out thisV);
                                parello.Add(thisU);
                            }

                            List<double> vswolle = new List<double>();
                            List<int> quantie = new List<int>();
                            // This counts how often each exact u value occurs, comparing with ==.
                            for (int j = 0; j < parello.Count; j++)
                            {
                                bool yes = false;
                                for (int k = 0; k < vswolle.Count; k++)
                                {
                                    if (vswolle[k] == parello[j])
                                    {
                                        quantie[k] += 1;
                                        yes = true;
                                        break;
                                    }
                                }
                                if (!yes)
                                {
                                    vswolle.Add(parello[j]);
                                    quantie.Add(1);
                                }
                            }

                            double[] vs = vswolle.ToArray();
                            int[] q = quantie.ToArray();
                            // Sorting the values by their counts in ascending order puts the most
                            // frequent u last, and that value is taken as the curve's position.
                            Array.Sort(q, vs);

                            divParmsV.Add(vs[vs.Length - 1]);
                        }
                    }

                    for (int i = 0; i < Factors.Count; i++)
                    {
                        double a = indicies[i];
                        double b = indicies[i] + 1;
                        double c = divParmsV[indicies[i]];
                        double d = divParmsV[indicies[i] + 1];
                        
                        // This interpolates linearly between the u values of the two bounding
                        // curves, and b - a is always 1. For example, divParmsV [0, 0.4, 1] with
                        // factor 1.5 gives index 1, t 0.5, c 0.4 and d 1, so u = 0.7.
                        Factors[i] = c + tweens[i] * (d - c) / (b - a);
                        double rlv = loftedSurface.Domain(0).ParameterAt(Factors[i]);
                        // Direction 1 holds u fixed, so the isocurve at that u runs along the loft
                        // in the same way as the input curves.
                        Curve round = loftedSurface.IsoCurve(1, rlv);
                        NurbsCurve recRound = round.ToNurbsCurve();
                        curves.Add(recRound);
                    }
                }

                // Straight lofts each neighbouring pair separately, so surface i spans curve i to
                // curve i+1 and the local t can be used directly as u. A factor of 2.5 reads sq[2]
                // at u 0.5.
                if (InterpolationType == 0)
                {
                    List<Surface> sq = new List<Surface>();
                    for (int i = 0; i < fixedUVC.Count - 1; i++)
                    {
                        List<Curve> r1 = new List<Curve>();
                        r1.Add(fixedUVC[i]);
                        r1.Add(fixedUVC[i + 1]);

                        Brep[] b = Brep.CreateFromLoft(r1, Point3d.Unset, Point3d.Unset, loftTypes[InterpolationType], false);
                        Surface ss = b[0].Surfaces[0];
                        sq.Add(ss);
                    }

                    for (int i = 0; i < Factors.Count; i++)
                    {
                        double rlv = sq[indicies[i]].Domain(0).ParameterAt(tweens[i]);
                        Curve round = sq[indicies[i]].IsoCurve(1, rlv);
                        NurbsCurve recRound = round.ToNurbsCurve();
                        curves.Add(recRound);
                    }
                }

                // A tween whose ends lie within DocumentTolerance()*2f of each other has its end
                // moved onto its start point, which closes tweens between inputs that were closed
                // before trimming.
                for (int i = 0; i < Factors.Count; i++)
                {
                    if (curves[i].IsClosable(DocumentTolerance() * (f*2)))
                    {
                       curves[i].SetEndPoint(curves[i].PointAtLength(0));
                    }
                }

                List<NurbsCurve> pushC = new List<NurbsCurve>();

                // This reverses the earlier mapping: each UV control point's X and Y are evaluated
                // as (u, v) on the surface, and the weights and knots are copied across.
                for (int c = 0; c < curves.Count; c++)
                {
                    List<Point3d> pointsofCurrentC = new List<Point3d>();
                    List<double> weightsofCurrentC = new List<double>();
                    List<double> knotsofCurrentC = new List<double>();

                    for (int p = 0; p < curves[c].Points.Count; p++)
                    {
                        Point3d currenttPoint = curves[c].Points[p].Location;
                        Point3d uvpoint = Surface.PointAt(currenttPoint.X, currenttPoint.Y);
                        pointsofCurrentC.Add(uvpoint);
                        double weight = curves[c].Points[p].Weight;
                        weightsofCurrentC.Add(weight);
                    }
                    for (int k = 0; k < curves[c].Knots.Count; k++)
                    {
                        double knot = curves[c].Knots[k];
                        knotsofCurrentC.Add(knot);
                    }

                    // The curve's own degree is used, so the points and knots copied over match
                    // the count and degree that Create produced.
                    NurbsCurve uvC = NurbsCurve.Create(false, curves[c].Degree, pointsofCurrentC);
                    for (int p = 0; p < uvC.Points.Count; p++)
                    {
                        uvC.Points[p] = new ControlPoint(pointsofCurrentC[p], weightsofCurrentC[p]);
                    }
                    for (int k = 0; k < uvC.Knots.Count; k++)
                    {
                        uvC.Knots[k] = knotsofCurrentC[k];
                    }
                    pushC.Add(uvC);
                }
                // One curve is output per factor, in factor order.
                DA.SetDataList(0, pushC);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruCrvsSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // These flags keep the component out of the toolbar.
            get { return GH_Exposure.hidden | GH_Exposure.obscure; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this id.
            get { return new Guid("42b26462-4748-4b68-bcd1-5e3929f85a92"); }
        }
    }
}
