/*
 * Builds a surface from a target surface, taking each of six properties from either a reference
 * surface or the target: U and V control point counts, degrees and domains. Six boolean toggles
 * choose the source of each property. A rebuild happens only when a point count or degree toggle
 * is on. The chosen domains are then applied to the result in every case.
 */
using System;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class SuperimposeSurface_OBSOLETE : GH_Component
    {

        public SuperimposeSurface_OBSOLETE() : base("Superimpose Surface", "SuperSrf", "Superimpose the {u} and {v} control point count, degree, and domain properties of a reference surface onto a target surface.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Reference", "R", "Reference surface to take properties from", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Target", "T", "Target surface to superimpose properties onto", GH_ParamAccess.item);
            // All six toggles default to true, so with only the two surfaces connected every
            // property comes from the reference.
            pManager.AddBooleanParameter("Points U", "uP", "Superimpose the {u} control points from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Points V", "vP", "Superimpose the {v} control points from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Degree U", "uD", "Superimpose the {u} surface degree from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Degree V", "vD", "Superimpose the {v} surface degree from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Domain U", "uI", "Superimpose the {u} surface domain from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Domain V", "vI", "Superimpose the {v} surface domain from reference surface to target surface", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Superimposed", "S", "Resulting superimposed surface" + Environment.NewLine + Environment.NewLine + "To include surface trims use this surface as the target input with Grasshopper's Retrim or Copy Trim components.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //NOTE: Input Reference Surface
            GH_Surface ghGeo = null;
            if (!DA.GetData(0, ref ghGeo) || !ghGeo.IsValid) return;
            Rhino.Geometry.Surface refSurfaceV = null;
            ghGeo.CastTo(out refSurfaceV);
            DA.GetData(0, ref refSurfaceV); //NOTE: datainput

            //NOTE: Input Target Surface
            GH_Surface ghGeo2 = null;
            // Both surfaces are required. A missing or invalid target stops solving just as a
            // missing reference does.
            if (!DA.GetData(1, ref ghGeo2) || !ghGeo2.IsValid) return;
            Rhino.Geometry.Surface tgtSurfaceV = null;
            ghGeo2.CastTo(out tgtSurfaceV);
            DA.GetData(1, ref tgtSurfaceV); //NOTE: datainput

            //GET INPUT VALUES BOOLEANS
            bool inPtsU = false;
            DA.GetData(2, ref inPtsU);
            bool inPtsV = false;
            DA.GetData(3, ref inPtsV);
            bool inDegU = false;
            DA.GetData(4, ref inDegU);
            bool inDegV = false;
            DA.GetData(5, ref inDegV);
            bool inDomI = false;
            DA.GetData(6, ref inDomI);
            bool inDomJ = false;
            DA.GetData(7, ref inDomJ);

            int pointU;
            int pointV;
            int valU;
            int valV;

            // Each property takes its value from the reference when its toggle is on, otherwise
            // from the target. For example, with a 6×4, degree-3 reference, a 10×10, degree-2
            // target and only uP on, this gives pointU = 6, pointV = 10 and degrees 2 and 2.
            if (inPtsU)
            {
                pointU = refSurfaceV.ToNurbsSurface().Points.CountU;
            }
            else
            {
                pointU = tgtSurfaceV.ToNurbsSurface().Points.CountU;
            }

            if (inPtsV)
            {
                pointV = refSurfaceV.ToNurbsSurface().Points.CountV;
            }
            else
            {
                pointV = tgtSurfaceV.ToNurbsSurface().Points.CountV;
            }

            if (inDegU)
            {
                valU = refSurfaceV.ToNurbsSurface().Degree(0);
            }
            else
            {
                valU = tgtSurfaceV.ToNurbsSurface().Degree(0);
            }

            if (inDegV)
            {
                valV = refSurfaceV.ToNurbsSurface().Degree(1);
            }
            else
            {
                valV = tgtSurfaceV.ToNurbsSurface().Degree(1);
            }

            //calc part
            NurbsSurface rebuilt;

            // With all four point and degree toggles off, no rebuild happens. The target's NURBS
            // form is used as is, so only the domain toggles can change it.
            if (!inPtsU && !inPtsV && !inDegU && !inDegV)
            {
                rebuilt = tgtSurfaceV.ToNurbsSurface();
            }
            else
            {
                // Rebuild takes the degrees first, then the counts. In the example above this is
                // Rebuild(2, 2, 6, 10).
                rebuilt = tgtSurfaceV.Rebuild(valU, valV, pointU, pointV);
                if (rebuilt == null)
                {
                    // Rebuild returns null when a point count is not larger than its degree.
                    // Mixing a low reference count with a high target degree can cause this. No
                    // surface is output then.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface could not be rebuilt: each point count must be greater than its degree.");
                    return;
                }
            }

            // A domain is set in both branches. When the toggle is off, the target's own u domain
            // is written back onto the result.
            if (inDomI)
            {
                Interval valI = new Interval(refSurfaceV.Domain(0).T0, refSurfaceV.Domain(0).T1);
                rebuilt.SetDomain(0, valI);
            }
            else
            {
                Interval valI = new Interval(tgtSurfaceV.Domain(0).T0, tgtSurfaceV.Domain(0).T1);
                rebuilt.SetDomain(0, valI);
            }

            // The v domain follows the same rule, taking the reference's domain when its toggle is
            // on and the target's otherwise.
            if (inDomJ)
            {
                Interval valJ = new Interval(refSurfaceV.Domain(1).T0, refSurfaceV.Domain(1).T1);
                rebuilt.SetDomain(1, valJ);
            }
            else
            {
                Interval valJ = new Interval(tgtSurfaceV.Domain(1).T0, tgtSurfaceV.Domain(1).T1);
                rebuilt.SetDomain(1, valJ);
            }

            //OUTPUT DATA
            DA.SetData(0, rebuilt);
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfSuperSrfIcon;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions resolve this component by this GUID, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("62b1ce04-920e-4276-be1f-faa49f96169f");
    }
}
