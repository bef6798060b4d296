/*
 * Cuts a list of planes with a plane offset from a mirror plane, keeps the planes on one side,
 * moves them and adds a mirrored copy of each. SolveInstance optionally flips the mirror plane,
 * derives a reach plane by moving it along its normal and an offset plane beyond that, and keeps
 * the planes whose origins lie on or above the reach plane. It then translates each kept plane by
 * the offset and mirrors it across the mirror plane itself. The output lists all translated planes
 * first and their mirrors second, so the split index lands at the boundary.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._5_Plane
{
    /// <summary>
    /// Initializes a new instance of the MirrorCutPlanes class.
    /// </summary>
    public class MirrorCutPlanes : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the MirrorCutPlanes class.
        /// </summary>
        public MirrorCutPlanes()
            : base("Mirror Cut Planes", "MirCutPlns",
                "Cut a set of planes with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.",
                "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {         
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to mirror cut", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the plane set cut gets mirrored across", GH_ParamAccess.item);
            // Reach and Offset are both measured along the mirror plane's normal after any flip,
            // so negative values move the reach and offset planes to the other side.
            pManager.AddNumberParameter("Reach", "R", "Planes within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept planes from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            // Keep matters only when no plane origin lies on the kept side; otherwise it is
            // ignored.
            pManager.AddBooleanParameter("Keep", "K", "Keep the plane set and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Mirror Cut", "M", "Resulting mirror cut plane set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index" + Environment.NewLine + Environment.NewLine + "To split the mirror cut plane set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane set was intersected by the mirror cut, False if the plane set was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> input_plane_list = new List<Plane>();
            DA.GetDataList(0, input_plane_list);

            Plane mirror_plane = new Plane();
            DA.GetData(1, ref mirror_plane);

            double reach = new double();
            DA.GetData(2, ref reach);

            double offset = new double();
            DA.GetData(3, ref offset);

            bool flip = new bool();
            DA.GetData(4, ref flip);

            bool keep = new bool();
            DA.GetData(5, ref keep);

            List<Plane> output_plane_list = new List<Plane>();

            // Flipping first reverses the normal used for the reach move, the side test and the
            // offset translation, so one toggle swaps which side is kept.
            if(flip)
            {
                mirror_plane.Flip();
            }

            Plane reach_plane = new Plane(mirror_plane);
            if(reach != 0)
            {
                reach_plane.Transform(Transform.Translation(mirror_plane.ZAxis * reach));
            }

            // The offset plane starts from the reach plane, so with reach 2 and offset 1 along +Z
            // it sits 3 units from the mirror plane; it is only an output and no kept plane is
            // positioned from it.
            Plane offset_plane = new Plane(reach_plane);
            if(offset != 0)
            {
                offset_plane.Transform(Transform.Translation(mirror_plane.ZAxis * offset));
            }

            List<Point3d> input_point_list = new List<Point3d>();
            for(int i = 0; i < input_plane_list.Count; i++)
            {
                Point3d origin_point = input_plane_list[i].Origin;

                input_point_list.Add(origin_point);
            }

            // Plane.DistanceTo gives a signed distance, so origins on the normal side of the reach
            // plane or exactly on it are kept. Example: mirror plane at world XY with reach 2
            // drops an origin at z=1 and keeps one at z=3.
            List<int> kept_index_list = new List<int>();
            for(int i = 0; i < input_plane_list.Count; i++)
            {
                double distance = reach_plane.DistanceTo(input_point_list[i]);
                if(distance >= (double)0)
                {
                    kept_index_list.Add(i);
                }
            }

            List<Plane> kept_plane_list_1 = new List<Plane>();
            List<Plane> kept_plane_list_2 = new List<Plane>();
            bool cut = false;
            // When every origin is kept nothing was cut away, so cut stays false even though all
            // planes are mirrored.
            if(kept_index_list.Count == input_plane_list.Count)
            {
                cut = false;
                for(int i = 0; i < input_plane_list.Count; i++)
                {
                    Plane kept_plane_1 = input_plane_list[i];
                    // Offset moves each kept plane from its own position along the mirror normal,
                    // not onto the offset plane; continuing the example with offset 1, the plane
                    // at z=3 moves to z=4.
                    kept_plane_1.Transform(Transform.Translation(mirror_plane.ZAxis * offset));
                    kept_plane_list_1.Add(kept_plane_1);

                    // Plane is a struct, so this assignment copies the moved plane and mirroring
                    // the copy leaves kept_plane_1 as it is. Across the world XY mirror the z=4
                    // plane lands at z=-4, since the mirror uses mirror_plane rather than the
                    // reach plane.
                    Plane kept_plane_2 = kept_plane_1;
                    kept_plane_2.Transform(Transform.Mirror(mirror_plane));
                    kept_plane_list_2.Add(kept_plane_2);
                }
            }
            else if(kept_index_list.Count == 0)
            {
                // With no origin on the kept side and Keep false, both lists stay empty, so the
                // outputs are an empty set and split index 0.
                cut = false;
                if(keep)
                {
                    for(int i = 0; i < input_plane_list.Count; i++)
                    {
                        Plane kept_plane_1 = input_plane_list[i];
                        kept_plane_1.Transform(Transform.Translation(mirror_plane.ZAxis * offset));
                        kept_plane_list_1.Add(kept_plane_1);

                        Plane kept_plane_2 = kept_plane_1;
                        kept_plane_2.Transform(Transform.Mirror(mirror_plane));
                        kept_plane_list_2.Add(kept_plane_2);
                    }
                }
            }
            else
            {
                cut = true;
                for(int i = 0; i < kept_index_list.Count; i++)
                {
                    Plane kept_plane_1 = input_plane_list[kept_index_list[i]];
                    kept_plane_1.Transform(Transform.Translation(mirror_plane.ZAxis * offset));
                    kept_plane_list_1.Add(kept_plane_1);

                    Plane kept_plane_2 = kept_plane_1;
                    kept_plane_2.Transform(Transform.Mirror(mirror_plane));
                    kept_plane_list_2.Add(kept_plane_2);
                }
            }

            output_plane_list.AddRange(kept_plane_list_1);
            output_plane_list.AddRange(kept_plane_list_2);

            // The two halves have equal length, so halving the total gives the index where the
            // mirrors begin: three kept planes produce six outputs and a split index of 3.
            int split_index = output_plane_list.Count / 2;

            DA.SetDataList(0, output_plane_list);
            DA.SetData(1, split_index);
            DA.SetData(2, reach_plane);
            DA.SetData(3, offset_plane);
            DA.SetData(4, cut);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfMirCutPlnsIcon;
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
            get { return new Guid("f73ec6b5-ea65-4697-ae95-c6de21757e9c"); }
        }
    }
}
