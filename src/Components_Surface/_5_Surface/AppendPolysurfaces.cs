/*
 * Gathers a list of Breps into one Brep by appending each in turn to an empty Brep, without
 * joining. Pieces that do not touch stay separate parts of a single object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Surface._5_Surface
{
    public class AppendPolysurfaces : GH_Component
    {
        public AppendPolysurfaces()
          : base("Append Polysurfaces", "AppPsrfs",
              "Append a set of polysurfaces (Breps) which are disjoint to become a single polysurface (Brep) even though they are not touching or joined. Can also append surfaces.",
              "Braravel", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurfaces", "Ps", "Set of polysurfaces (Breps) or surfaces to append", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Appended", "A", "Resulting appended single disjoint polysurface (Brep)", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Brep> breps = new List<Brep>();
            DA.GetDataList(0, breps);

            // Starting from an empty Brep means an empty input list outputs an empty Brep rather
            // than nothing.
            var appendedBrep = new Brep();

            for (int i = 0; i < breps.Count; i++)
            {
                // Append adds each Brep's parts in list order. Nothing is joined, so touching
                // edges stay unjoined.
                appendedBrep.Append(breps[i]);
            }

            DA.SetData(0, appendedBrep);
            return;
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfAppPsrfsIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Quinary exposure puts this component in the fifth group of the Surface panel,
                // apart from the tertiary unsplit components.
                return GH_Exposure.quinary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies the component by this GUID in saved definitions, so it
                // must not change.
                return new Guid("267fc7a3-7025-4293-9338-97f6ff7e53ea");
            }
        }
    }
}
