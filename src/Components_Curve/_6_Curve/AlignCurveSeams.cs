using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._6_Curve
{
    /// <summary>
    /// Seams are collected first and applied afterwards; open curves are reported false in the
    /// Result output, and a seam change is still requested for them.
    /// </summary>
    public class AlignCurveSeams : GH_Component
    {
        public AlignCurveSeams()
            : base("Align Curve Seams", "AliCrvSeams",
            "Iteratively or non-iteratively align the seams for a set of closed curves starting from the first curve in the set (or optionally from a guide start point) with the option of snapping to corners, if curve is not closed it will output with no change.",
            "Braravel", "Curve")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of closed curves to align seams of", GH_ParamAccess.list);
            pManager.AddPointParameter("Guide", "G", "Optional guide point for the start of the seam alignment (will override the seam location of the first curve in the set)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Seam", "t", "Parameter to adjust the seam of the first curve in the set (unless a guide point is used)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Snap", "S", "If curve has corners, snap the aligned seam to the closest corner or kink", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Iterative", "I", "If True, each curves seam is aligned sequentially to the adjusted seam of the previous curve in the set" + Environment.NewLine +
                "If False, each curves seam is aligned directly to the first curves seam or to the optional guide start point", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Aligned", "A", "Resulting curves with aligned seams", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Points at the aligned curve seams", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with an aligned seam, False if curve is opened", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curveSet = new List<Curve>();
            DA.GetDataList(0, curveSet);

            Point3d guidePt = new Point3d();
            DA.GetData(1, ref guidePt);

            double seam = 0.0;
            DA.GetData(2, ref seam);

            bool snap = false;
            DA.GetData(3, ref snap);

            bool iterate = false;
            DA.GetData(4, ref iterate);

            List<Interval> domains = new List<Interval>();
            for (int i = 0; i < curveSet.Count; i++)
            {
                Interval crvDom = curveSet[i].Domain; //get the original domains
                domains.Add(crvDom); //store the original domains
            }

            List<Point3d> newSeams = new List<Point3d>(); //create a blank list to store the new seam point
            List<double> changeSeam = new List<double>(); //create a blank list to store the change seam parameter for each curve
            List<bool> bools = new List<bool>(); //create a blank list to store the results of whether or not it is closed

            // Default start is the first curve's start point; an empty list throws here.
            Point3d tempSeam = curveSet[0].PointAtStart; //intialize a temporary seam location at the start of the first curve in the set unless a seam parameter or a guide point is provided

            // Precedence is guide point, then seam parameter, then the start point, because a
            // guide overrides a parameter set just before it.
            bool param = DA.GetData(2, ref seam); //check if a seam parameter was provided
            bool guide = DA.GetData(1, ref guidePt); //check if a guide parameter was provided

            if (param)
            {
                tempSeam = curveSet[0].PointAt(seam); //set the initial seam location to the seam parameter
            }
            if (guide)
            {
                tempSeam = guidePt; //unless the guide point was provided
            }

            for (int i = 0; i < curveSet.Count; i++)
            {
                if (curveSet[i].IsClosed == true)
                {
                    bools.Add(true);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve set includes open curves, open curves do not have a seam so they will not be adjusted.");
                    bools.Add(false);
                }

                double tempPt = 0.00; //create a temporary parameter of the curve, closest to the seam location
                
                List<Point3d> ptSet = CornerPts(curveSet[i]); //get corner points in the curve if it has them

                // Snapping needs at least two corners; with one or none, the plain closest point
                // is used instead.
                if (snap && ptSet.Count > 1)
                {
                    Point3dList crvList = new Point3dList(ptSet);
                    int ptInd = crvList.ClosestIndex(tempSeam);
                    // The corner is turned back into a parameter on the curve itself, because the
                    // corners come from a duplicate that may have been reversed.
                    curveSet[i].ClosestPoint(crvList[ptInd], out double parameter);

                    tempPt = parameter;
                }
                else
                {
                    curveSet[i].ClosestPoint(tempSeam, out double parameter); //get the temporary parameter of the curve, closest to the seam location
                    tempPt = parameter;
                }

                newSeams.Add(curveSet[i].PointAt(tempPt)); //add it to the list of new seams
                changeSeam.Add(tempPt); //add the temporary parameter to the parameter list for the change seam iterations
                          
                // When not iterating, every curve aligns to the same starting location, so no
                // drift builds up across the set.
                if (iterate == true)
                {
                    tempSeam = curveSet[i].PointAt(tempPt); //set the temporary seam to this point for the next iteration
                }
            }

            for (int i = 0; i < curveSet.Count; i++)
            {
                curveSet[i].ChangeClosedCurveSeam(changeSeam[i]);//change the curve seam for each of the curves according to the temporary seam map
                curveSet[i].Domain = domains[i]; //reset the domains
            }

            DA.SetDataList(0, curveSet);
            DA.SetDataList(1, newSeams);
            DA.SetDataList(2, bools);
        }

        /// <summary>
        /// Collects points where the tangent really turns, skipping C1 breaks whose tangents on
        /// both sides stay parallel.
        /// </summary>
        public List<Point3d> CornerPts(Curve curve)
        {
            List<Point3d> cpts = new List<Point3d>();

            Curve curveDup = curve.DuplicateCurve();

            // A duplicate is used so the input curve is never reversed. Reversing keeps the start
            // point of a closed curve while changing the direction of travel.
            if (curveDup.Domain.T0 < 0)
            {
                curveDup.Reverse();
            }

            double min = curveDup.Domain.Min;
            double max = curveDup.Domain.Max;

            double t = min;

            // The small offset samples tangents just either side of a break, for example t±1e-8.
            double tolerance = 0.00000001;

            Continuity cBreakType = Rhino.Geometry.Continuity.C1_locus_continuous;

            //if start pt not included, add
            if (!curveDup.IsClosed)
            {
                cpts.Add(curveDup.PointAt(min));
            }

            while (min < max && curveDup.GetNextDiscontinuity(cBreakType, min, max, out t))
            {
                min = t;

                // For an open curve, a break found at the domain end is the end point and is
                // always added as a corner.
                if (t < max | curveDup.IsClosed)
                {
                    // The modulo by the domain length, taken from the domain start, wraps
                    // t - tolerance around to the domain end for closed curves, e.g. t=0 on a
                    // domain 0 to 10 samples 9.99999999.
                    Vector3d v0 = curveDup.TangentAt(curveDup.Domain.Min + (t - tolerance - curveDup.Domain.Min + curveDup.Domain.Length) % curveDup.Domain.Length);
                    Vector3d v1 = curveDup.TangentAt(curveDup.Domain.Min + (t + tolerance - curveDup.Domain.Min) % curveDup.Domain.Length);

                    double angle = Vector3d.VectorAngle(v0, v1);

                    if (angle > 0 && v0.IsParallelTo(v1) == 0)
                    {
                        cpts.Add(curveDup.PointAt(t));
                    }
                }
                else
                {
                    cpts.Add(curveDup.PointAt(t));
                }
            }

            return cpts;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfAliCrvSeamsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("9fa50b1c-a829-46c8-b505-10894010de9c"); }
        }
    }
}
