/*
 * Lofts a list of section curves into one surface that is not split at kinks. The sections are
 * read together with the closed flag and a 0 to 4 loft-type code. The code is range-checked and
 * used as an index into a list of RhinoCommon loft types, and Brep.CreateFromLoft then builds the
 * loft. Only the underlying surface of the first face of the first Brep is output, so the result
 * is one surface even where the loft has creases.
 */
using System;
using System.Collections.Generic;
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

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitLoftSurface : GH_Component
    {
        public UnsplitLoftSurface()
          : base("Unsplit Loft Surface", "UnsplitLoft",
              "Create an untrimmed lofted surface through a set of section curves or surfaces which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Set of section curves or surfaces to loft through", GH_ParamAccess.list);
            // The loft defaults to open, and the loft type defaults to 0.
            pManager.AddBooleanParameter("Closed", "C", "Closed loft, if true the last section curve will loft back to the first section curve", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Loft Type", "T", 
                "Determines how the section curves are lofted" + System.Environment.NewLine + System.Environment.NewLine +
                "0 = Normal" + System.Environment.NewLine +
                "1 = Loose" + System.Environment.NewLine +
                "2 = Tight" + System.Environment.NewLine +
                "3 = Uniform" + System.Environment.NewLine +
                "4 = Straight", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", 
                "Resulting untrimmed single unsplit lofted surface" + System.Environment.NewLine + System.Environment.NewLine +
                "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.",
                GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> sections = new List<Curve>();
            DA.GetDataList(0, sections);

            bool closed = false;
            DA.GetData(1, ref closed);


            int t = 0;
            DA.GetData(2, ref t);

            // Only a count of exactly one is rejected here.
            if (sections.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot loft with one section curve");
                return;
            }
            else
            {
                // Out-of-range codes are not treated as an error. For example, t = 7 or t = -1 is
                // reset to 0 with a remark, so the loft still runs as Normal.
                if (t < 0 || t > 4)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid loft type values are 0,1,2,3,4. Normal loft type will be used because the current loft value is not in this range.");
                    t = 0;
                }
                //Normal, Loose, Tight, Uniform, Straight
                List<LoftType> loftTypes = new List<LoftType>();
                // t indexes this list directly, so the order of these Add calls must match the 0
                // to 4 codes given in the Loft Type input description.
                loftTypes.Add(LoftType.Normal);
                loftTypes.Add(LoftType.Loose);
                loftTypes.Add(LoftType.Tight);
                loftTypes.Add(LoftType.Uniform);
                loftTypes.Add(LoftType.Straight);

                // Point3d.Unset for both end points means the loft gets no extra start or end
                // point.
                Brep[] breps = Brep.CreateFromLoft(sections, Point3d.Unset, Point3d.Unset, loftTypes[t], closed);
                Surface unsplitSurface = null;
                if (breps != null && breps.Length > 0)
                {
                    // Any further Breps or faces from the loft are ignored. The underlying surface
                    // of face 0 is taken without its trims.
                    unsplitSurface = breps[0].Surfaces[0];
                }

                // Guards against both a failed loft and a Brep whose first surface is null.
                if (breps == null || breps.Length == 0 || unsplitSurface == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unsplit lofted surface could not be made.");
                    return;
                }

                DA.SetData(0, unsplitSurface);
                return;

            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfLoftUnsplitIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies the component by this GUID in saved definitions, so it
                // must not change.
                return new Guid("50fa4b45-fbd8-4661-adef-875d2370823c");
            }
        }
    }
}
