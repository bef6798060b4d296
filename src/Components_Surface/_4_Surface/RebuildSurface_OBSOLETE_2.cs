/*
 * Rebuilds a surface to given U and V control point counts and degrees, then sets its U and V
 * domains. Each omitted input is filled from the input surface's NURBS form. Surface.Rebuild makes
 * the new NURBS surface. The domains are applied after rebuilding, with a zero-length domain
 * replaced by the input surface's own domain.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class RebuildSurface_OBSOLETE_2 : GH_Component
    {
        
        public RebuildSurface_OBSOLETE_2() : base("Rebuild Surface", "RebSrf", "Rebuild a surface to a given point count, degree, and domain in the {u} and {v} directions.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Surface", "S", "Surface to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count U", "uP", "Control point count {u} direction (if omitted input surface {u} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count V", "vP", "Control point count {v} direction (if omitted input surface {v} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "uD", "Degree of surface {u} direction (if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "vD", "Degree of surface {v} direction (if omitted input surface {v} degree is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain U", "uI", "Domain of surface {u} direction (if omitted input surface {u} domain is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain V", "vI", "Domain of surface {v} direction (if omitted input surface {v} domain is used)", GH_ParamAccess.item);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Rebuilt", "R", "Resulting rebuilt surface" + Environment.NewLine + Environment.NewLine + "To include surface trims use this surface as the target input with Grasshopper's Retrim or Copy Trim components.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //NOTE: Input Surface
            GH_Surface ghGeo = null;
            // Solving stops when the surface input is missing or invalid, so every fallback below
            // can read a real surface.
            if (!DA.GetData(0, ref ghGeo) || !ghGeo.IsValid) return;
            Rhino.Geometry.Surface surface = null;
            ghGeo.CastTo(out surface);
            DA.GetData(0, ref surface); //NOTE: datainput

            //GET INPUT VALUES
            int inU = 0;
            DA.GetData(1, ref inU);
            int inV = 0;
            DA.GetData(2, ref inV);
            int inDegU = 0;
            DA.GetData(3, ref inDegU);
            int inDegV = 0;
            DA.GetData(4, ref inDegV);
            Interval inDomI = new Interval();
            DA.GetData(5, ref inDomI);
            Interval inDomJ = new Interval();
            DA.GetData(6, ref inDomJ);

            // Set optional input defaults.
            bool inUdefault = DA.GetData(1, ref inU);
            bool inVdefault = DA.GetData(2, ref inV);
            bool inDegUdefault = DA.GetData(3, ref inDegU);
            bool inDegVdefault = DA.GetData(4, ref inDegV);
            bool inDomIdefault = DA.GetData(5, ref inDomI);
            bool inDomJdefault = DA.GetData(6, ref inDomJ);
            if (!inUdefault)
            {
                // For example, if Count U is omitted on a surface with 8 by 5 control points, inU
                // becomes 8.
                inU = surface.ToNurbsSurface().Points.CountU;
            }

            if (!inVdefault)
            {
                inV = surface.ToNurbsSurface().Points.CountV;
            }

            if (!inDegUdefault)
            {
                inDegU = surface.ToNurbsSurface().Degree(0);
            }

            if (!inDegVdefault)
            {
                inDegV = surface.ToNurbsSurface().Degree(1);
            }

            if (!inDomIdefault)
            {
                // Fallback domains come from the NURBS form. Unsupplied domains are therefore
                // never zero-length, and the singleton branch below runs only for a zero-length
                // interval that was typed in.
                inDomI = surface.ToNurbsSurface().Domain(0);
            }

            if (!inDomJdefault)
            {
                inDomJ = surface.ToNurbsSurface().Domain(1);
            }

            //NOTE: Rebuild
            NurbsSurface rebuilt = surface.Rebuild(inDegU, inDegV, inU, inV);
            // For example, Count U = 3 with Degree U = 3 makes the rebuild return null. That
            // reports an error and leaves R empty.
            if (rebuilt == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The surface could not be rebuilt; each point count has to be larger than its degree.");
                return;
            }

            //NOTE: Domain check
            if (inDomI.IsSingleton)
            {
                // A singleton interval such as 2 To 2 cannot be a domain, so the input surface's u
                // domain is kept instead.
                Interval iInput = new Interval(surface.Domain(0).T0, surface.Domain(0).T1);
                rebuilt.SetDomain(0, iInput);
            }
            else
            {
                // MakeIncreasing swaps a reversed interval, so 10 To 0 becomes 0 To 10 before it
                // is applied.
                inDomI.MakeIncreasing();
                Interval iInput = new Interval(inDomI.T0, inDomI.T1);
                rebuilt.SetDomain(0, iInput);
            }

            if (inDomJ.IsSingleton)
            {
                // The v direction (index 1) follows the same rule: a zero-length interval keeps
                // the input surface's v domain.
                Interval iInput = new Interval(surface.Domain(1).T0, surface.Domain(1).T1);
                rebuilt.SetDomain(1, iInput);
            }
            else
            {
                // A reversed v interval is swapped to increasing before it is applied, as in the u
                // direction.
                inDomJ.MakeIncreasing();
                Interval jInput = new Interval(inDomJ.T0, inDomJ.T1);
                rebuilt.SetDomain(1, jInput);
            }

            //NOTE: Output
            DA.SetData(0, rebuilt);
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfRebSrfIcon;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions resolve this component by this GUID, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("e74d9272-e991-431b-a3d6-c27793a4f679");
    }
}
