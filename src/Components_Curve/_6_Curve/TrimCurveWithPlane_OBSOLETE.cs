using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Curve._6_Curve
{
    /// <summary>
    /// Splits a curve at its plane intersections and keeps the pieces on the positive side of the
    /// plane, or on the negative side when flipped.
    /// </summary>
    public class TrimCurveWithPlane_OBSOLETE : GH_Component
    {
        public TrimCurveWithPlane_OBSOLETE() : base("Trim Curve With Plane", "TrimCrvPln", "Trim (remove) the parts of a curve on one side of a plane.", "Braravel", "Curve") { } //This component has an issue where getting the closest point to all the split curves doesn't always result in closed curves, this is technically a desired feature but direct opposite of what I want. Could add a "keep closed curves closed" option as well that would snap to curve closed curve points, but I'm pretty sure their is a native grasshopper component that does this.

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Trimmed", "T", "Resulting trimmed curves", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at the plane curve intersection points", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the plane trimmed the curve, False if the plane did not trim the curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGH = null;
            Curve curve = null;
            if (!DA.GetData(0, ref curveGH)) { return; }
            if (!curveGH.IsValid) { return; }
            curveGH.CastTo(out curve);
            DA.GetData(0, ref curve);

            Plane plane = new Plane();
            DA.GetData(1, ref plane);

            bool flip = false;
            DA.GetData(2, ref flip);

            List<Curve> trimmedCurves = new List<Curve>();


            if (flip)
            {
                // Flipping reverses the plane normal, which switches which side gets a
                // non-negative signed distance below.
                plane.Flip();
            }

            bool trimmed = false;
            List<double> fullCurveParams = new List<double>();


            // Intersections are found within the document tolerance; ParameterA is the parameter
            // on the curve.
            var curveIntersect = Intersection.CurvePlane(curve, plane, DocumentTolerance()); //Better intersect function that allows for a non-Rhino plane

            if (curveIntersect == null || curveIntersect.Count == 0)
            {
                trimmed = false;
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Plane does not intersect the curve.");
                trimmedCurves.Add(curve);
            }
            else
            {
                trimmed = true;

                for (int i = 0; i < curveIntersect.Count; i++)
                {
                    // Parameters are kept in intersection order and are output unchanged as t.
                    fullCurveParams.Add(curveIntersect[i].ParameterA);
                }


                Curve[] fullCurveSplits = curve.Split(fullCurveParams);

                //This section is to narrow down the split curve bits further by eliminating further split jobs
                for (int i = 0; i < fullCurveSplits.Length; i++)
                {
                    Curve fullCurveSplit = fullCurveSplits[i];
                    // A piece is classified by its length midpoint, since its ends lie on the
                    // plane and have distance near zero.
                    Point3d splitMidPoint = fullCurveSplit.PointAtNormalizedLength(0.5);
                    double pointSigned = plane.DistanceTo(splitMidPoint);
                    // A piece whose midpoint lies exactly on the plane (distance 0) is kept.
                    if (pointSigned >= 0)
                    {
                        trimmedCurves.Add(fullCurveSplit);
                    }
                }
            }


            // Kept pieces that touch are joined, so one output can come from several split pieces.
            Curve[] mergedCurves = Curve.JoinCurves(trimmedCurves); //Merges curves after others were split out by the plane intersect


            DA.SetDataList(0, mergedCurves);
            DA.SetDataList(1, fullCurveParams);
            DA.SetData(2, trimmed);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTrimCrvPlnIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden; //This component is a bit odd
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("70f8310a-40da-4980-bb83-1dd246f87fcb"); }
        }
    }
}
