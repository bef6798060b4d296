using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;


namespace Braravel.Components.Components_Surface._6_Surface
{
    /// <summary>
    /// Test if a surface is trimmed, can also test a polysurface (Brep) for trimmed faces.
    /// </summary>
    public class IsSurfaceTrimmed : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsSurfaceTrimmed class.
        /// </summary>
        public IsSurfaceTrimmed()
            : base("Is Surface Trimmed", "SrfTrimd",
                "Test if a surface is trimmed, can also test a polysurface (Brep) for trimmed faces.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to test if it is trimmed", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Trimmed", "T", "True if surface (or polysurface (Brep)) is trimmed", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep surface = new Brep();
            // A failed GetData leaves an empty Brep, which gives an empty list.
            DA.GetData<Brep>(0, ref surface);


            int faceCount = surface.Faces.Count;
            List<bool> isTrimmed = new List<bool>();

            // The list has one flag per face, in face index order, so a polysurface reports each
            // face on its own.
            for (int i = 0; i < faceCount; i++)
            {
                // IsSurface is true when the face is its full untrimmed surface, so the flag is
                // the inverse of IsSurface.
                if (surface.Faces[i].IsSurface)
                {
                    isTrimmed.Add(false);
                }

                else
                { isTrimmed.Add(true); }
            }

            DA.SetDataList(0, isTrimmed);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSrfTrimdIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d3263632-4262-4137-b3a3-247b47546104"); }
        }
    }
}
