/*
 * Filters a list of planes by which side of a cutting plane their origins lie on. It keeps those
 * on the side the cutting plane's normal points to, or on the plane itself. Flip reverses that
 * side. When the test keeps every plane or none, the full list is returned with a False flag and a
 * remark. Otherwise the kept planes are returned in their original order with a True flag.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Plane._5_Plane
{
    public class TrimPlanesWithPlane_OBSOLETE : GH_Component
    {
        public TrimPlanesWithPlane_OBSOLETE() : base("Trim Planes With Plane", "TrimPlnsPln", "Trim (remove) the parts of a plane set on one side of a plane.", "Braravel", "Plane")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to trim", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Trimmed", "T", "Resulting trimmed plane set", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the plane trimmed the plane set, False if the plane did not trim the plane set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Input
            List<Plane> _iPlns = new List<Plane>();
            DA.GetDataList(0, _iPlns);

            Plane _iPln = new Plane();
            DA.GetData(1, ref _iPln);

            bool _iFlip = false;
            DA.GetData(2, ref _iFlip);

            // Solve Trim
            List<Plane> _oPlnsTrimmed = new List<Plane>();

            if (_iFlip == true)
            {
                // Flipping reverses the plane's normal, so every signed distance below changes
                // sign and the opposite side is kept.
                _iPln.Flip();
            }

            // Plane Origins
            List<Point3d> pPls = new List<Point3d>();
            for (int i = 0; i < _iPlns.Count; i++)
            {
                Point3d pPl = _iPlns[i].Origin;
                pPls.Add(pPl);
            }

            // Trim
            List<int> pPls_Tests = new List<int>();
            for (int i = 0; i < _iPlns.Count; i++)
            {
                // The signed distance is positive on the side the normal points to. A distance of
                // exactly 0 (an origin lying on the cutting plane) counts as kept.
                double Dist = _iPln.DistanceTo(pPls[i]);
                if (Dist >= 0.0)
                {
                    // Only indices are stored, so the kept planes keep their input order. For
                    // example, origins at z=-1, 0, 2 against WorldXY keep indices 1 and 2, and
                    // with Flip on they keep 0 and 1.
                    pPls_Tests.Add(i);
                }
            }

            // Add Trimmed Planes
            bool change = false;
            // Keeping all or none counts as no cut. An empty input list also lands here, because
            // both counts are zero.
            if (pPls_Tests.Count == 0 || pPls_Tests.Count == _iPlns.Count)
            {
                // A single plane is always kept or always dropped, so it can never be split.
                if (_iPlns.Count == 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Cannot cut one plane.");
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Plane does not intersect the plane set.");
                }
                
                change = false;
                _oPlnsTrimmed.AddRange(_iPlns);
            }
            else
            {
                change = true;
                // Copies the kept planes out by their stored indices.
                for (int i = 0; i < pPls_Tests.Count; i++)
                {
                    Plane trim = _iPlns[pPls_Tests[i]];
                    _oPlnsTrimmed.Add(trim);
                }
            }

            // Set Output                   
            DA.SetDataList(0, _oPlnsTrimmed);
            DA.SetData(1, change);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTrimPlnsPlnIcon; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get {return new Guid("0f66af77-152b-4f94-aa72-4ed505cf9369"); }
        }
    }
}
