using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using System.Drawing;
using Braravel.Properties;


namespace Braravel.Components.Components_Point._2_Point
{
    public class TweenThroughPointsOnCurve_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will bection automatically created.
        /// </summary>
        public TweenThroughPointsOnCurve_OBSOLETE_4()
          : base("Tween Through Points On Curve", "TwnThruPtsCrv", "Tween through a set of points on a curve, if points are not on the curve they will be pulled to it.", "Braravel", "Point")
        {
        }

        // This method registers all input parameters for this component.
        // Overrides RegisterInputParams from class GH_Component.
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P start, 1.0 = Point at P end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Point at index 0, Index number of last point = Point at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one point to the next point in the list is:" + Environment.NewLine + "Index number of a point = the point at that index, Index number of the next point = the next point in the list, factors between the point index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the curve between the point extremes without considering the locations of the input point set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
        }

        // This method registers all output parameters for this component.
        // Overrides RegisterOutputParams from class GH_Component.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on curve", GH_ParamAccess.list);
        }

        // This is the method that actually does the work.
        // Overrides SolveInstance from class GH_Component.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //get list of points from input
            List<Point3d> PointsInput = new List<Point3d>();
            DA.GetDataList(0, PointsInput);
            //get curve from input
            GH_Curve curveInput = null;
            // Stops without output if the curve input is missing or invalid.
            if (!DA.GetData(1, ref curveInput)) { return; }
            if (!curveInput.IsValid) { return; }
            Curve curve = null;
            curveInput.CastTo(out curve);
            // Reads the same input again straight into a Curve after the cast.
            DA.GetData(1, ref curve);
            //get tween factors from input
            List<double> FactorInput = new List<double>();
            DA.GetDataList(2, FactorInput);
            //get normalized boolean input
            bool Normalized = false;
            DA.GetData(3, ref Normalized);
            //get equalized boolean input
            bool Equalized = false;
            DA.GetData(4, ref Equalized);
            //get weighted boolean input
            bool Weighted = false;
            DA.GetData(5, ref Weighted);

            //initialize output tween list
            List<Point3d?> ResultTween = new List<Point3d?>();

            if (PointsInput.Count == 0) { return; }
            if (PointsInput.Count == 1) //check if user input one point
            {
                //add runtime error
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
            }
            else //normal operation
            {
                //line and degree 1 curves cannot be weighted
                if ((curve.IsLinear() || curve.Degree == 1) && Weighted)
                {
                    //add runtime warning
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
                }

                //create empty point to be used as a temp container for the tween point, for each iteration of the tween
                Point3d ResultTweenTemp = new Point3d();

                Interval TweenInterval = new Interval(0, 1);

                if (Equalized == false)
                {
                    //if normalized, convert tween factor domain (0-1) to the index domain of the points list
                    if (Normalized)
                    {
                        double oldMinTemp = 0;
                        double oldMaxTemp = 1;
                        double newMinTemp = 0;
                        double newMaxTemp = PointsInput.Count - 1;

                        for (int i = 0; i < FactorInput.Count; i++)
                        {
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
                            firstPointInt.Add((int)Math.Floor(FactorInput[j]));
                            pointFactor.Add(FactorInput[j] % 1);
                        }
                    }

                    //loop through each point in point list
                    for (int i = 0; i < FactorInput.Count; i++)
                    {
                        //get that point's closest parameter along curve for the current point
                        double paramFirstPointInt;
                        // Each pair's points are projected onto the curve to find where the
                        // segment starts and ends.
                        curve.ClosestPoint(PointsInput[firstPointInt[i]], out paramFirstPointInt);
                        //get that point's closest parameter along curve for the next point
                        double paramSecondPoint;
                        curve.ClosestPoint(PointsInput[firstPointInt[i] + 1], out paramSecondPoint);
                        //if the curve's parameter value for the first point is higher than the parameter value of the second point
                        if (paramFirstPointInt > paramSecondPoint)
                        {
                            //flip curve around
                            curve.Reverse();
                        }
                        //get params again because curve is reversed
                        double paramFirstPointIntNew;
                        curve.ClosestPoint(PointsInput[firstPointInt[i]], out paramFirstPointIntNew);
                        double paramSecondPointNew;
                        curve.ClosestPoint(PointsInput[firstPointInt[i] + 1], out paramSecondPointNew);
                        //trim curve at the current point location and the next point location
                        Curve curveSegment = curve.Trim(paramFirstPointIntNew, paramSecondPointNew);
                        //both points at the same curve location, the tween is that point
                        if (curveSegment == null)
                        {
                            ResultTween.Add(curve.PointAt(paramFirstPointIntNew));
                            continue;
                        }
                        //set the divsion interval domain to 0-1
                        curveSegment.Domain = TweenInterval;

                        //if weighted the point will be located on the curve at the parameter value of the factor, and wont be normalized by its length
                        if (Weighted)
                        {
                            ResultTweenTemp = curveSegment.PointAt(pointFactor[i]);
                        }
                        else //if not weighted the point will be located on the normalized curve at the parameter value of the factor
                        {
                            ResultTweenTemp = curveSegment.PointAtNormalizedLength(pointFactor[i]);
                        }
                        //add to output list
                        ResultTween.Add(ResultTweenTemp);
                    }
                }
                else //if user desired equalized tween (averaging out locations of the distribution of the given point set)
                {
                    //if not normalized, convert the index domain of the points list to tween factor domain (0-1)
                    if (Normalized == false)
                    {
                        double newMinTemp = 0;
                        double newMaxTemp = PointsInput.Count - 1;
                        double oldMinTemp = 0;
                        double oldMaxTemp = 1;

                        for (int i = 0; i < FactorInput.Count; i++)
                        {
                            FactorInput[i] = oldMinTemp + (FactorInput[i] - newMinTemp) * (oldMaxTemp - oldMinTemp) / (newMaxTemp - newMinTemp);
                        }
                    }

                    //trim curve at the most extreme points on the crv (averaging exteme points removes discrepancies in the original point set, e.g. the point set samples all along the curve instead of piling up at certain locations)
                    List<double> condensedParameterList = new List<double>();
                    for (int i = 0; i < PointsInput.Count; i++)
                    {
                        double paramTemp;
                        curve.ClosestPoint(PointsInput[i], out paramTemp);
                        condensedParameterList.Add(paramTemp);
                    }
                    // Trim by the smallest and largest parameters, so the input order of the
                    // points does not matter here.
                    Curve curveSegment = curve.Trim(condensedParameterList.Min(), condensedParameterList.Max());
                    //set the divsion interval domain to 0-1
                    curveSegment.Domain = TweenInterval;

                    //loop through each point in the point list
                    for (int i = 0; i < FactorInput.Count; i++)
                    {
                        //if point factor is less than 0
                        if (FactorInput[i] <= 0)
                        {
                            ResultTweenTemp = curveSegment.PointAtStart;
                        }
                        else if (FactorInput[i] >= 1) //if factor is equal to or greater than the end of the index
                        {
                            ResultTweenTemp = curveSegment.PointAtEnd;
                        }
                        else
                        {
                            //get point on discrepancy curve that is at the tween factors normalized location
                            if (Weighted)
                            {
                                ResultTweenTemp = curveSegment.PointAt(FactorInput[i]);
                            }
                            else
                            {
                                ResultTweenTemp = curveSegment.PointAtNormalizedLength(FactorInput[i]);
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
                return Resources.PfTwnThruPtsCrvIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8fdd9c39-781d-4768-a2cf-249e9debd6f2"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
    }
}
