using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Braravel.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Braravel.Components.Components_Vector._1_Vector
{
    /// <summary>
    /// Grasshopper component that linearly blends between two vectors.
    /// </summary>
    public class TweenTwoVectors : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenTwoVectors()
            : base("Tween Two Vectors", "Twn2Vecs",
                "Tween between two vectors.",
                "Braravel", "Vector")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vector A", "A", "Vector to tween from", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector B", "B", "Vector to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector A, 1.0 = Vector B)", GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Vector3d vectorA = new Vector3d();
            DA.GetData(0, ref vectorA);
            Vector3d vectorB = new Vector3d();
            DA.GetData(1, ref vectorB);
            double factor = 0.0;
            DA.GetData(2, ref factor);

            // The factor is not clamped, so values outside 0..1 extrapolate beyond A or B. For
            // example, with A=(0,0,0), B=(2,0,0) and F=1.5 the result is (3,0,0).
            Vector3d VectorFromA = (vectorB - vectorA) * factor;
            Vector3d tween = vectorA + VectorFromA;

            DA.SetData(0, tween);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2VecsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match the component in saved definitions.
            get { return new Guid("d6032da6-3525-4e3f-8d2e-8ef875308f01"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
