using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    /// <summary>
    /// Hidden component kept so existing definitions that reference its GUID still load; seams
    /// chain from curve to curve, with no snapping option.
    /// </summary>
    public class AlignCurveSeams_OBSOLETE : GH_Component
    {
        public AlignCurveSeams_OBSOLETE()
            : base("Align Curve Seams", "AliCrvSeams",
            "Align the seams for a set of closed curves starting from the first curve in the set (or optionally from a guide start point).",
            "Braravel", "Curve")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of closed curves to align seams of", GH_ParamAccess.list);
            pManager.AddPointParameter("Guide", "G", "Optional guide point for the start of the seam alignment (will override the seam point of the first curve in the set)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Seam", "t", "Parameter to adjust the seam of the first curve in the set (unless a guide point is used)", GH_ParamAccess.item, 0.0);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Aligned", "A", "Resulting curves with aligned seams", GH_ParamAccess.list);
            pManager.AddPointParameter("Seams", "S", "Points at the aligned curve seams", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with an aligned seam, False if curve is opened", GH_ParamAccess.list);
        }

        /// <summary>
        /// Seams are found for every curve first and applied afterwards, so each new seam is
        /// located on the unmodified curves.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curveSet = new List<Curve>();
            DA.GetDataList(0, curveSet);

            Point3d guidePt = new Point3d();
            DA.GetData(1, ref guidePt);

            double seam = 0.0;
            DA.GetData(2, ref seam);

            List<Interval> domains = new List<Interval>();
            for (int i = 0; i < curveSet.Count; i++)
            {
                Interval crvDom = curveSet[i].Domain; //get the original domains
                domains.Add(crvDom); //store the original domains
            }

            List<Point3d> newSeams = new List<Point3d>(); //create a blank list to store the new seam point
            List<double> changeSeam = new List<double>(); //create a blank list to store the change seam parameter for each curve
            List<bool> bools = new List<bool>(); //create a blank list to store the results of whether or not it is closed

            // Indexing the first curve throws when the list is empty; the seam parameter is used
            // as is and is not normalized to the domain.
            Point3d tempSeam = curveSet[0].PointAt(seam); //intialize a temporary seam location to align to based on a seam parameter of the first curve in the set unless a guide point is provided

            // GetData returns false when the optional guide input is empty, which is what tells a
            // real guide point apart from the default origin.
            bool guide = DA.GetData(1, ref guidePt); //check if a guide parameter was provided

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
                    bools.Add(false);
                }
                
                double tempPt; //create a temporary parameter of the curve, closest to the seam location
                // Open curves also get a closest parameter here, so every curve keeps an entry in
                // the index-aligned lists used below.
                curveSet[i].ClosestPoint(tempSeam, out tempPt); //get the temporary parameter of the curve, closest to the seam location

                newSeams.Add(curveSet[i].PointAt(tempPt)); //add it to the list of new seams
                changeSeam.Add(tempPt); //add the temporary parameter to the parameter list for the change seam iterations
                          
                // Chaining to the previous curve's seam means each curve aligns to its neighbour
                // rather than to the first curve, so a drift can build up across the set.
                tempSeam = curveSet[i].PointAt(tempPt); //set the temporary seam to this point for the next iteration
            }

            for (int i = 0; i < curveSet.Count; i++)
            {
                curveSet[i].ChangeClosedCurveSeam(changeSeam[i]);//change the curve seam for each of the curves according to the temporary seam map
                // Restoring the domain keeps the input parameterization, e.g. 0 to 10 stays 0 to
                // 10, even though the curve now starts at a different point.
                curveSet[i].Domain = domains[i]; //reset the domains
            }

            DA.SetDataList(0, curveSet);
            DA.SetDataList(1, newSeams);
            DA.SetDataList(2, bools);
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
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("dff4a6cf-7e15-4e68-a5be-97b8b55a9885"); }
        }
    }
}
