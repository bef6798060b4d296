/*
 * Picks, from a list of target planes, the one whose orientation is closest to a reference plane.
 * The Axis input chooses which axes take part: a multi-axis mode sums the chosen unit axes of each
 * plane into one direction vector, and a single-axis mode uses that axis alone. SolveInstance
 * builds the reference vector and one vector per target in list order, measures each angle with
 * Vector3d.VectorAngle, sorts the targets and their indices by that angle, and outputs the first.
 * The three per-axis angles it then reports are measured on the X, Y and Z axes whatever Axis was
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._5_Plane
{
    /// <summary>
    /// Initializes a new instance of the ClosestPlaneOrientation class.
    /// </summary>
    public class ClosestPlaneOrientation : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ClosestPlaneOrientation class.
        /// </summary>
        public ClosestPlaneOrientation()
            : base("Closest Plane Orientation", "CPlnOri",
                "Find the closest target plane by axis or axes orientation to a reference plane.",
                "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {         
            pManager.AddPlaneParameter("Reference", "R", "Reference plane to search from", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Targets", "T", "Target plane set to search", GH_ParamAccess.list);
            // Axis modes follow the order in this description, and the default of 0 compares all
            // three axes combined; values outside 0 to 6 are reset to 0 in SolveInstance.
            pManager.AddIntegerParameter("Axis", "A", "Determines which plane axis or axes to search the closest orientation to" + Environment.NewLine + Environment.NewLine + "0 = {xyz}" + Environment.NewLine + "1 = {xy}" + Environment.NewLine + "2 = {xz}" + Environment.NewLine + "3 = {yz}" + Environment.NewLine + "4 = {x}" + Environment.NewLine + "5 = {y}" + Environment.NewLine + "6 = {z}", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Closest", "C", "Closest target plane by axis or axes orientation to the reference plane", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "i", "Index of the closest target plane by axis or axes orientation to the reference plane", GH_ParamAccess.item);
            // These three angles are in radians within 0 to π, taken between matching axes of the
            // reference and the winning target, so they can be nonzero on an axis the chosen mode
            // ignored.
            pManager.AddNumberParameter("Angle X", "xA", "Angle between the reference planes {x} axis and closest target planes {x} axis in radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle Y", "yA", "Angle between the reference planes {y} axis and closest target planes {y} axis in radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle Z", "zA", "Angle between the reference planes {z} axis and closest target planes {z} axis in radians", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane reference_plane = new Plane();
            DA.GetData(0, ref reference_plane);

            List<Plane> target_list = new List<Plane>();
            DA.GetDataList(1, target_list);

            int axis = new int();
            DA.GetData(2, ref axis);

            // Out-of-range modes are not rejected: the warning is raised and the comparison falls
            // back to all three axes, so a value like 9 ranks targets the same way as 0.
            if(axis > 6 || axis < 0)
            {
                this.AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, "Valid axis values are 0,1,2,3,4,5,6. {xyz} axis will be used because the current axis value is not in this range.");
                axis = 0;
            }

            Vector3d vector_user = new Vector3d();
            List<Vector3d> vector_target_list = new List<Vector3d>();

            // Summing axes turns several directions into one vector to compare. Example with mode
            // 0: the world XY plane sums to (1,1,1); a target rotated 90° about Z has X=(0,1,0),
            // Y=(-1,0,0), Z=(0,0,1), summing to (-1,1,1); the cosine is 1/3, an angle of about
            // 1.23 rad. With mode 4 the same pair compares only X axes and gives π/2.
            if(axis == 0)
            {
                vector_user = reference_plane.XAxis + reference_plane.YAxis + reference_plane.ZAxis;
                // Vectors are appended in target order, so vector_target_list[i] always belongs to
                // target_list[i].
                for(int i = 0; i < target_list.Count; i++)
                {
                    Vector3d vector_test = target_list[i].XAxis + target_list[i].YAxis + target_list[i].ZAxis;
                    vector_target_list.Add(vector_test);
                }
            }
            else if(axis > 0 && axis < 4)
            {
                if(axis == 1)
                {
                    vector_user = reference_plane.XAxis + reference_plane.YAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].XAxis + target_list[i].YAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
                else if(axis == 2)
                {
                    vector_user = reference_plane.XAxis + reference_plane.ZAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].XAxis + target_list[i].ZAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
                else
                {
                    vector_user = reference_plane.YAxis + reference_plane.ZAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].YAxis + target_list[i].ZAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
            }
            else
            {
                if(axis == 4)
                {
                    vector_user = reference_plane.XAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].XAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
                else if(axis == 5)
                {
                    vector_user = reference_plane.YAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].YAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
                else
                {
                    vector_user = reference_plane.ZAxis;
                    for(int i = 0; i < target_list.Count; i++)
                    {
                        Vector3d vector_test = target_list[i].ZAxis;
                        vector_target_list.Add(vector_test);
                    }
                }
            }

            // vector_angle_array[i] and target_index[i] both line up with target_list[i], which
            // the two sorts below depend on.
            double[] vector_angle_array = new double[vector_target_list.Count];
            int[] target_index = new int[vector_target_list.Count];
            for(int i = 0; i < vector_target_list.Count; i++)
            {
                vector_angle_array[i] = Vector3d.VectorAngle(vector_user, vector_target_list[i]);
                target_index[i] = i;
            }

            Plane[] target_array = target_list.ToArray();

            // Each sort gets its own copy of the angles as keys, so the original array stays
            // unsorted for the second call; if the first call sorted vector_angle_array itself,
            // the second would see already ordered keys and leave target_index unchanged, breaking
            // the match between plane and index.
            Array.Sort(vector_angle_array.ToArray(), target_array);
            Array.Sort(vector_angle_array.ToArray(), target_index);

            // After sorting, slot 0 holds the target with the smallest angle and its position in
            // the input list.
            Plane dominant_target = target_array[0];
            int dominant_target_index = target_index[0];

            // These angles come from the individual axes of the chosen target, separate from the
            // combined-vector angle used for ranking above.
            double angle_x = Vector3d.VectorAngle(reference_plane.XAxis, dominant_target.XAxis);
            double angle_y = Vector3d.VectorAngle(reference_plane.YAxis, dominant_target.YAxis);
            double angle_z = Vector3d.VectorAngle(reference_plane.ZAxis, dominant_target.ZAxis);

            DA.SetData(0, dominant_target);
            DA.SetData(1, dominant_target_index);
            DA.SetData(2, angle_x);
            DA.SetData(3, angle_y);
            DA.SetData(4, angle_z);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfCPlnOriIcon;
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
            get { return new Guid("ae609a6d-efb5-4cf4-b577-3361e1f2917a"); }
        }
    }
}
