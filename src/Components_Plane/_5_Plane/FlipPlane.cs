using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._5_Plane
{
    /// <summary>
    /// Initializes a new instance of the FlipPlane class.
    /// </summary>
    public class FlipPlane : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the FlipPlane class.
        /// </summary>
        public FlipPlane()
            : base("Flip Plane", "FlipPln",
                "Flip a plane by specified axes with the option of using a guide plane.",
                "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {         
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to flip", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Guide", "G", "Optional guide plane to determine if the plane should flip, based on the guide plane axis angle to the axis of plane to flip", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip X", "X", "Flip the planes X axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Y", "Y", "Flip the planes Y axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Z", "Z", "Flip the planes Z axis", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Flipped", "F", "Resulting flipped plane", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if plane was flipped, False if plane was not flipped", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane main = new Plane();
            DA.GetData(0, ref main);

            Plane guide = new Plane();
            DA.GetData(1, ref guide);

            bool flip_x = new bool();
            DA.GetData(2, ref flip_x);

            bool flip_y = new bool();
            DA.GetData(3, ref flip_y);

            bool flip_z = new bool();
            DA.GetData(4, ref flip_z);

            Plane output_plane = new Plane(main);
            bool output_bool = new bool();

            // With no axis selected the plane passes through unchanged and the result is reported
            // as not flipped.
            if(!flip_x && !flip_y && !flip_z)
            {
                output_bool = false;
            }
            else if(!guide.IsValid)
            {
                output_bool = true;

                // Flip swaps the X and Y axes and reverses Z. The X and Y rotations below then use
                // the axes as they are after that swap.
                if(flip_z)
                {
                    output_plane.Flip();
                }

                if(flip_x)
                {
                    // Rotating half a turn about Y reverses X and Z together, keeping the plane
                    // right handed.
                    output_plane.Transform(Transform.Rotation(Math.PI, output_plane.YAxis, output_plane.Origin));
                }

                if(flip_y)
                {
                    // Rotating half a turn about X reverses Y and Z together.
                    output_plane.Transform(Transform.Rotation(Math.PI, output_plane.XAxis, output_plane.Origin));
                }
            }
            else
            {
                // The result starts false and is only set true, so it reports whether any checked
                // axis was flipped.
                if(flip_x)
                {
                    // A negative dot product means the axis points more than 90 degrees away from
                    // the guide axis, and only then is it flipped.
                    if(guide.XAxis * output_plane.XAxis < 0)
                    {
                        output_plane.Transform(Transform.Rotation(Math.PI, output_plane.YAxis, output_plane.Origin));
                        output_bool = true;
                    }
                }
                
                if(flip_y)
                {
                    // This test uses the plane as already changed by the X step, because a half
                    // turn about Y also reverses Z.
                    if(guide.YAxis * output_plane.YAxis < 0)
                    {
                        output_plane.Transform(Transform.Rotation(Math.PI, output_plane.XAxis, output_plane.Origin));
                        output_bool = true;
                    }
                }
                
                if(flip_z)
                {
                    if(guide.ZAxis * output_plane.ZAxis < 0)
                    {
                        output_plane.Flip();
                        output_bool = true;
                    }
                }
            }

            DA.SetData(0, output_plane);
            DA.SetData(1, output_bool);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfFlipPlnIcon;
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
            get { return new Guid("b83c36e8-c587-4607-a4b3-d9fdad45d185"); }
        }
    }
}
