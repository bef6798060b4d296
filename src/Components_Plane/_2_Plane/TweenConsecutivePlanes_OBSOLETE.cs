/*
 * Builds in-between planes for each consecutive pair in an input plane list, one for each factor,
 * as a Grasshopper component. SolveInstance reads the inputs and then works through every pair and
 * every factor. It first finds a tween origin, either by straight-line interpolation of the two
 * origins or on the matching segment of a degree-3 curve interpolated through all origins. It then
 * finds a tween orientation, either by blending the X and Y axis vectors or by turning the first
 * plane part of the way along the quaternion rotation onto the second. Results are ordered pair by
 * pair, so n planes and k factors give (n-1)*k planes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;

namespace Braravel.Components.Components_Plane._2_Plane
{
    public class TweenConsecutivePlanes_OBSOLETE : GH_Component
    {

        #region Constructors

        public TweenConsecutivePlanes_OBSOLETE()
            : base("Tween Consecutive Planes", "TwnConPlns", "Tween consecutively between a set of planes.",
                "Braravel", "Plane")
        {

        }

        #endregion

        #region Register Params

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween between", GH_ParamAccess.list);
            // The default of 0.5 gives the midpoint orientation and position of each pair; values
            // are not clamped, so factors outside 0..1 are passed straight into the blends below.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
            // Only the origin path depends on this value; orientation is blended the same way
            // whatever type is chosen.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear"+ Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes", GH_ParamAccess.list);
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Plane> Planes = new List<Plane>();
            DA.GetDataList(0, Planes);

            List<double> Factor = new List<double>();
            DA.GetDataList(1, Factor);

            int InterpolationType = 0;
            DA.GetData(2, ref InterpolationType);

            bool Quaternion = false;
            DA.GetData(3, ref Quaternion);

            List<Plane?> Result = new List<Plane?>();

            // With a single plane the pair loop below runs zero times, so this one null entry is
            // the whole output; an empty list also skips the loop and gives an empty output.
            if (Planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                //Add a blank nullable plane
                Result.Add(new Plane?());

            }

            // Any value outside 0..3 is replaced by 0 here, which is what lets the knot-style
            // lookup below index with InterpolationType - 1 without going out of range.
            if (InterpolationType < 0 || InterpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                InterpolationType = 0;
            }

            // Outer loop over pairs (i, i+1) and inner loop over factors, which sets the
            // pair-major order of the output list.
            for (int i = 0; i < (Planes.Count - 1); i++)
            {
                for (int x = 0; x < Factor.Count; x++)
                {
                    Point3d TweenPoint = new Point3d();

                    // Two planes always take the straight-line path, whatever interpolation type
                    // was asked for.
                    if (InterpolationType == 0 || Planes.Count < 3)
                    {
                        Point3d FromPoint = Planes[i].Origin;
                        Point3d ToPoint = Planes[i + 1].Origin;

                        // A factor of 0.25 moves a quarter of the way from the first origin to the
                        // second; factors above 1 or below 0 extrapolate along the same line.
                        Vector3d TV = (ToPoint - FromPoint) * Factor[x];

                        TweenPoint = FromPoint + TV;
                    }
                    else
                    {

                        List<Point3d> WorldPoints = new List<Point3d>();
                        foreach (Plane P in Planes)
                        {
                            Point3d WorldPoint = P.Origin;
                            WorldPoints.Add(WorldPoint);
                        }

                        // Index InterpolationType - 1 maps 1 to Chord, 2 to ChordSquareRoot and 3
                        // to Uniform knot spacing.
                        List<CurveKnotStyle> CurveKnotStyles = new List<CurveKnotStyle>() { CurveKnotStyle.Chord, CurveKnotStyle.ChordSquareRoot, CurveKnotStyle.Uniform };
                        Curve WorldCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(WorldPoints, 3, CurveKnotStyles[InterpolationType - 1]);

                        List<double> TSplits = new List<double>();

                        // Only the interior origins are used as split points, so splitting yields
                        // Planes.Count - 1 segments and segment i runs from plane i to plane i+1.
                        for (int y = 1; y < (WorldPoints.Count - 1); y++)
                        {
                            double WorldCurveParameter = 0;
                            WorldCurve.ClosestPoint(WorldPoints[y], out WorldCurveParameter);
                            TSplits.Add(WorldCurveParameter);
                        }

                        Curve[] SegmentedCurves = WorldCurve.Split(TSplits);

                        Interval AllDomain = new Interval(0, 1);

                        // Resetting the segment domain to 0..1 gives every segment the same
                        // parameter range, whatever part of the whole curve it came from.
                        SegmentedCurves[i].Domain = AllDomain;


                        // The factor is read as a fraction of the segment's arc length, so equal
                        // factor steps give equal distances along the segment.
                        TweenPoint = SegmentedCurves[i].PointAtNormalizedLength(Factor[x]);

                    }

                    if (Quaternion == false)
                    {
                        Vector3d PointFFXAxis = Planes[i].XAxis;
                        Vector3d PointFCXAxis = Planes[i + 1].XAxis;
                        Vector3d TweenXAxis = (PointFCXAxis - PointFFXAxis) * Factor[x];
                        Vector3d PointTXAxis = PointFFXAxis + TweenXAxis;

                        Vector3d PointFFYAxis = Planes[i].YAxis;
                        Vector3d PointFCYAxis = Planes[i + 1].YAxis;
                        Vector3d TweenYAxis = (PointFCYAxis - PointFFYAxis) * Factor[x];
                        Vector3d PointTYAxis = PointFFYAxis + TweenYAxis;

                        // This Plane constructor keeps the blended X direction and makes Y
                        // perpendicular to it, so its YAxis can differ from the blended Y vector.
                        Plane FinalTween = new Plane(TweenPoint, PointTXAxis, PointTYAxis);

                        PointTYAxis.Unitize();
                        FinalTween.YAxis.Unitize();
                        // DirectDir lies halfway between the plane's Y axis and the blended Y
                        // direction, and the rotation below turns the plane about the tween point
                        // toward it.
                        Vector3d DirectDirAdjust = (PointTYAxis - FinalTween.YAxis) * 0.5;
                        Vector3d DirectDir = FinalTween.YAxis + DirectDirAdjust;

                        FinalTween.Transform(Transform.Rotation(FinalTween.YAxis, DirectDir, TweenPoint));

                        Result.Add(FinalTween);
                    }
                    else
                    {

                        Plane FromP = new Plane(Planes[i]);
                        Plane ToP = new Plane(Planes[i + 1]);

                        Plane TweenQ = new Plane(FromP);

                        double AngleInRadians = 0;
                        Vector3d TweenVec = new Vector3d();

                        Quaternion PQuaternion = Rhino.Geometry.Quaternion.Rotation(FromP, ToP);
                        PQuaternion.GetRotation(out AngleInRadians, out TweenVec);
                        // Angles above pi are turned into their negative equivalent so the
                        // rotation goes the short way, e.g. 3pi/2 becomes -pi/2, and a factor of
                        // 0.5 then rotates by -pi/4.
                        AngleInRadians = AngleInRadians > Math.PI ? AngleInRadians - (2 * Math.PI) : AngleInRadians;

                        // The rotation is applied about the copy's own origin, so only its axes
                        // change; the origin is swapped for the tween point on the next step.
                        TweenQ.Rotate(Factor[x] * AngleInRadians, TweenVec, TweenQ.Origin);

                        Result.Add(new Rhino.Geometry.Plane(TweenPoint, TweenQ.XAxis, TweenQ.YAxis));

                    }
                }

               
            }

            DA.SetDataList(0, Result);

        }

        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPlnsIcon;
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
        /// Grasshopper identifies this component in saved files by this GUID, so changing it stops
        /// existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e7258444-7be5-4f9c-84a4-42fe7a3d2621"); }
        }

    }
}
