using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenThroughPoints : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will bection automatically created.
        /// </summary>
        public TweenThroughPoints()
          : base("Tween Through Points", "TwnThruPts", "Tween through a set of points.", "Braravel", "Point")
        {
        }

        // This method registers all input parameters for this component.
        // Overrides RegisterInputParams from class GH_Component.
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P start, 1.0 = Point at P end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Point at index 0, Index number of last point = Point at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one point to the next point in the list is:" + Environment.NewLine + "Index number of a point = the point at that index, Index number of the next point = the next point in the list, factors between the point index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input point set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input point set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        // This method registers all output parameters for this component.
        // Overrides RegisterOutputParams from class GH_Component.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point", GH_ParamAccess.list);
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

            //get normalized boolean input
            bool Normalized = false;
            DA.GetData(2, ref Normalized);
            //get equalized boolean input
            bool Equalized = false;
            DA.GetData(3, ref Equalized);
            //get weighted boolean input
            bool Weighted = false;
            DA.GetData(4, ref Weighted);

            //get loopback bool input
            bool Loopback = false;
            DA.GetData(5, ref Loopback);

            //get degree integer input
            int Degree = 0;
            DA.GetData(6, ref Degree);

            //get interpolation integer input
            int Interpolation = 0;
            DA.GetData(7, ref Interpolation);

            //initialize output tween list
            List<Point3d?> ResultTween = new List<Point3d?>();

            // With one point nothing is output at all, unlike the consecutive variant which
            // outputs a null.
            if (PointsInput.Count == 1) //check if user input one point
            {
                //add runtime error
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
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
                if (Degree <= 0 || Degree % 2 == 0)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, @"Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    //use next odd number
                    Degree++;
                }

                //lineartween or 1D linear path tween cannot be weighted
                if ((!(Interpolation != 0 && PointsInput.Count >= 3) || Degree == 1) && Weighted && !Equalized)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                //if the user input true for the loopback boolean, add the first input point to the points input list
                if (Loopback)
                {
                    // Repeating the first point closes the loop and adds one more pair, so with
                    // Normalized false the top index grows by one.
                    PointsInput.Add(PointsInput[0]);
                }

                //create empty point to be used as a temp container for the tween point, for each iteration of the tween
                Point3d ResultTweenTemp = new Point3d();

                Interval TweenInterval = new Interval(0, 1);

                //if we dont want linear interpolation or we have three or more points or are using a non linear tween path, initiate nurbs curve, this is where the tween path is created as a curve
                NurbsCurve TweenPathCurve = null;
                if (Equalized || !(Interpolation == 0 && PointsInput.Count < 3) || !(Degree == 1))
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

                //if the user did not desire an equalized tween
                if (Equalized == false)
                {
                    //if normalized, convert tween factor domain (0-1) to the index domain of the points list
                    if (Normalized)
                    {
                        double oldMinTemp = 0;
                        double oldMaxTemp = 1;
                        double newMinTemp = 0;
                        // With Normalized, factor 0..1 is stretched across the point indices; for
                        // 5 points, 0.5 becomes 2.0, the third point.
                        double newMaxTemp = PointsInput.Count - 1;

                        for (int i = 0; i < FactorInput.Count; i++)
                        {
                            // Factors are rescaled in place, so later steps see index-space
                            // values.
                            FactorInput[i] = newMinTemp + (FactorInput[i] - oldMinTemp) * (newMaxTemp - newMinTemp) / (oldMaxTemp - oldMinTemp);
                        }
                    }

                    //list of indexes in the input point list for each factor
                    List<int> firstPointInt = new List<int>();
                    //list of doubles for the distance between second point and and tween point with first point as the origin
                    List<double> pointFactor = new List<double>();

                    //evaluate first point in point list closest to factor input and the remainder
                    for (int j = 0; j < FactorInput.Count; j++)
                    {
                        //if factor is less than 0
                        if (FactorInput[j] <= 0)
                        {
                            firstPointInt.Add(0);
                            pointFactor.Add(0);
                        }
                        else if (FactorInput[j] >= PointsInput.Count - 1) //if factor is equal to or greater than the end of the index
                        {
                            firstPointInt.Add(PointsInput.Count - 2);
                            pointFactor.Add(1);
                        }
                        else
                        {
                            // Floor gives the pair's first index and the remainder gives the
                            // position within it, so 2.5 becomes pair 2 at 0.5.
                            firstPointInt.Add((int)Math.Floor(FactorInput[j]));
                            pointFactor.Add(FactorInput[j] % 1);
                        }
                    }

                    //if the tween path is linear (linear interpolation, fewer than 3 points or a degree 1 path)
                    if (!(Interpolation != 0 && PointsInput.Count >= 3) || Degree == 1)
                    {
                        //loop through each point in the point list
                        for (int i = 0; i < FactorInput.Count; i++)
                        {
                            //get direction vector
                            Vector3d direction = (PointsInput[firstPointInt[i] + 1] - PointsInput[firstPointInt[i]]) * pointFactor[i];

                            //add direction vector
                            ResultTweenTemp = PointsInput[firstPointInt[i]] + direction;
                            ResultTween.Add(ResultTweenTemp);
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
                            // Interior points are found on the path to split it into one segment
                            // per pair; their order must follow the path for segment indices to
                            // match the pairs.
                            TweenPathCurve.ClosestPoint(PointsInput[i], out parameterTemp);
                            paramList.Add(parameterTemp);
                        }

                        //convert curve to segments at the each point in the points list
                        Curve[] curveSegments = TweenPathCurve.Split(paramList);

                        for (int i = 0; i < FactorInput.Count; i++)
                        {
                            //normalize curve length and get point at factor
                            curveSegments[firstPointInt[i]].Domain = TweenInterval;

                            //if weighted the point will be located on the curve at the parameter value of the factor, and wont be normalized by its length
                            if (Weighted)
                            {
                                ResultTweenTemp = curveSegments[firstPointInt[i]].PointAt(pointFactor[i]);
                            }
                            else //if not weighted the point will be located on the normalized curve at the parameter value of the factor
                            {
                                ResultTweenTemp = curveSegments[firstPointInt[i]].PointAtNormalizedLength(pointFactor[i]);
                            }
                            //add to output list
                            ResultTween.Add(ResultTweenTemp);
                        }
                    }
                }
                else //tween factor evaluation along the defined path
                {
                    //if not normalized, convert the index domain of the points list to tween factor domain (0-1)
                    if (Normalized == false)
                    {
                        double newMinTemp = 0;
                        // Without Normalized, index factors are scaled into 0..1 along the whole
                        // path; for 5 points, 2.0 becomes 0.5.
                        double newMaxTemp = PointsInput.Count - 1;
                        double oldMinTemp = 0;
                        double oldMaxTemp = 1;

                        for (int i = 0; i < FactorInput.Count; i++)
                        {
                            // With exactly two points and Normalized false this divides by 1; the
                            // curve is always built when Equalized is true.
                            FactorInput[i] = oldMinTemp + (FactorInput[i] - newMinTemp) * (oldMaxTemp - oldMinTemp) / (newMaxTemp - newMinTemp);
                        }
                    }

                    //evaluate each factor along the whole tween path
                    for (int i = 0; i < FactorInput.Count; i++)
                    {
                        //if current point factor is less than 0
                        if (FactorInput[i] <= 0)
                        {
                            ResultTweenTemp = TweenPathCurve.PointAtStart;
                        }
                        else if (FactorInput[i] >= 1) //if factor is equal to or greater than the end of the index
                        {
                            ResultTweenTemp = TweenPathCurve.PointAtEnd;
                        }
                        else
                        {
                            //add point from curved path
                            if (Weighted)
                            {
                                // Weighted follows the curve parameter, which the domain set above
                                // makes 0..1, while the unweighted branch spaces by arc length.
                                ResultTweenTemp = TweenPathCurve.PointAt(FactorInput[i]);
                            }
                            else
                            {
                                ResultTweenTemp = TweenPathCurve.PointAtNormalizedLength(FactorInput[i]);
                            }
                        }

                        //add to output list
                        ResultTween.Add(ResultTweenTemp);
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
                return Resources.PfTwnThruPtsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2e50dc03-4fb7-4139-bfb8-4bcc31ef5f58"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
