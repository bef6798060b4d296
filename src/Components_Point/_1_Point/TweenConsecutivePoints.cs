using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenConsecutivePoints : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will bection automatically created.
        /// </summary>
        public TweenConsecutivePoints()
          : base("Tween Consecutive Points", "TwnConPts", "Tween consecutively between a set of points.", "Braravel", "Point")
        {
        }

        // This method registers all input parameters for this component.
        // Overrides RegisterInputParams from class GH_Component.
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween between", GH_ParamAccess.list);
            // Several factors may be given; each one is applied to every pair of neighbouring
            // points.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input point set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        // This method registers all output parameters for this component.
        // Overrides RegisterOutputParams from class GH_Component.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points", GH_ParamAccess.list);
        }

        // This is the method that actually does the work.
        // Overrides SolveInstance from class GH_Component.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //get list of points from input
            List<Point3d> PointsInput = new List<Point3d>();
            DA.GetDataList(0, PointsInput);

            //get tween factors from input
            List<double> FactorInput = new List<double>();
            DA.GetDataList(1, FactorInput);

            //get weighted boolean input
            bool Weighted = false;
            DA.GetData(2, ref Weighted);

            //get loopback bool input
            bool Loopback = false;
            DA.GetData(3, ref Loopback);

            //get degree integer input
            int Degree = 0;
            DA.GetData(4, ref Degree);

            //get interpolation integer input
            int Interpolation = 0;
            DA.GetData(5, ref Interpolation);

            //initialize output tween list
            List<Point3d?> ResultTween = new List<Point3d?>();

            // A single point has no pair to tween, so one null is output; an empty list falls
            // through to the normal path and yields no tweens.
            if (PointsInput.Count == 1) //check if user input one point
            {
                //add runtime error
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                //append null to output for branch
                ResultTween.Add(null);
            }
            else //normal operation
            {
                //check for valid interpolation input
                if (Interpolation < 0 || Interpolation > 3)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    //use linear interpolation
                    Interpolation = 0;
                }

                //check for valid degree input
                Degree = Math.Abs(Degree);
                // An input of 0 or an even degree is raised by one, so 0 becomes 1 and 4 becomes
                // 5; Math.Abs runs first so -3 stays 3 and passes unchanged.
                if (Degree <= 0 || Degree % 2 == 0)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, @"Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    //use next odd number
                    Degree++;
                }

                //lineartween or 1D linear path tween cannot be weighted
                if ((!(Interpolation != 0 && PointsInput.Count >= 3) || Degree == 1) && Weighted)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                //if the user input true for the loopback boolean, add the first input point to the points input list
                if (Loopback)
                {
                    // Repeating the first point closes the path, so the last pair tweens from the
                    // final point back to the first and one extra group of results is produced.
                    PointsInput.Add(PointsInput[0]);
                }

                //create empty point to be used as a temp container for the tween point, for each iteration of the tween
                Point3d ResultTweenTemp = new Point3d();

                Interval TweenInterval = new Interval(0, 1);

                //if we dont want linear interpolation or we have three or more points or are using a non linear tween path, initiate nurbs curve, this is where the tween path is created as a curve
                NurbsCurve TweenPathCurve = null;
                // The curve is built whenever Degree is not 1, even for two points with linear
                // interpolation; in that case the path is still a polyline and only the
                // straight-line branch below reads it.
                if (!(Interpolation == 0 && PointsInput.Count < 3) || !(Degree == 1))
                {
                    //create list of knot parameters, function depends wether the user wants to loopback or not
                    List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                    if (!Loopback)
                    {
                        CurveKnotStyle style1 = CurveKnotStyle.Chord;
                        CurveKnotStyle style2 = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle style3 = CurveKnotStyle.Uniform;
                        knotStyle.Add(style1);
                        knotStyle.Add(style2);
                        knotStyle.Add(style3);
                    }
                    else
                    {
                        CurveKnotStyle style4 = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle style5 = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle style6 = CurveKnotStyle.UniformPeriodic;
                        knotStyle.Add(style4);
                        knotStyle.Add(style5);
                        knotStyle.Add(style6);
                    }

                    //if we want linear interpolation with more than 2 points and a degree higher than 1 (accurate on point locations but does not allow variable curvature of the path)
                    if (Interpolation == 0)
                    {
                        //create polyline from points list
                        Polyline tween = new Polyline(PointsInput);
                        //convert polyline to NurbsCurve
                        TweenPathCurve = tween.ToNurbsCurve();
                    }
                    else //for all other scenarios where curvature of the path is desired
                    {
                        //create NurbsCurve with degree (use Interpolation-1 as index because the list starts at 0)
                        Curve tween = Curve.CreateInterpolatedCurve(PointsInput, Degree, knotStyle[Interpolation - 1]);
                        TweenPathCurve = tween.ToNurbsCurve();
                    }

                    //set divsion interval domain to 0-1
                    TweenPathCurve.Domain = TweenInterval;
                }

                //if the tween path is linear (linear interpolation, fewer than 3 points or a degree 1 path)
                if (!(Interpolation != 0 && PointsInput.Count >= 3) || Degree == 1)
                {
                    // Straight-line tween: every factor is applied to every neighbouring pair, so
                    // n points and k factors give (n-1)*k results in pair order, and factors
                    // outside 0..1 extrapolate past the pair.
                    for (int i = 0; i < PointsInput.Count - 1; i++)
                    {
                        for (int j = 0; j < FactorInput.Count; j++)
                        {
                            //get direction vector
                            Vector3d direction = (PointsInput[i + 1] - PointsInput[i]) * FactorInput[j];

                            //add direction vector
                            ResultTweenTemp = PointsInput[i] + direction;
                            ResultTween.Add(ResultTweenTemp);
                        }
                    }
                }
                else //if user desired more than two input points and wants a curved path
                {
                    //create first parameter list with parameter at the curve start
                    List<double> paramList = new List<double> { 0 };

                    //starting at textbox point 1 until the end, check parameter on curve
                    for (int i = 1; i < PointsInput.Count - 1; i++)
                    {
                        double parameterTemp = 0;
                        // Each interior input point is located on the path so the path can be
                        // split into one segment per neighbouring pair; the start parameter 0 is
                        // added up front and the end needs no split.
                        TweenPathCurve.ClosestPoint(PointsInput[i], out parameterTemp);
                        paramList.Add(parameterTemp);
                    }

                    //convert curve to segments at the each point in the points list
                    Curve[] curveSegments = TweenPathCurve.Split(paramList);

                    //loop through each point in the point list
                    for (int i = 0; i < PointsInput.Count - 1; i++)
                    {
                        //loop through each factor
                        for (int j = 0; j < FactorInput.Count; j++)
                        {
                            //normalize curve length and get point at factor
                            curveSegments[i].Domain = TweenInterval;

                            //if weighted the point will be located on the curve at the parameter value of the factor, and wont be normalized by its length
                            if (Weighted)
                            {
                                // Weighted uses the raw parameter, so spacing follows the curve's
                                // parameterization and factors outside 0..1 are not clamped here.
                                ResultTweenTemp = curveSegments[i].PointAt(FactorInput[j]);
                            }
                            else //if not weighted the point will be located on the normalized curve at the parameter value of the factor
                            {
                                //normalized curve length
                                double factorTemp = FactorInput[j];
                                // PointAtNormalizedLength is limited to 0..1, so the factor is
                                // clamped; for example 1.4 gives the segment end point.
                                if (factorTemp < 0)
                                {
                                    factorTemp = 0;
                                }
                                else if (factorTemp > 1)
                                {
                                    factorTemp = 1;
                                }
                                ResultTweenTemp = curveSegments[i].PointAtNormalizedLength(factorTemp);
                            }
                            //add to output list
                            ResultTween.Add(ResultTweenTemp);
                        }
                    }
                }
                //set the output
                DA.SetDataList(0, ResultTween);
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfTwnConPtsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("20b0b555-f8f6-4372-be64-0d446429dd0f"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
