/*
 * Splits one curve at a set of parameters, or at the points' closest parameters when no parameters
 * are given. It keeps every other piece, like a dash pattern, and outputs the kept pieces and
 * their domains. The Alternate flag switches between keeping even-indexed and odd-indexed pieces.
 * When nothing is cut away, or no piece is kept, a remark is raised. In the case where no piece is
 * kept, the whole curve is returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class TrimCurveWithPoints_OBSOLETE_2 : GH_Component
    {
        public TrimCurveWithPoints_OBSOLETE_2() : base("Trim Curve With Points", "TrimCrvPts", "Trim a curve with a set of points (or optionally a set of parameters) like a dash pattern, if points are not on the curve they will be pulled to it.", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Points to trim with", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Optional parameters to trim with instead of points (will override points if points are also input)", GH_ParamAccess.list);

            pManager.AddBooleanParameter("Alternate", "A", "Alternate the trimming pattern to switch which parts of the curve get trimmed away", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Trimmed", "T", "Resulting trimmed curves", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Sub-Domains", "S", "Curve sub-domain for each remaining part of the curve after trimming", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGH = null;
            Curve curve = null;
            if(!DA.GetData(0, ref curveGH)) { return; }
            if(!curveGH.IsValid) { return; }
            curveGH.CastTo(out curve);
            DA.GetData(0, ref curve);
            

            List<Point3d> points = new List<Point3d>();
            // Points are optional. Points off the curve are pulled onto it below by ClosestPoint.
            DA.GetDataList(1, points);

            List<double> fullCurveParams = new List<double>();
            DA.GetDataList(2, fullCurveParams);

            bool alternate = false;
            DA.GetData(3, ref alternate);

            List<Curve> trimmedCurves = new List<Curve>();
            List<Interval> subDomains = new List<Interval>();
            Curve[] splitCurves = null;

            // Reads the parameters a second time for the return value, which is true when the
            // optional input has data. Parameters then take precedence over points.
            bool remapProvided = DA.GetDataList(2, fullCurveParams);
            if (remapProvided) //If a remap guide exists then this takes precedence in grasshopper and overrides the point guide assignment
            {
                splitCurves = curve.Split(fullCurveParams);
            }
            else
            {
                List<double> fullCurveParamsFromPts = new List<double>();
                for (int i = 0; i < points.Count; i++)
                {
                    double fullCurveParam = new double(); 
                    // Each point maps to the parameter of its closest point on the curve, so
                    // points off the curve are projected onto it.
                    curve.ClosestPoint(points[i], out fullCurveParam);
                    fullCurveParamsFromPts.Add(fullCurveParam);
                }

                // If Split returns null, it is replaced by an empty array. The loops below then
                // run zero times, and the no-trim branch returns the original curve.
                splitCurves = curve.Split(fullCurveParamsFromPts) ?? new Curve[0];
            }

            // Pieces are kept by index parity. With three cut points on an open curve there are
            // four pieces, 0 to 3: the default keeps 0 and 2, and Alternate keeps 1 and 3.
            if (!alternate) //Sorts out alternating trimmed bits or not
            {
                for (int i = 0; i < splitCurves.Length; i += 2)
                {
                    trimmedCurves.Add(splitCurves[i]);
                    // The Domain of each kept piece is output in the same order as the pieces.
                    subDomains.Add(splitCurves[i].Domain);
                }
            }
            
            else
            {
                for (int i = 1; i < splitCurves.Length; i += 2)
                {
                    trimmedCurves.Add(splitCurves[i]);
                    subDomains.Add(splitCurves[i].Domain);
                }
            }

            // A single kept piece as long as the input means the cuts removed nothing. An empty
            // result also counts as no trimming; for example, Alternate with an uncut curve keeps
            // no piece because index 1 does not exist.
            if ((trimmedCurves.Count == 1 && trimmedCurves[0].GetLength() == curve.GetLength()) || trimmedCurves.Count == 0) //If nothing was trimmed
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No trimming occured.");
                if (trimmedCurves.Count == 0) //if no curves are output, this at least returns the original curve
                {
                    // The original curve and its full domain are output so the Trimmed and
                    // Sub-Domains lists are never empty.
                    trimmedCurves.Add(curve);
                    subDomains.Add(curve.Domain);
                }
            }


            DA.SetDataList(0, trimmedCurves);
            DA.SetDataList(1, subDomains);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTrimCrvPtsIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden; //This component is redundant since Curve Remap
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it breaks existing files that use it.
            get { return new Guid("aeccbf8f-a50a-4b6c-be73-53b26d0bcd42"); }
        }
    }
}
