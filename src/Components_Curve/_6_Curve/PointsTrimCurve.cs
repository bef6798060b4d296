/*
 * Cuts a curve like a dash pattern: it splits the curve at given parameters, or at the
 * closest-point parameters of given points, and keeps every other piece. Parameters win when both
 * are supplied, because a successful parameter read alone selects that branch. The flip input
 * chooses between the even-indexed and the odd-indexed pieces, and each kept piece is output
 * together with its domain. If nothing is kept, or the one kept piece is as long as the whole
 * curve, the result is reported as not intersected.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Windows.Forms;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class PointsTrimCurve : GH_Component
    {

        public PointsTrimCurve()
            : base("Points Trim Curve", "PtsTrimCrv", "Trim a curve with a set of points " +
                "(or optionally a set of parameters) like a dash pattern, if points are " +
                "not on the curve they will be pulled to it.", "Braravel", "Curve")
        {
        }

        //Parameter Names and Descriptions

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to trim"
                , GH_ParamAccess.item);

            pManager.AddPointParameter("Points", "P", "Points to trim with", GH_ParamAccess.list);

            pManager.AddNumberParameter("Parameters", "t", "Optional parameters to trim"
                + " with instead of points (will override points if points are also input)", 
                GH_ParamAccess.list);

            pManager.AddBooleanParameter("Flip", "F", "Flip the trimming pattern to switch"
                + " which parts of the curve get trimmed away", GH_ParamAccess.item
                , false);

            //Setting points and parameters to optional value
            pManager[1].Optional = true;
            // With both inputs optional, the component can solve with neither; the points branch
            // then splits with an empty parameter list.
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddCurveParameter("Trimmed", "T", "Resulting trimmed curves", GH_ParamAccess.list);

            pManager.AddIntervalParameter("Sub-Domains", "S", "Curve sub-domain for"
                + " each remaining part of the curve after trimming", 
                GH_ParamAccess.list);

            pManager.AddBooleanParameter("Intersected", "I", "True if the points"
                + " trimmed the curve, False if the points did not trim the curve",
                GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Declaring input variables
            Curve C = null;
            GH_Curve ghCurve = null;
            if (!DA.GetData(0, ref ghCurve)) { return; }
            if (!ghCurve.IsValid) { return; }
            ghCurve.CastTo<Curve>(out C);
            DA.GetData(0, ref C);

            List<Point3d> Points = new List<Point3d>();
            DA.GetDataList(1, Points);

            List<double> Parameters = new List<double>();
            DA.GetDataList(2, Parameters);

            bool Flip = false;
            DA.GetData(3, ref Flip);

            //Declaring output variables
            List<Curve> splitSegments = new List<Curve>();
            List<Interval> segmentSubDomains = new List<Interval>();
            // Starts true and is cleared only by the no-intersection check below.
            bool intersected = true;

            //Splitting curve at parameters

            Curve[] trimmedCurves = null;

            // This second read returns whether the parameter input delivered any data, which picks
            // the branch; the list itself was already filled by the first read.
            bool paramInput = DA.GetDataList(2, Parameters);

            if (paramInput)
            {
                trimmedCurves = C.Split(Parameters);
            }
            else
            {
                List<double> inputPointsParam = new List<double>();

                // ClosestPoint projects each point onto the curve and only its parameter is kept,
                // so a point off the curve still cuts at its nearest curve location.
                for (int i = 0; i < Points.Count; i++)
                {
                    double inputPointsParamOne;

                    //Setting input points to curve
                    bool inputPointsTest = C.ClosestPoint(Points[i], out inputPointsParamOne);

                    inputPointsParam.Add(inputPointsParamOne);
                }

                // A null from Split becomes an empty array, so the selection loops below then run
                // zero times.
                trimmedCurves = C.Split(inputPointsParam) ?? new Curve[0];
            }

            //Flipping trim end
            if (Flip == false)
            {
                // Stepping by 2 keeps alternate pieces. For example, three cuts inside the domain
                // give pieces 0 to 3: unflipped keeps 0 and 2, flipped keeps 1 and 3.
                for (int ii = 0; ii < trimmedCurves.Length; ii += 2)
                {
                    //Adding curves
                    splitSegments.Add(trimmedCurves[ii]);

                    //Adding subdomains
                    segmentSubDomains.Add(trimmedCurves[ii].Domain);
                }
            }
            else
            {
                for (int ii = 1; ii < trimmedCurves.Length; ii += 2)
                {
                    //Adding curves
                    splitSegments.Add(trimmedCurves[ii]);

                    //Adding subdomains
                    segmentSubDomains.Add(trimmedCurves[ii].Domain);
                }
            }

            // The length comparison catches a split that left one piece spanning the whole curve;
            // since && binds tighter than ||, an empty selection also lands here.
            if (splitSegments.Count == 1 && splitSegments[0].GetLength() == C.GetLength() 
                || splitSegments.Count == 0)
            {
                //No intersection
                intersected = false;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Points do not intersect the curve.");

                //Error checks show no intersections
                if (splitSegments.Count == 0)
                {
                    // The input curve is added only when nothing was kept; a single full-length
                    // piece is output as it is.
                    splitSegments.Add(C);
                    segmentSubDomains.Add(C.Domain);
                }
            }

            DA.SetDataList(0, splitSegments);
            DA.SetDataList(1, segmentSubDomains);
            DA.SetData(2, intersected);

        }

        //Icon, Exposure, & GUID

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTrimCrvPtsIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override System.Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so it
            // must stay the same.
            get { return new System.Guid("be907708-07eb-456c-9f92-40f2ce6d3745"); }
        }
    }
}
