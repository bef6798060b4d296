/*
 * Moves a plane along one or more of its own axes and outputs every moved copy as a list.
 * SolveInstance reads a main distance and an optional second distance. For each checked axis in X,
 * Y, Z order it adds a copy translated by the main distance and, when the second distance is
 * nonzero, another copy translated by that second distance. Each checked axis gives a separate
 * plane rather than one combined move, and the unmoved plane is output whenever there is nothing
 * to move.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Braravel.Components.Components_Plane._5_Plane
{
    /// <summary>
    /// Initializes a new instance of the OffsetPlane class.
    /// </summary>
    public class OffsetPlane : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the OffsetPlane class.
        /// </summary>
        public OffsetPlane()
            : base("Offset Plane", "OffPln",
                "Offset a plane by specified axes with the option of offsetting both sides at different distances.",
                "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {         
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to offset", GH_ParamAccess.item);
            // Distance defaults to 1, and its sign sets the direction along each checked axis.
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1);
            // The second distance is applied along the same positive axis direction as the first,
            // so only its sign puts it on the opposite side; a value of 0 turns the second copy
            // off.
            pManager.AddNumberParameter("Both Sides", "B", "Optional offset distance to offset both sides, use the inverse number of the distance to offset in the opposite direction" + Environment.NewLine + "(so if distance is a positive number then use a negative number and vice versa)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Offset X", "X", "Offset by plane X direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Offset Y", "Y", "Offset by plane Y direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Offset Z", "Z", "Offset by plane Z direction", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Offset", "O", "Resulting offset plane", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane plane = new Plane();
            DA.GetData(0, ref plane);

            double distance = new double();
            DA.GetData(1, ref distance);

            double distance_both = new double();
            DA.GetData(2, ref distance_both);

            bool offset_x = new bool();
            DA.GetData(3, ref offset_x);

            bool offset_y = new bool();
            DA.GetData(4, ref offset_y);

            bool offset_z = new bool();
            DA.GetData(5, ref offset_z);

            List<Plane> plane_list = new List<Plane>();

            // A zero distance outputs the input plane once, even when Both Sides is nonzero and
            // axes are checked, so the second distance alone never produces an offset.
            if(distance == 0)
            {
                plane_list.Add(plane);
            }
            else
            {
                // Example: distance 2, Both Sides -3, X and Z checked gives four planes in this
                // order: +2 along X, -3 along X, +2 along Z, -3 along Z.
                if(distance_both != 0)
                {
                    if(offset_x)
                    {
                        // Every offset starts from a fresh copy of the input plane and uses its
                        // axes, so earlier moves never shift later ones.
                        Plane offset_plane_1 = new Plane(plane);
                        offset_plane_1.Transform(Transform.Translation(plane.XAxis * distance));
                        plane_list.Add(offset_plane_1);

                        Plane offset_plane_2 = new Plane(plane);
                        offset_plane_2.Transform(Transform.Translation(plane.XAxis * distance_both));
                        plane_list.Add(offset_plane_2);
                    }

                    if(offset_y)
                    {
                        Plane offset_plane_1 = new Plane(plane);
                        offset_plane_1.Transform(Transform.Translation(plane.YAxis * distance));
                        plane_list.Add(offset_plane_1);

                        Plane offset_plane_2 = new Plane(plane);
                        offset_plane_2.Transform(Transform.Translation(plane.YAxis * distance_both));
                        plane_list.Add(offset_plane_2);
                    }

                    if(offset_z)
                    {
                        Plane offset_plane_1 = new Plane(plane);
                        offset_plane_1.Transform(Transform.Translation(plane.ZAxis * distance));
                        plane_list.Add(offset_plane_1);

                        Plane offset_plane_2 = new Plane(plane);
                        offset_plane_2.Transform(Transform.Translation(plane.ZAxis * distance_both));
                        plane_list.Add(offset_plane_2);
                    }

                    // With no axis checked the input plane is passed through unchanged, so the
                    // output list is never empty.
                    if(!offset_x && !offset_y && !offset_z)
                    {
                        plane_list.Add(plane);
                    }
                }
                else
                {
                    // With Both Sides at 0 each checked axis adds one plane: distance 2 with X and
                    // Y checked gives +2 along X, then +2 along Y.
                    if(offset_x)
                    {
                        Plane offset_plane = new Plane(plane);
                        offset_plane.Transform(Transform.Translation(plane.XAxis * distance));
                        plane_list.Add(offset_plane);
                    }

                    if(offset_y)
                    {
                        Plane offset_plane = new Plane(plane);
                        offset_plane.Transform(Transform.Translation(plane.YAxis * distance));
                        plane_list.Add(offset_plane);
                    }

                    if(offset_z)
                    {
                        Plane offset_plane = new Plane(plane);
                        offset_plane.Transform(Transform.Translation(plane.ZAxis * distance));
                        plane_list.Add(offset_plane);
                    }

                    if(!offset_x && !offset_y && !offset_z)
                    {
                        plane_list.Add(plane);
                    }
                }
            }

            // The output count is one per checked axis, doubled when Both Sides is nonzero, or a
            // single plane in the pass-through cases.
            DA.SetDataList(0, plane_list);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfOffPlnIcon;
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
            get { return new Guid("31db21bb-cc9d-46d5-ac5b-dab153051450"); }
        }
    }
}
