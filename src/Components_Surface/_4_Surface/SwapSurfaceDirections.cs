/*
 * Reverses the {u} and/or {v} direction of the first face of an input Brep and can also swap the
 * two directions, then puts the face's trims back onto the changed surface. The steps always run
 * in this order: reverse {u}, reverse {v}, then transpose. So reversing {u} together with a swap
 * gives a surface whose {v} runs the opposite way. If the trims cannot be copied, or the copy
 * gives an invalid Brep, a warning is shown and the untrimmed surface is output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{ 
    public class SwapSurfaceDirections : GH_Component
    {
        
        public SwapSurfaceDirections()
            : base
            (
                "Swap Surface Directions",
                "SwapSrfDir",
                "Swap or reverse the {u} and {v} directions of a surface, also works with trimmed surfaces but trims will swap as well.",
                "Braravel",
                "Surface"
            ) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface to change directions of", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Reverse U", "U", "Reverse the surface {u} direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Reverse V", "V", "Reverse the surface {v} direction", GH_ParamAccess.item, false);
            // Swap is on by default, so with no other input set the component only transposes the
            // surface.
            pManager.AddBooleanParameter("Swap UV", "UV", "Swap the surface {u} and {v} directions", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Swapped", "S", "Resulting swapped direction surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);
            
            bool reverseInputU = false;
            DA.GetData(1, ref reverseInputU);
            bool reverseInputV = false;
            DA.GetData(2, ref reverseInputV);
            bool swapInputUV = false;
            DA.GetData(3, ref swapInputUV);

            // Only the first face is changed; other faces do not reach the output.
            BrepFace sourceFacePlaceHolder = sourceBrep.Faces[0];
            NurbsSurface sourceSrf = sourceFacePlaceHolder.ToNurbsSurface();

            if (reverseInputU)
            {
                // Each step converts back to a NurbsSurface so the next step works on the same
                // type.
                sourceSrf = sourceSrf.Reverse(0).ToNurbsSurface();
            }

            if (reverseInputV)
            {
                sourceSrf = sourceSrf.Reverse(1).ToNurbsSurface();
            }

            if (swapInputUV)
            {
                // The transpose runs after both reversals, so Reverse U and Reverse V refer to the
                // directions of the input surface.
                sourceSrf = sourceSrf.Transpose().ToNurbsSurface();
            }

            Brep reversedSwapped;
            // If source surface is a trimmed surface
            if (sourceBrep.Trims.Count != 0)
            {
                // Reverse or swap trims
                reversedSwapped = Brep.CopyTrimCurves(sourceBrep.Faces[0], sourceSrf, DocumentTolerance());
                // A Brep that is returned but fails IsValid is handled the same way as a failed
                // copy.
                if (reversedSwapped == null || !reversedSwapped.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Surface trims could not be swapped or reversed.");
                    reversedSwapped = sourceSrf.ToBrep();
                }
            }
            // If source surface is not a trimmed surface
            else
            {
                // Without trims there is nothing to carry over, so the changed surface is output
                // directly.
                reversedSwapped = sourceSrf.ToBrep(); // Reversed and/or swapped Brep
            }
            
            DA.SetData(0, reversedSwapped); // The swapped or reversed surface
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfSwapSrfDirIcon;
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
            get { return new Guid("{86649606-AC72-451D-BDF3-DB9C49604D6E}"); }
        }
    }
}
