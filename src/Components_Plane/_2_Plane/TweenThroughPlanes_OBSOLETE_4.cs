/*
 * Places planes at chosen positions along a path through an ordered plane list, one for each
 * factor, as a Grasshopper component. SolveInstance builds a path through the plane origins: a
 * polyline or an interpolated curve, given a 0..1 domain. It then resolves each factor either
 * within one pair of neighbouring planes (not equalized) or along the whole path (equalized). Both
 * modes find, for each factor, the index of the lower plane and a local 0..1 fraction, put the
 * origin on the path, and orient the result by blending axes or by a partial quaternion rotation
 * between the two neighbours. Normalized picks a 0..1 or a 0..(plane count - 1) factor scale, and
 * Weighted picks curve parameters or arc length for spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;

namespace Braravel.Components.Components_Plane._2_Plane
{
    public class TweenThroughPlanes_OBSOLETE_4 : GH_Component
    {


        #region Constructors

        public TweenThroughPlanes_OBSOLETE_4()
            : base("Tween Through Planes", "TwnThruPlns", "Tween through a set of planes.",
                "Braravel", "Plane")
        {

        }

        #endregion

        #region Register Params

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input plane set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            // The value is cleaned up later: its absolute value is taken, and 0 or even values are
            // raised by one.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", GH_ParamAccess.list);
        }

        #endregion

        #region Solution

        /// <summary>
        /// Each factor adds exactly one plane to Result, in input order, in both the equalized and
        /// the non-equalized branch.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Plane> Planes = new List<Plane>();
            DA.GetDataList(0, Planes);

            List<double> Factor = new List<double>();
            DA.GetDataList(1, Factor);

            bool NormalizedBool = false;
            DA.GetData(2, ref NormalizedBool);

            bool EqualizedBool = false;
            DA.GetData(3, ref EqualizedBool);

            bool WeightedBool = false;
            DA.GetData(4, ref WeightedBool);

            int Degree = 0;
            DA.GetData(5, ref Degree);

            int InterpolationType = 0;
            DA.GetData(6, ref InterpolationType);

            bool Quaternion = false;
            DA.GetData(7, ref Quaternion);

            List<Plane?> Result = new List<Plane?>();
            //Initialize a blank plane
            Plane tween = new Plane();

            //Plane count check
            if (Planes.Count == 1)
            {
                // SetDataList is reached only in the else branch, so with one plane this component
                // assigns no output data at all.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");

            }
            else
            {

                //Interpolation type range check
                if (InterpolationType < 0 || InterpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    InterpolationType = 0;
                }

                //Degree value cleanup
                Degree = Math.Abs(Degree);

                // Examples after Math.Abs: 0 becomes 1, 4 becomes 5, -3 becomes 3 and is left
                // unchanged, and 2 becomes 3.
                if (Degree <= 0 || Degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    Degree++;
                }

                // The warning fires when weighting is asked for without equalizing, but the
                // non-equalized branch would use straight lines (linear type, fewer than three
                // planes) or a degree 1 path.
                if ((!((InterpolationType != 0) && (Planes.Count >= 3)) || (Degree == 1)) && WeightedBool && (!EqualizedBool))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                //Initialize variables
                List<Point3d> TweenPoints = new List<Point3d>();
                Point3d TweenPoint = new Point3d();
                Interval AllDomain = new Interval(0, 1);

                List<Point3d> WorldPoints = new List<Point3d>();
                foreach (Plane P in Planes)
                {
                    Point3d WorldPoint = P.Origin;
                    WorldPoints.Add(WorldPoint);
                }

                NurbsCurve WorldCurve = null;

                // The curve is left null only for a linear type with fewer than three points and
                // degree 1 when not equalized. Equalized mode later reads WorldCurve without a null check.
                if (((InterpolationType == 0) && (WorldPoints.Count < 3)) && Degree == 1 && !EqualizedBool)
                {
                    //skip this section if linear and less than 3 points
                }
                else
                {

                    //Create curve for evaluation
                    List<CurveKnotStyle> CurveKnotStyles = new List<CurveKnotStyle>() { CurveKnotStyle.Chord, CurveKnotStyle.ChordSquareRoot, CurveKnotStyle.Uniform };
                    // Type 0 gives a polyline through the origins, so the equalized branch walks
                    // straight segments; types 1 to 3 use the knot style at InterpolationType - 1
                    // with the cleaned-up degree.
                    if (InterpolationType == 0)
                    {
                        Polyline LinearCurve = new Polyline(WorldPoints);
                        WorldCurve = LinearCurve.ToNurbsCurve();
                    }
                    else
                    {
                        Curve InterpCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(WorldPoints, Degree, CurveKnotStyles[InterpolationType - 1]);
                        WorldCurve = InterpCurve.ToNurbsCurve();
                    }

                    //Reassigned domain because it was having a problem with using Curve's internal functions that used parameters as input
                    WorldCurve.Domain = AllDomain;

                }

                // Non-equalized mode resolves every factor to a pair index plus a local fraction,
                // so each tween depends only on its two neighbouring planes.
                if (EqualizedBool == false)
                {

                    List<int> ClampedIndexes;
                    List<double> ClampedFactors;

                    if (NormalizedBool == true)
                    {
                        double ClampedDomainMin = 0;
                        double ClampedDomainMax = 1;

                        double DomainMin = 0;
                        double DomainMax = Planes.Count - 1;

                        for (int i = 0; i < Factor.Count; i++)
                        {
                            // A 0..1 factor is stretched onto 0..(n-1); with 4 planes, 0.5 becomes
                            // 1.5, which is halfway between plane 1 and plane 2.
                            Factor[i] = (DomainMin) + (((Factor[i] - ClampedDomainMin) * (DomainMax - DomainMin)) / (ClampedDomainMax - ClampedDomainMin));
                        }
                    }

                    ClampedIndexes = new List<int>();
                    ClampedFactors = new List<double>();

                    for (int i = 0; i < Factor.Count; i++)
                    {

                        int FloorVal = 0;
                        double TweenVal = 0;

                        // Factors at or below 0 clamp to the start of the first pair, and factors
                        // at or above n-1 clamp to the end of the last pair (index n-2, fraction
                        // 1).
                        if (Factor[i] <= 0)
                        {
                            FloorVal = 0;
                            TweenVal = 0;
                        }
                        else if (Factor[i] >= (Planes.Count - 1))
                        {
                            FloorVal = Planes.Count - 2;
                            TweenVal = 1;
                        }
                        else
                        {
                            // For 1.5 the floor is 1 and the fraction 0.5; a whole number such as
                            // 2.0 gives index 2 and fraction 0, which is plane 2 itself.
                            FloorVal = (int)Math.Floor(Factor[i]);
                            TweenVal = Factor[i] % 1;
                        }

                        ClampedIndexes.Add(FloorVal);
                        ClampedFactors.Add(TweenVal);
                    }

                    // The curved segments are used only when the path is interpolated, has at
                    // least three planes and is not degree 1; otherwise the straight-line branch
                    // below is used.
                    if (((InterpolationType != 0) && (Planes.Count >= 3)) && (Degree != 1))
                    {
                        List<double> TSplits = new List<double>();
                        // Splitting at the closest-point parameters of the interior origins gives
                        // one segment per pair, so ClampedIndexes can index SegmentedCurves
                        // directly.
                        for (int i = 1; i < (WorldPoints.Count - 1); i++)
                        {
                            double WorldCurveParameter = 0;
                            WorldCurve.ClosestPoint(WorldPoints[i], out WorldCurveParameter);
                            TSplits.Add(WorldCurveParameter);
                        }

                        Curve[] SegmentedCurves = WorldCurve.Split(TSplits);

                        for (int i = 0; i < Factor.Count; i++)
                        {

                            // With the segment domain reset to 0..1, the local fraction can be
                            // used as a curve parameter in the weighted case.
                            SegmentedCurves[ClampedIndexes[i]].Domain = AllDomain;



                            if (WeightedBool == true)
                            {
                                // Weighted mode evaluates by parameter, so points bunch where the
                                // curve's parameterization is dense instead of being spaced by
                                // length.
                                TweenPoint = SegmentedCurves[ClampedIndexes[i]].PointAt(ClampedFactors[i]);
                                Interval CDomain = new Interval(0, ClampedFactors[i]);
                                double SegmentedLength = SegmentedCurves[ClampedIndexes[i]].GetLength(CDomain);


                                double ClampedDomainMin = 0; //Segmented min length
                                double ClampedDomainMax = SegmentedCurves[ClampedIndexes[i]].GetLength(); //Segmented max length
                                double DomainMin = 0; //0
                                double DomainMax = 1; //1

                                // The local fraction is replaced by the share of segment length up
                                // to the point, e.g. parameter 0.5 at 40% of the length becomes
                                // 0.4, so orientation follows the actual position.
                                ClampedFactors[i] = (DomainMin) + (((SegmentedLength - ClampedDomainMin) * (DomainMax - DomainMin)) / (ClampedDomainMax - ClampedDomainMin));
                            }
                            else
                            {
                                // Unweighted mode reads the fraction as a share of the segment's
                                // arc length, which spaces equal factor steps evenly along the
                                // segment.
                                TweenPoint = SegmentedCurves[ClampedIndexes[i]].PointAtNormalizedLength(ClampedFactors[i]);
                            }

                            TweenPoints.Add(TweenPoint);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Factor.Count; i++)
                        {
                            // Straight-line interpolation between the pair's two origins; with
                            // fraction 0.25 the point is a quarter of the way from the lower
                            // origin.
                            Vector3d FFMove = (WorldPoints[ClampedIndexes[i] + 1] - WorldPoints[ClampedIndexes[i]]) * ClampedFactors[i];
                            TweenPoint = WorldPoints[ClampedIndexes[i]] + FFMove;
                            TweenPoints.Add(TweenPoint);
                        }
                    }


                    
                    // Orientation uses the same pair index and (possibly reweighted) fraction as
                    // the origin, so both agree on where the tween lies.
                    for (int i = 0; i < Factor.Count; i++)
                    {

                        if (Quaternion == false)
                        {
                            Vector3d PointFFXAxis = Planes[ClampedIndexes[i]].XAxis;
                            Vector3d PointFCXAxis = Planes[ClampedIndexes[i] + 1].XAxis;
                            Vector3d TweenXAxis = (PointFCXAxis - PointFFXAxis) * ClampedFactors[i];
                            Vector3d PointTXAxis = PointFFXAxis + TweenXAxis;

                            Vector3d PointFFYAxis = Planes[ClampedIndexes[i]].YAxis;
                            Vector3d PointFCYAxis = Planes[ClampedIndexes[i] + 1].YAxis;
                            Vector3d TweenYAxis = (PointFCYAxis - PointFFYAxis) * ClampedFactors[i];
                            Vector3d PointTYAxis = PointFFYAxis + TweenYAxis;

                            // The constructor keeps the blended X and makes Y perpendicular to it;
                            // the steps below rotate the plane halfway toward the blended Y
                            // direction about its origin.
                            Plane FinalTween = new Plane(TweenPoints[i], PointTXAxis, PointTYAxis);

                            PointTYAxis.Unitize();
                            FinalTween.YAxis.Unitize();
                            Vector3d DirectDirAdjust = (PointTYAxis - FinalTween.YAxis) * 0.5;
                            Vector3d DirectDir = FinalTween.YAxis + DirectDirAdjust;

                            FinalTween.Transform(Transform.Rotation(FinalTween.YAxis, DirectDir, TweenPoints[i]));

                            tween = FinalTween;

                            Result.Add(tween);
                        }
                        else
                        {
                            Plane FromP = new Plane(Planes[ClampedIndexes[i]]);
                            Plane ToP = new Plane(Planes[ClampedIndexes[i] + 1]);

                            Plane TweenQ = new Plane(FromP);

                            double AngleInRadians = 0;
                            Vector3d TweenVec = new Vector3d();

                            Quaternion PQuaternion = Rhino.Geometry.Quaternion.Rotation(FromP, ToP);
                            PQuaternion.GetRotation(out AngleInRadians, out TweenVec);
                            // Angles above pi become their negative equivalent so the partial
                            // rotation takes the short way, e.g. 3pi/2 becomes -pi/2.
                            AngleInRadians = AngleInRadians > Math.PI ? AngleInRadians - (2 * Math.PI) : AngleInRadians;

                            TweenQ.Rotate(ClampedFactors[i] * AngleInRadians, TweenVec, TweenQ.Origin);

                            // Only the axes of the rotated copy are kept; its origin is replaced
                            // by the tween point found on the path.
                            tween = new Rhino.Geometry.Plane(TweenPoints[i], TweenQ.XAxis, TweenQ.YAxis);

                            Result.Add(tween);
                        }

                      
                    }
                }
                else
                {

                    // Equalized mode reads each factor along the whole path, whatever the pair
                    // boundaries, and only afterwards works out which pair it falls in.
                    List<double> TFactor;

                    //Unnormalized Domain
                    if (NormalizedBool == false)
                    {
                        double ClampedDomainMin = 0;
                        double ClampedDomainMax = WorldPoints.Count - 1;

                        double DomainMin = 0;
                        double DomainMax = 1;


                        for (int i = 0; i < Factor.Count; i++)
                        {
                            // Here the scale runs the other way: with 4 planes, a factor of 1.5
                            // becomes 0.5 on the whole path.
                            Factor[i] = (DomainMin) + (((Factor[i] - ClampedDomainMin) * (DomainMax - DomainMin)) / (ClampedDomainMax - ClampedDomainMin));
                        }
                    }

                    for (int i = 0; i < Factor.Count; i++)
                    {
                        if (Factor[i] <= 0)
                        {
                            TweenPoint = WorldCurve.PointAtStart;
                        }
                        else if (Factor[i] >= 1)
                        {
                            TweenPoint = WorldCurve.PointAtEnd;

                        }
                        else
                        {
                            if (WeightedBool == true)
                            {
                                // Weighted equalized mode treats the factor as a curve parameter
                                // directly and leaves it unchanged for the pair lookup below.
                                TweenPoint = WorldCurve.PointAt(Factor[i]);
                            }
                            else
                            {
                                // The point is placed at that share of total length, and Factor is
                                // overwritten with the matching curve parameter so the lookup
                                // below compares parameters with parameters.
                                TweenPoint = WorldCurve.PointAtNormalizedLength(Factor[i]);
                                double WorldCurveParameter = 0;
                                WorldCurve.NormalizedLengthParameter(Factor[i], out WorldCurveParameter);
                                Factor[i] = WorldCurveParameter;
                            }

                        }

                        TweenPoints.Add(TweenPoint);

                       
                    }

                    // TFactor holds the curve parameter of every plane origin, 0 for the first and
                    // 1 for the last, since the curve domain is 0..1.
                    TFactor = new List<double>();
                    TFactor.Add(0);
                    for (int i = 1; i < (Planes.Count - 1); i++)
                    {
                        double WorldCurveParameter = 0;
                        WorldCurve.ClosestPoint(WorldPoints[i], out WorldCurveParameter);
                        TFactor.Add(WorldCurveParameter);
                    }
                    TFactor.Add(1);

                    for (int i = 0; i < Factor.Count; i++)
                    {

                        int Floor = 0;

                        if (Factor[i] <= 0)
                        {
                            Floor = 0;

                        }
                        else if (Factor[i] >= 1)
                        {
                            Floor = Planes.Count - 2;

                        }
                        else
                        {
                            // The first entry at or above the factor marks the upper plane; with
                            // TFactor [0, 0.3, 0.7, 1] and factor 0.5 it stops at x = 2, so Floor
                            // is 1.
                            for (int x = 0; x < TFactor.Count; x++)
                            {
                                if (Factor[i] <= TFactor[x])
                                {
                                    Floor = x - 1;
                                    break;
                                }
                            }
                        }

                        double FALERP = 0;
                        //Raw Factor
                        double FARaw = Factor[i];

                        //Curve parameter at the floor plane
                        double FAMin = TFactor[Floor];
                        //Curve parameter at the next plane
                        double FAMax = TFactor[Floor + 1];

                        //Desired Minimum
                        double FFMin = 0;
                        //Desired Maximum
                        double FFMax = 1;

                        // The parameter is rescaled into the pair's local range; continuing the
                        // example, (0.5 - 0.3) / (0.7 - 0.3) gives 0.5.
                        FALERP = FFMin + (FARaw - FAMin) * (FFMax - FFMin) / (FAMax - FAMin);


                        // Factors left outside 0..1, which took the start or end branches above,
                        // map outside the pair's range and are clamped here to the pair's first or
                        // second plane.
                        if (FALERP <= 0)
                        {
                            FALERP = 0;
                        }
                        if (FALERP >= 1)
                        {
                            FALERP = 1;
                        }

                        if (Quaternion == false)
                        {
                            // Same axis-blend and half-way correction as in the non-equalized
                            // branch, driven by the local fraction FALERP.
                            Vector3d PointFFXAxis = Planes[Floor].XAxis;
                            Vector3d PointFCXAxis = Planes[Floor + 1].XAxis;
                            Vector3d TweenXAxis = (PointFCXAxis - PointFFXAxis) * FALERP;
                            Vector3d PointTXAxis = PointFFXAxis + TweenXAxis;

                            Vector3d PointFFYAxis = Planes[Floor].YAxis;
                            Vector3d PointFCYAxis = Planes[Floor + 1].YAxis;
                            Vector3d TweenYAxis = (PointFCYAxis - PointFFYAxis) * FALERP;
                            Vector3d PointTYAxis = PointFFYAxis + TweenYAxis;

                            Plane FinalTween = new Plane(TweenPoints[i], PointTXAxis, PointTYAxis);

                            PointTYAxis.Unitize();
                            FinalTween.YAxis.Unitize();
                            Vector3d DirectDirAdjust = (PointTYAxis - FinalTween.YAxis) * 0.5;
                            Vector3d DirectDir = FinalTween.YAxis + DirectDirAdjust;

                            FinalTween.Transform(Transform.Rotation(FinalTween.YAxis, DirectDir, TweenPoints[i]));

                            tween = FinalTween;

                            Result.Add(tween);
                        }
                        else
                        {
                            // Partial quaternion rotation from plane Floor toward plane Floor + 1
                            // by FALERP of the short-way angle, with the tween point as the new
                            // origin.
                            Plane FromP = new Plane(Planes[Floor]);
                            Plane ToP = new Plane(Planes[Floor + 1]);

                            Plane TweenQ = new Plane(FromP);

                            double AngleInRadians = 0;
                            Vector3d TweenVec = new Vector3d();

                            Quaternion PQuaternion = Rhino.Geometry.Quaternion.Rotation(FromP, ToP);
                            PQuaternion.GetRotation(out AngleInRadians, out TweenVec);
                            AngleInRadians = AngleInRadians > Math.PI ? AngleInRadians - (2 * Math.PI) : AngleInRadians;

                            TweenQ.Rotate(FALERP * AngleInRadians, TweenVec, TweenQ.Origin);

                            tween = new Rhino.Geometry.Plane(TweenPoints[i], TweenQ.XAxis, TweenQ.YAxis);

                            Result.Add(tween);
                        }

                        
                    }
                }

                DA.SetDataList(0, Result);

            }

        }

        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPlnsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while definitions that already
        /// contain it can still load it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Saved definitions refer to the component by this GUID, so it must stay fixed for them to
        /// keep loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("74aff2bc-47ba-4f4d-8c03-561595379b12"); }
        }

    }
}
