/*
 * Grasshopper component that turns a list of network curves into one NURBS surface through
 * NurbsSurface.CreateNetworkSurface. SolveInstance reads the curves and a continuity code, and it
 * resets an out-of-range code to 0. It then calls the Rhino method with the document distance
 * tolerance for both edge and interior and with the document angle tolerance. A null surface
 * produces an error; otherwise the surface is the single output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using System.Linq;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class AutomaticNetworkSurface : GH_Component
    {
        public AutomaticNetworkSurface()
          : base("Automatic Network Surface", "AutoNetSrf",
              "Create a surface from an auto sorted curve network.","Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Network", "N", "Network curves to auto sort and create the network surface from", GH_ParamAccess.list);
            // Codes 0 to 3 map to the listed continuity names, and 0 is the default when nothing
            // is connected; the integer is passed to CreateNetworkSurface unchanged.
            pManager.AddIntegerParameter("Continuity Type", "T", "Determines the surface continuity" + Environment.NewLine +
                                        Environment.NewLine + "0 = Loose" + Environment.NewLine + "1 = Position" + Environment.NewLine + "2 = Tangency" + Environment.NewLine + "3 = Curvature", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Automatic", "A", "Resulting automatic network surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>(); DA.GetDataList(0, curves);
            int continuity = 0; DA.GetData(1, ref continuity);

            // Any code outside 0..3, for example 5 or -1, gets a warning and is replaced by 0
            // before the call.
            if (continuity < 0 || continuity > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid continuity type values are 0,1,2,3. Loose continuity type will be used because the current continuity value is not in this range.");
                continuity = 0;
            }

            // intCode receives a status code from CreateNetworkSurface; success is judged here
            // only by whether the surface is null.
            int intCode;
            // The same document tolerance is given for edge and interior distance, with the
            // document angle tolerance for angular deviation.
            NurbsSurface networkSurface = NurbsSurface.CreateNetworkSurface(curves, continuity, DocumentTolerance(), DocumentTolerance(), DocumentAngleTolerance(), out intCode);
            
            // When the curves cannot be turned into a network surface, the error suggests sorting
            // them into U and V by hand.
            if (networkSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curves could not be auto sorted, try sorting your curves into U and V directions and using Grasshopper's Network Surface component.");
                return;
            }
            DA.SetData(0, networkSurface);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfAutoNetSrfIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("40f4bbbc-da16-4c2c-a24d-69e9f17192f1"); }
        }
    }
}
