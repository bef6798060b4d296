/*
 * Cuts a Brep with a plane and keeps the part on one side, with a boolean input that picks the
 * side. SolveInstance orients the plane, calls Brep.Trim with the document tolerance and outputs
 * the resulting pieces. When nothing is cut, the input Brep is passed through unchanged, a warning
 * is shown and the Intersected output is false.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{ 
    public class PlaneTrimSurface : GH_Component
    {
        
        public PlaneTrimSurface()
            : base
            (
                "Plane Trim Surface",
                "PlnTrimSrf",
                "Trim (remove) the parts of a surface on one side of a plane, also works " +
                "with trimmed surfaces and polysurfaces (Breps).",
                "Braravel",
                "Surface"
            )
            { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to trim", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is a list because one trim can leave several separate pieces.
            pManager.AddBrepParameter("Trimmed", "T", "Resulting trimmed surface " +
                                      "(or polysurface (Brep))", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed the surface " +
                                         "(or polysurface (Brep)), False if the plane did not trim the surface (or polysurface (Brep))", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);

            Plane trimPlane = new Plane();
            DA.GetData(1, ref trimPlane);

            bool flipTrim = false;
            DA.GetData(2, ref flipTrim);

            List<Brep> allTrimmments = new List<Brep>();

            // Brep.Trim keeps the portion on the side opposite the plane's normal, so the plane is
            // flipped once by default to keep the part on the input plane's normal side. A true
            // Flip input flips it back, which keeps the other side.
            trimPlane.Flip();
            if (flipTrim) {trimPlane.Flip();}

            bool intersect = false;
            // An empty result array is taken to mean that the plane did not cut the Brep.
            Brep[] trimResult = sourceBrep.Trim(trimPlane, DocumentTolerance());
            if (trimResult.Length == 0)
            {
                intersect = false;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the surface.");
                // Passing the source through keeps the Trimmed output non-empty even when no cut
                // happened.
                allTrimmments.Add(sourceBrep);
            }
            else
            {
                intersect = true;
                allTrimmments.AddRange(trimResult);
            }

            DA.SetDataList(0, allTrimmments);
            DA.SetData(1, intersect);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTrimSrfPlnIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved Grasshopper definitions, so it must stay
            // fixed.
            get { return new Guid("{38A1310C-B2F7-44DA-948F-3D0A49BA4D89}"); }
        }
    }
}
