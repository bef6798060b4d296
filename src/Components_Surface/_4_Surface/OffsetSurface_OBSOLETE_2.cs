using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Runtime;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Surface._4_Surface
{
    /// <summary>
    /// Represents OffSrf component information.
    /// </summary>
    public class OffsetSurface_OBSOLETE_2 : GH_Component
    {
         /// <summary>
        /// Initializes a new instance of the OffsetSurface class.
        /// </summary>
        public OffsetSurface_OBSOLETE_2()
            : base("Offset Surface", "OffSrf",
                "Offset a surface with the option of offsetting both sides and creating a solid, also" +
                " works with trimmed surfaces and polysurface (Brep) faces as separated offsets.",
                "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Create Solid", "C", "Create a solid offset", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Offset", "O", "Resulting offset surface (or polysurface (Brep))", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep BS = new Brep();
            DA.GetData(0, ref BS);

            double D = 0;
            DA.GetData(1, ref D);

            bool B = false;
            DA.GetData(2, ref B);

            bool C = false;
            DA.GetData(3, ref C);

            // Each face of the brep is offset on its own, so a polysurface comes back as separate
            // offsets rather than one joined result.
            int fN = BS.Faces.Count; //get number of faces in the brep

            //RhinoCommon is wild, needs to flip for solid unless input is solid
            //RhinoCommon is wild, needs to also make d positive after flip
            if (D < 0 && C)
            {
                    // A negative distance with a solid requested is handled by flipping an open
                    // brep and offsetting by the positive amount, which lands on the same side.
                    // Closed solids keep the negative distance.
                    if (!BS.IsSolid)
                    {
                        BS.Flip();
                        D = Math.Abs(D);
                    }
            }
               
            List<Brep> outList = new List<Brep>(); //create a list to store the new brep faces in

            for (int i = 0; i < fN; i++) //iterate though all the faces
            {      
                // B offsets both sides and C asks for a solid. The document tolerance governs the
                // offset's accuracy.
                Brep offset = Brep.CreateFromOffsetFace(BS.Faces[i], D, DocumentTolerance(), B, C); //create an offset of the face
                if (offset == null) continue; //skip faces whose offset could not be created
                offset.Faces.SplitKinkyFaces(); //deal with kinks

                // With both sides but no solid, each face of the offset brep is duplicated out as
                // its own single-face brep.
                if (B && !C) //if we've both sides offset but not as a solid....
                {
                    foreach (BrepFace bfOff in offset.Faces) //iterate through the faces of the offset start and end surfaces 
                    {
                        outList.Add(bfOff.DuplicateFace(false)); //return lists of each faces start and end surfaces
                    }
                }
                else
                {
                    outList.Add(offset); //add new brep faces to a list
                }
            }

            DA.SetDataList(0, outList); //return list
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfOffSrfIcon; }
        }
        /// <summary>
        /// Hidden keeps this component off the toolbar, while definitions that already use it still
        /// load.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify its type.
        /// IMPORTANT: Do not modify this Guid after release.
        /// This Guid should be unique for each component but should be persistent for each component type.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0becd621-2b46-4017-bd26-e5ba599a7df2"); }
        }
    }
}
