/*
 * Grasshopper component that builds a Brep edge surface from a list of 2 to 4 curves, which are
 * handed straight to Brep.CreateEdgeSurface with no reordering done in this code. SolveInstance
 * reads the list, rejects fewer than two curves and keeps only the first four when more arrive. It
 * then splits the result's faces at kinks before output. A null result from the Rhino call is
 * reported as an error, and nothing is written to the output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using System.Linq;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class AutomaticEdgeSurface : GH_Component
    {
        public AutomaticEdgeSurface()
          : base("Automatic Edge Surface", "AutoEdgSrf",
              "Create a surface between 2, 3, or 4 auto sorted edge curves.","Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Set of 2, 3, or 4 edge curves to auto sort and create the edge surface between", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Automatic", "A", "Resulting automatic edge surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // inputCurves holds what arrived on the input; curves is the separate list handed to
            // Rhino, so the input list itself is never cut down.
            List<Curve> inputCurves = new List<Curve>(); DA.GetDataList(0, inputCurves);
            List<Curve> curves = new List<Curve>();

            // Zero or one curve stops the solve with an error, and the output stays empty.
            if (inputCurves.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not enough curves to create an edge surface, atleast 2 curves are required.");
                return;
            }
            
            // Five or more curves: for example, six inputs give curves = inputs 0 to 3, and inputs
            // 4 and 5 are dropped with a warning.
            if (inputCurves.Count > 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Too many curves in the set to create an edge surface, only the first 4 will be used.");
                curves.Add(inputCurves[0]);
                curves.Add(inputCurves[1]);
                curves.Add(inputCurves[2]);
                curves.Add(inputCurves[3]);
            }
            else
            {
                curves.AddRange(inputCurves);
            }
            
            Brep splitBrep = Brep.CreateEdgeSurface(curves);
            // SplitKinkyFaces changes the Brep in place, so a kinked edge surface leaves as a
            // multi-face Brep; the call sits behind the null test because it needs a Brep to act
            // on.
            if (splitBrep != null) { splitBrep.Faces.SplitKinkyFaces(); }

            if (splitBrep == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curves could not be auto sorted, try sorting your curves into A, B, C, and D edges and using Grasshopper's Edge Surface component.");
                return;
            }
            DA.SetData(0, splitBrep);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfAutoEdgSrfIcon;
            }
        }

        /// <summary>
        /// Places the component in the tertiary group of its panel in the ribbon.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        public override Guid ComponentGuid
        {
            // Fixed identity Grasshopper uses to match saved definitions to this component;
            // changing it stops existing files from finding it.
            get { return new Guid("667a2322-d85a-43d4-b7d4-62be54547ed7"); }
        }
    }
}
