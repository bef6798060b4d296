/*
 * Removes from a list of planes those whose origins lie on the negative side of a trim plane,
 * judged by the trim plane's normal. SolveInstance optionally flips the trim plane and records the
 * index of every plane whose origin has a signed distance of zero or more. It outputs those planes
 * with their indices; if the test keeps all or none, the input list is passed through whole and a
 * warning is raised instead.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._5_Plane
{
    /// <summary>
    /// Initializes a new instance of the PlaneTrimPlanes class.
    /// </summary>
    public class PlaneTrimPlanes : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PlaneTrimPlanes class.
        /// </summary>
        public PlaneTrimPlanes()
            : base("Plane Trim Planes", "PlnTrimPlns",
                "Trim (remove) the parts of a plane set on one side of a plane.",
                "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {         
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to trim", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            // Flip reverses the trim plane's normal, which swaps the kept side; origins lying
            // exactly on the plane are kept either way.
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Trimmed", "T", "Resulting trimmed plane set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input plane set of the planes that remained after the trim operation", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed the plane set, False if the plane did not trim the plane set", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> input_plane_list = new List<Plane>();
            DA.GetDataList(0, input_plane_list);

            Plane trim_plane = new Plane();
            DA.GetData(1, ref trim_plane);

            bool flip = new bool();
            DA.GetData(2, ref flip);

            List<Plane> output_plane_list = new List<Plane>();

            if(flip)
            {
                trim_plane.Flip();
            }

            List<Point3d> input_point_list = new List<Point3d>();
            for(int i = 0; i < input_plane_list.Count; i++)
            {
                Point3d origin_point = input_plane_list[i].Origin;

                input_point_list.Add(origin_point);
            }

            List<int> kept_index_list = new List<int>();
            for(int i = 0; i < input_plane_list.Count; i++)
            {
                // Only origins are tested, so each plane is kept or dropped whole. Example with
                // the world XY plane: origins at z=-1, 0 and 2 keep indices 1 and 2; with Flip the
                // distances become 1, 0 and -2, and indices 0 and 1 are kept.
                double distance = trim_plane.DistanceTo(input_point_list[i]);
                if(distance >= (double)0)
                {
                    kept_index_list.Add(i);
                }
            }

            bool cut = new bool();
            // A trim counts only when it splits the set; a single plane can never be split, hence
            // its own warning.
            if(kept_index_list.Count == 0 || kept_index_list.Count == input_plane_list.Count)
            {
                if(input_plane_list.Count == 1)
                {
                    this.AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, "Cannot cut one plane.");
                }
                else
                {
                    this.AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, "Plane does not intersect the plane set.");
                }

                cut = false;
                // Here the planes output are the whole input, but the index list still reflects
                // the side test, so it is empty when every origin fell on the removed side and
                // holds every index when all were kept.
                output_plane_list.AddRange(input_plane_list);
            }
            else
            {
                cut = true;
                // Kept planes keep their input order because kept_index_list was built in
                // ascending index order.
                for(int i = 0; i < kept_index_list.Count; i++)
                {
                    Plane trimmed_plane = input_plane_list[kept_index_list[i]];

                    output_plane_list.Add(trimmed_plane);
                }
            }

            DA.SetDataList(0, output_plane_list);
            DA.SetDataList(1, kept_index_list);
            DA.SetData(2, cut);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTrimPlnsPlnIcon;
            }
        }

        /// <summary>
        /// Exposes the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Provides the unique ID of the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("63feb907-dc12-4e22-a892-183716611b66"); }
        }
    }
}
