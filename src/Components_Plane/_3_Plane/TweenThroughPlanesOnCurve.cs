/*
 * Produces one plane per input factor. Each plane is placed on a curve and oriented by blending
 * the frames of the two input planes on either side of it. Plane origins are projected to the
 * curve by closest-point search, and each factor is resolved to a pair of planes plus a local
 * fraction. That fraction then picks a point on a trimmed piece of the curve and, separately,
 * drives the orientation through quaternion rotation or axis blending. The default branch trims
 * the curve between each pair of consecutive origins, while the Equalized branch trims once across
 * all origins and places every factor along that single span. Any reversal of the curve is applied
 * to the input curve itself, so it carries over to every later factor in the same solve.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Plane._3_Plane
{
    public class TweenThroughPlanesOnCurve : GH_Component
    {
        public TweenThroughPlanesOnCurve() : base("Tween Through Planes On Curve", "TwnThruPlnsCrv", "Tween through a set of planes on a curve, if plane origins are not on the curve they will be pulled to it.", "Braravel", "Plane") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
            // Factor uses list access with a default of 0.5, so one solve emits a tween for each
            // factor. With Normalized true and four planes, 0.5 is stretched to 1.5, which lands
            // halfway between planes 1 and 2.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + System.Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + System.Environment.NewLine + System.Environment.NewLine + "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, true);
            // Equalized selects the branch that trims the curve once over all origins, so factors
            // measure progress along the whole span instead of between one pair of planes.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the curve between the plane extremes without considering the locations of the input plane set", GH_ParamAccess.item, false);
            // Weighted uses the factor as a raw curve parameter instead of a length fraction, so
            // points bunch where the parameterization is dense. The rotation fraction is then
            // recomputed from the arc length actually covered.
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> o_planes = new List<Plane>();
            // An empty Planes input leaves this list empty; the check below only reports the case
            // of exactly one plane.
            DA.GetDataList(0, o_planes);

            Grasshopper.Kernel.Types.GH_Curve o_goocurve = null;
            // Ends the solve with no output when no curve arrives or the curve fails its validity
            // check, before any geometry call runs on it.
            if (!DA.GetData(1, ref o_goocurve) || !o_goocurve.IsValid) { return; }

            Curve o_curve = null;
            o_goocurve.CastTo(out o_curve);
            DA.GetData(1, ref o_curve);

            List<double> o_factors = new List<double>();
            DA.GetDataList(2, o_factors);

            bool o_norm = false;
            DA.GetData(3, ref o_norm);

            bool o_eq = false;
            DA.GetData(4, ref o_eq);

            bool o_weight = false;
            DA.GetData(5, ref o_weight);

            bool o_quat = false;
            DA.GetData(6, ref o_quat);

            // Receives one tween per factor, in factor order, and is sent to the output only after
            // every factor has been processed.
            List<Plane?> o_tweens = new List<Plane?>();

            Plane twPl = new Plane();

            // A single plane cannot form a segment, so the solve reports an error and sets no
            // output.
            if (o_planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {
                // Weighting on a straight or degree-1 curve only raises a warning; the weighted
                // path still runs.
                if ((o_curve.IsLinear() || o_curve.Degree == 1) && o_weight)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
                }

                List<Point3d> twPts = new List<Point3d>();
                Point3d twPt = new Point3d();

                // Each trimmed curve is reparameterized to this 0..1 domain, so a fraction can be
                // passed straight to PointAt as a parameter.
                Interval domaiN = new Interval(0, 1);

                List<Point3d> holdP = new List<Point3d>();

                //get points to make distance between
                for (int i = 0; i < o_planes.Count; i++)
                {
                    Point3d pN = o_planes[i].Origin;
                    holdP.Add(pN);
                }

                // Default branch: every factor is tied to one pair of consecutive planes, and the
                // curve is trimmed between just those two origins.
                if (!o_eq)
                {
                    //seperate the tween factor from the indices
                    List<int> ind;
                    List<double> fac;
                    // Normalized factors span 0..1 across the whole list and are stretched here to
                    // 0..Count-1. For example, with 5 planes 0.625 becomes 2.5. The input list is
                    // overwritten in place.
                    if (o_norm)
                    {
                        //convert tween factor range
                        double omin = 0;
                        double omax = 1;
                        double nmin = 0;
                        double nmax = holdP.Count - 1;

                        for (int i = 0; i < o_factors.Count; i++)
                        {
                            o_factors[i] = nmin + (o_factors[i] - omin) * (nmax - nmin) / (omax - omin);
                        }
                    }

                    ind = new List<int>();
                    fac = new List<double>();

                    // Splits each factor into a segment start index and a local fraction. Values
                    // at or below 0 clamp to the first plane. Values at or above Count-1 clamp to
                    // index Count-2 with fraction 1, which keeps ind[k]+1 in range. Otherwise 2.5
                    // gives index 2 and fraction 0.5.
                    for (int k = 0; k < o_factors.Count; k++)
                    {
                        int i = 0;
                        double fac0 = 0;
                        //range between first and last planes
                        if (o_factors[k] <= 0)
                        {
                            i = 0;
                            fac0 = 0;
                        }
                        else if (o_factors[k] >= holdP.Count - 1)
                        {
                            i = holdP.Count - 2;
                            fac0 = 1;
                        }
                        else
                        {
                            i = (int)Math.Floor(o_factors[k]);
                            fac0 = o_factors[k] % 1;
                        }

                        ind.Add(i);
                        fac.Add(fac0);
                    }

                    //points between planes
                    for (int i = 0; i < o_factors.Count; i++)
                    {
                        // If the start plane projects beyond the end plane, the curve is reversed
                        // so the trim runs from the start plane to the end plane. Reversal changes
                        // the curve's parameters, so both origins are projected again below rather
                        // than reusing these values.
                        double parHA;
                        o_curve.ClosestPoint(holdP[ind[i]], out parHA);
                        double parHB;
                        o_curve.ClosestPoint(holdP[ind[i] + 1], out parHB);

                        if (parHA > parHB)
                        {
                            o_curve.Reverse();
                        }

                        double parHAA;
                        o_curve.ClosestPoint(holdP[ind[i]], out parHAA);
                        double parHBB;
                        o_curve.ClosestPoint(holdP[ind[i] + 1], out parHBB);

                        // Keeps only the piece between the two projected origins, and the 0..1
                        // domain lets fac[i] serve directly as a parameter in the weighted case.
                        Curve trimH = o_curve.Trim(parHAA, parHBB);
                        trimH.Domain = domaiN;
                        // Weighted: the point comes from the raw parameter, then fac[i] is
                        // replaced by the share of arc length reached, so the orientation follows
                        // distance. For example, if parameter 0.5 covers 3 of 10 units of length,
                        // the point sits at parameter 0.5 and the rotation uses 0.3.
                        if (o_weight)
                        {
                            twPt = trimH.PointAt(fac[i]);

                            //----update factor for arc length uv retrieval
                            Interval liN = new Interval(0, fac[i]);
                            //linear length along factor
                            double l = trimH.GetLength(liN);
                            //linear length of total curve for computing weighted difference
                            double oldmin = 0;
                            double oldmax = trimH.GetLength();
                            double newmin = 0;
                            double newmax = 1;
                            double weightlength = newmin + (l - oldmin) * (newmax - newmin) / (oldmax - oldmin);
                            fac[i] = weightlength;
                        }
                        else
                        {
                            // Unweighted: fac[i] is read as a fraction of the trimmed length, so
                            // equal factor steps give equal distances along the curve.
                            twPt = trimH.PointAtNormalizedLength(fac[i]);
                        }

                        twPts.Add(twPt);
                    }

                    //tween planes
                    for (int i = 0; i < o_factors.Count; i++)
                    {
                        //quat
                        if (o_quat)
                        {
                            //quat algorithm
                            Plane xA = new Plane(o_planes[ind[i]]);
                            Plane xB = new Plane(o_planes[ind[i] + 1]);

                            // xAA starts as a copy of the start plane and is turned part of the
                            // way toward the end plane; only its axes are used afterwards.
                            Plane xAA = new Plane(xA);

                            double angle = 0;
                            Vector3d axis = new Vector3d();
                            // Quaternion.Rotation gives the rotation that maps the start frame
                            // onto the end frame, read back as an angle and an axis. Angles above
                            // pi are wrapped to their negative equivalent, so 3*pi/2 becomes -pi/2
                            // and the tween turns the short way round.
                            Quaternion.Rotation(xA, xB).GetRotation(out angle, out axis);
                            angle = angle > Math.PI ? angle - (2 * Math.PI) : angle;

                            xAA.Rotate(fac[i] * angle, axis, xAA.Origin);
                            // The rotated axes are attached to the curve point found earlier, so
                            // position and orientation are computed independently.
                            Plane twAPl = new Plane(twPts[i], xAA.XAxis, xAA.YAxis);
                            twPl = twAPl;
                            o_tweens.Add(twPl);
                        }
                        else
                        {
                            //algorithm to tween and correct frame between components of plane
                            //tween X
                            Vector3d XA = o_planes[ind[i]].XAxis;
                            Vector3d XB = o_planes[ind[i] + 1].XAxis;
                            // The non-quaternion path blends the X and Y axes linearly by the same
                            // fraction. At fraction 0 they equal the start plane's axes and at 1
                            // the end plane's.
                            Vector3d twX = (XB - XA) * fac[i];
                            Vector3d twXN = (XA + twX);
                            //tween Y
                            Vector3d YA = o_planes[ind[i]].YAxis;
                            Vector3d YB = o_planes[ind[i] + 1].YAxis;
                            Vector3d twY = (YB - YA) * fac[i];
                            Vector3d twYN = (YA + twY);

                            //prelim tween plane
                            Plane twPlN = new Plane(twPts[i], twXN, twYN);

                            //correct Y for tween at center and upright framing

                            twYN.Unitize();
                            twPlN.YAxis.Unitize();

                            // The Plane constructor makes Y perpendicular to X, so the plane's Y
                            // can differ from the blended Y. The midpoint of the two unit vectors
                            // is taken, and the frame is rotated about the curve point so its Y
                            // moves halfway toward the blended direction.
                            Vector3d twN = (twYN - twPlN.YAxis) * 0.5;
                            Vector3d YAxN = twPlN.YAxis + twN;

                            twPlN.Transform(Transform.Rotation(twPlN.YAxis, YAxN, twPts[i]));

                            twPl = twPlN;
                            o_tweens.Add(twPl);
                        }
                    }
                }
                else
                {
                    // This branch needs factors in 0..1 over the whole span, so index-based
                    // factors are compressed here. For example, with 5 planes a factor of 2
                    // becomes 0.5.
                    if (!o_norm)
                    {
                        //convert tween factor range
                        double omin = 0;
                        double omax = holdP.Count - 1;
                        double nmin = 0;
                        double nmax = 1;

                        for (int i = 0; i < o_factors.Count; i++)
                        {
                            o_factors[i] = nmin + (o_factors[i] - omin) * (nmax - nmin) / (omax - omin);
                        }
                    }

                    //curve from all origins and lengths
                    double parAN;
                    double parBN;

                    // Only the first two origins set the curve direction, so the remaining planes
                    // are expected to follow the same order along the curve.
                    o_curve.ClosestPoint(holdP[0], out parAN);
                    o_curve.ClosestPoint(holdP[1], out parBN);

                    if (parAN > parBN)
                    {
                        o_curve.Reverse();
                    }

                    // All origins are projected after any reversal, and the trim runs from the
                    // smallest to the largest parameter so it covers every plane.
                    List<double> parPts = new List<double>();
                    for (int i = 0; i < holdP.Count; i++)
                    {
                        double parPt;
                        o_curve.ClosestPoint(holdP[i], out parPt);
                        parPts.Add(parPt);
                    }

                    var min = parPts.Min();
                    var max = parPts.Max();

                    Curve trim = o_curve.Trim(min, max);
                    trim.Domain = domaiN;

                    //get points on the curve for each tween factor

                    //set bounds to match curve
                    for (int i = 0; i < o_factors.Count; i++)
                    {
                        // Factors outside 0..1 snap to the trim's end points instead of
                        // extrapolating.
                        if (o_factors[i] <= 0)
                        {
                            twPt = trim.PointAtStart;
                        }
                        else if (o_factors[i] >= 1)
                        {
                            twPt = trim.PointAtEnd;
                        }
                        else if (o_weight)
                        {
                            // Weighted: the factor is used as the raw 0..1 parameter and left
                            // unchanged, since it is already comparable with the plane parameters
                            // below.
                            twPt = trim.PointAt(o_factors[i]);
                        }
                        else
                        {
                            twPt = trim.PointAtNormalizedLength(o_factors[i]);

                            //some precision is lost here if calling parAt so the factor is generated directly from trim
                            double parTw = 0;
                            // The length fraction is replaced by its matching curve parameter, so
                            // the segment search below compares parameters with parameters.
                            trim.NormalizedLengthParameter(o_factors[i], out parTw);
                            o_factors[i] = parTw;
                        }

                        twPts.Add(twPt);
                    }

                    //plane parameters for every plane on the seperated curve, used to compare factors as positions on the curve so we can accurately find the plane ranges
                    List<double> parPlsN = new List<double>();
                    // The first and last planes are fixed at 0 and 1, the ends of the trim, and
                    // interior origins are projected onto the trim. The search below treats this
                    // list as ascending.
                    parPlsN.Add(0);
                    for (int i = 1; i < holdP.Count - 1; i++)
                    {
                        double pNow = 0;
                        trim.ClosestPoint(holdP[i], out pNow);
                        parPlsN.Add(pNow);
                    }

                    parPlsN.Add(1);

                    for (int i = 0; i < o_factors.Count; i++)
                    {
                        int ind = 0;
                        double fac = 0;

                        //range between first and last planes
                        if (o_factors[i] <= 0)
                        {
                            ind = 0;
                        }
                        else if (o_factors[i] >= 1)
                        {
                            ind = holdP.Count - 2;
                        }
                        else
                        {
                            // Finds the first plane parameter at or beyond the factor and takes
                            // the segment that ends there. With parameters 0, 0.3, 0.7 and 1, a
                            // factor of 0.5 stops at k = 2, giving segment 1.
                            for (int k = 0; k < parPlsN.Count; k++)
                            {
                                if (o_factors[i] <= parPlsN[k])
                                {
                                    ind = k - 1;
                                    break;
                                }
                            }
                        }

                        //have to find the index for the parameters as plane locations on the normalized curve again in order to find our frame tween ranges, prone to minor precision loss

                        double oldfac = 0;
                        double oldmin = parPlsN[ind];
                        double oldmax = parPlsN[ind + 1];
                        double newfac = 0;
                        double newmin = 0;
                        double newmax = 1;
                        // Rescales the factor to a fraction within its segment; continuing the
                        // example, (0.5 - 0.3) / (0.7 - 0.3) = 0.5. The clamps below hold factors
                        // that were snapped to the ends at exactly 0 or 1.
                        double normfac = newfac + (o_factors[i] - oldmin) * (newmax - newfac) / (oldmax - oldmin);

                        if (normfac <= 0)
                        {
                            normfac = 0;
                        }

                        if (normfac >= 1)
                        {
                            normfac = 1;
                        }

                        //quat
                        if (o_quat)
                        {
                            //quat algorithm
                            Plane tA = new Plane(o_planes[ind]);
                            Plane tB = new Plane(o_planes[ind + 1]);

                            Plane tAA = new Plane(tA);

                            double angle = 0;
                            Vector3d axis = new Vector3d();
                            // Uses the same shortest-turn quaternion interpolation as the default
                            // branch, driven by normfac instead of the raw factor.
                            Quaternion.Rotation(tA, tB).GetRotation(out angle, out axis);
                            angle = angle > Math.PI ? angle - (2 * Math.PI) : angle;

                            tAA.Rotate(normfac * angle, axis, tAA.Origin);
                            Plane twAPl = new Plane(twPts[i], tAA.XAxis, tAA.YAxis);
                            twPl = twAPl;
                            o_tweens.Add(twPl);
                        }
                        else
                        {
                            //algorithm to tween and correct frame between components of plane
                            //tween X
                            Vector3d XA = o_planes[ind].XAxis;
                            Vector3d XB = o_planes[ind + 1].XAxis;
                            // Uses the same axis blending and Y correction as the default branch,
                            // scaled by the segment fraction normfac.
                            Vector3d twX = (XB - XA) * normfac;
                            Vector3d twXN = (XA + twX);
                            //tween Y
                            Vector3d YA = o_planes[ind].YAxis;
                            Vector3d YB = o_planes[ind + 1].YAxis;
                            Vector3d twY = (YB - YA) * normfac;
                            Vector3d twYN = (YA + twY);

                            //prelim tween plane
                            Plane twPlN = new Plane(twPts[i], twXN, twYN);

                            //correct Y for tween at center and upright framing

                            twYN.Unitize();
                            twPlN.YAxis.Unitize();

                            Vector3d twN = (twYN - twPlN.YAxis) * 0.5;
                            Vector3d YAxN = twPlN.YAxis + twN;

                            twPlN.Transform(Transform.Rotation(twPlN.YAxis, YAxN, twPts[i]));

                            twPl = twPlN;
                            o_tweens.Add(twPl);
                        }
                    }
                }

                // Runs once, after either branch has filled o_tweens; the single-plane case never
                // reaches this line.
                DA.SetDataList(0, o_tweens);
            }
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPlnsCrvIcon;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this fixed GUID.
            get { return new Guid("a3f62c55-8af6-497d-9255-40f4614d078a"); }
        }
    }
}
