/*
 * Rebuilds the first face of a target Brep as a NURBS surface, then puts trims back on. Seven
 * boolean switches decide, one by one, whether the u and v control point counts, the u and v
 * degrees, the u and v domains and the trims come from the first face of a reference Brep or stay
 * as the target's. The four count and degree choices feed one Rebuild call, which is skipped when
 * all four switches are off. The domains are applied to the result next, and trims are copied
 * last, so they are placed in the parameter space just set. If copying the trims returns null, the
 * untrimmed surface is output as a Brep.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;


namespace Braravel.Components.Components_Surface._4_Surface
{
    /// <summary>
    /// Superimpose the control point count, degree, domain for {u} and {v}, and trims of a reference surface onto a target surface, also works with trimmed surfaces.
    /// </summary>
    public class SuperimposeSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SuperimposeSurface class.
        /// </summary>
        public SuperimposeSurface()
            : base("Superimpose Surface", "SuperSrf",
                "Superimpose the {uv} control point count, {uv} degree, {uv} domain, and trims of a reference surface onto a target surface, also works with trimmed surfaces.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Both geometry inputs are Breps rather than surfaces so that a trimmed face keeps its
            // trim loops; only face 0 of each is used below.
            pManager.AddBrepParameter("Reference", "R", "Reference surface to take properties from", GH_ParamAccess.item);
            pManager.AddBrepParameter("Target", "T", "Target surface to superimpose properties onto", GH_ParamAccess.item);
            // Each switch defaults to true, so with nothing connected all seven properties come
            // from the reference.
            pManager.AddBooleanParameter("Points U", "uP", "Superimpose the {u} control points from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Points V", "vP", "Superimpose the {v} control points from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Degree U", "uD", "Superimpose the {u} surface degree from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Degree V", "vD", "Superimpose the {v} surface degree from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Domain U", "uI", "Superimpose the {u} surface domain from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Domain V", "vI", "Superimpose the {v} surface domain from reference surface to target surface", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Trims", "rT", "Superimpose the trims from reference surface to target surface", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Superimposed", "S", "Resulting superimposed surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs are read by index, which must match the registration order in
            // RegisterInputParams.
            Brep referenceSurface = new Brep();
            DA.GetData<Brep>(0, ref referenceSurface);

            Brep targetSurface = new Brep();
            DA.GetData<Brep>(1, ref targetSurface);

            bool pointsU = false;
            DA.GetData<bool>(2, ref pointsU);

            bool pointsV = false;
            DA.GetData<bool>(3, ref pointsV);

            bool degreeU = false;
            DA.GetData<bool>(4, ref degreeU);

            bool degreeV = false;
            DA.GetData<bool>(5, ref degreeV);

            bool domainU = false;
            DA.GetData<bool>(6, ref domainU);

            bool domainV = false;
            DA.GetData<bool>(7, ref domainV);

            bool trims = false;
            DA.GetData<bool>(8, ref trims);

            // The NURBS forms of face 0 supply the point counts, degrees and domains; for a
            // polysurface any other faces are ignored.
            NurbsSurface referenceSrf = referenceSurface.Faces[0].ToNurbsSurface();
            NurbsSurface targetSrf = targetSurface.Faces[0].ToNurbsSurface();

            int uPoints = 0;
            int vPoints = 0;
            int uDegree = 0;
            int vDegree = 0;

            // Each of these four values is chosen on its own. For example, a reference with 4x4
            // points of degree 3, a target with 10x6 points of degree 2, and only Points U on,
            // give a rebuild to degree 2x2 with 4x6 points.
            if (pointsU) { uPoints = referenceSrf.Points.CountU; }
            else { uPoints = targetSrf.Points.CountU; }

            if (pointsV) { vPoints = referenceSrf.Points.CountV; }
            else { vPoints = targetSrf.Points.CountV; }

            if (degreeU) { uDegree = referenceSrf.Degree(0); }
            else { uDegree = targetSrf.Degree(0); }

            if (degreeV) { vDegree = referenceSrf.Degree(1); }
            else { vDegree = targetSrf.Degree(1); }           

            NurbsSurface rebuildSrf;
            // With all four rebuild switches off, the target surface is used as it is, so only
            // domains and trims can change; the SetDomain calls below then act on targetSrf
            // itself.
            if (pointsU == false && pointsV == false && degreeU == false && degreeV == false)
            {
                rebuildSrf = targetSrf;
            }
            else { rebuildSrf = targetSrf.Rebuild(uDegree, vDegree, uPoints, vPoints); }

            // The error text covers a point count below degree plus one, which can arise when a
            // count and a degree come from different surfaces, such as degree 3 with 3 points. The
            // output is then left unset.
            if (rebuildSrf == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rebuild failed: each control point count must be at least the degree plus one.");
                return;
            }

            // The domains are set after rebuilding, and the target's own domain is written back
            // when a switch is off, so the output's domain never depends on what Rebuild produced.
            if (domainU)
            {
                Interval intervalU = new Interval(referenceSrf.Domain(0).T0, referenceSrf.Domain(0).T1);
                rebuildSrf.SetDomain(0, intervalU);
            }
            else
            {
                Interval intervalU = new Interval(targetSrf.Domain(0).T0, targetSrf.Domain(0).T1);
                rebuildSrf.SetDomain(0, intervalU);
            }

            if (domainV)
            {
                Interval intervalV = new Interval(referenceSrf.Domain(1).T0, referenceSrf.Domain(1).T1);
                rebuildSrf.SetDomain(1, intervalV);
            }
            else
            {
                Interval intervalV = new Interval(targetSrf.Domain(1).T0, targetSrf.Domain(1).T1);
                rebuildSrf.SetDomain(1, intervalV);
            }

            Brep superSurface;

            // Trims are copied only after the domains are final, because trim curves live in the
            // face's parameter space; reference trims drawn over a 0 to 1 domain fall on the
            // matching region only if the rebuilt surface also spans 0 to 1.
            if (!trims)
            { superSurface = Brep.CopyTrimCurves(targetSurface.Faces[0], rebuildSrf, GH_Component.DocumentTolerance()); }
            else
            { superSurface = Brep.CopyTrimCurves(referenceSurface.Faces[0], rebuildSrf, GH_Component.DocumentTolerance()); }

            // When copying the trims fails, the rebuilt surface is output untrimmed rather than
            // leaving the output empty.
            if (superSurface == null)
            { superSurface = rebuildSrf.ToBrep(); }

            DA.SetData(0, superSurface);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSuperSrfIcon; }
        }

        /// <summary>
        /// Places the component in the fourth section of its ribbon tab.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved Grasshopper definitions find this component by this value.
            get { return new Guid("dfee73f6-9829-420e-b278-cbc2b651df0d"); }
        }
    }
}
