/*
 * Hidden Grasshopper component that lofts a list of section curves and outputs only the first
 * underlying surface of the resulting Brep. SolveInstance reads the sections, a closed flag and an
 * integer loft type. It stops on a single section, resets an out-of-range type to Normal, and maps
 * the integer to a LoftType through a five-entry list. Brep.CreateFromLoft is called with unset
 * start and end points, and a null or empty result ends in an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class LoftUnsplitSurface_OBSOLETE : GH_Component
    {
        public LoftUnsplitSurface_OBSOLETE()
          : base("Loft Unsplit Surface", "LoftUnsplit",
              "Create an untrimmed lofted surface through a set of section curves or surfaces which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to loft through", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Closed", "C", "Closed loft, if true the last section curve will loft back to the first section curve", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Loft Type", "T", "Determines how the section curves are lofted" + Environment.NewLine +
                                        Environment.NewLine + "0 = Normal" + Environment.NewLine + "1 = Loose" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform" + Environment.NewLine + "4 = Straight", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit lofted surface" + Environment.NewLine +
                                        Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Closed defaults to false and the loft type to 0 when those inputs are left empty.
            List<Curve> sections = new List<Curve>(); DA.GetDataList(0, sections); bool closed = false; DA.GetData(1, ref closed); int loftType = 0; DA.GetData(2, ref loftType);
            // Only a count of exactly one is rejected here; an empty list goes on to
            // CreateFromLoft and is caught by the null or empty check below.
            if (sections.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot loft with one section curve");
                return;
            }
            
            // For example, loftType 7 becomes 0 with a warning, which keeps the index into
            // loftType_list within 0..4.
            if (loftType < 0 || loftType > 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid loft type values are 0,1,2,3,4. Normal loft type will be used because the current loft value is not in this range.");
                loftType = 0;
            }
            
            // The list order is the lookup table: 0 Normal, 1 Loose, 2 Tight, 3 Uniform, 4
            // Straight, matching the input description; reordering it changes what each integer
            // means.
            List<LoftType> loftType_list = new List<LoftType>();
            loftType_list.Add(LoftType.Normal);
            loftType_list.Add(LoftType.Loose);
            loftType_list.Add(LoftType.Tight);
            loftType_list.Add(LoftType.Uniform);
            loftType_list.Add(LoftType.Straight);
            
            // Point3d.Unset for both ends means the loft gets no start or end point.
            Brep[] loftBrep = Brep.CreateFromLoft(sections, Point3d.Unset, Point3d.Unset, loftType_list[loftType], closed);
            // The null and length test runs before indexing; only the first surface of the first
            // Brep is output, and the Brep itself is discarded.
            Surface unsplitLoft = (loftBrep == null || loftBrep.Length == 0) ? null : loftBrep[0].Surfaces[0];
            
            if (loftBrep == null || loftBrep.Length == 0 || unsplitLoft == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit lofted surface could not be made.");
                return;
            }
            DA.SetData(0, unsplitLoft);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfLoftUnsplitIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("da372107-3350-40b6-8382-9685b321ba76"); }
        }
    }
}
