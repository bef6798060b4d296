using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_Plane._4_Plane
{
    /// <summary>
    /// Grasshopper component that lays a grid of surface frames and normals. Each u value gets its
    /// own branch holding one entry per v value.
    /// </summary>
    public class ParameterPlaneDivideSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ParameterPlaneDivideSurface class.
        /// </summary>
        public ParameterPlaneDivideSurface()
          : base("Parameter Plane Divide Surface", "ParamPlnDivSrf",
              "Generate a grid of surface normal oriented planes on a surface from domain dividing {u} and {v} parameters.",
              "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
            // Both lists are read as fractions of the surface domain, because the domains are set
            // to 0..1 before evaluation.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Resulting division planes on surface", GH_ParamAccess.tree);
            pManager.AddVectorParameter("Normals", "N", "Resulting surface normal vectors at division plane origins", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input parameters
            GH_Surface S = null;
            if (!DA.GetData(0, ref S)) return;
            if (!S.IsValid) return;
            Surface surface = null;
            S.CastTo(out surface);
            // Reads the same input again straight into a Surface, replacing the cast result.
            DA.GetData(0, ref surface);

            List<double> u_params = new List<double>();
            DA.GetDataList(1, u_params);

            List<double> v_params = new List<double>();
            DA.GetDataList(2, v_params);

            // Force parameters into unit domains
            Interval unit = new Interval(0.0, 1.0);
            // Reparameterizing both directions to 0..1 makes the inputs domain-independent. For
            // example, u=0.5 is always the middle of the u domain.
            surface.SetDomain(0, unit);
            surface.SetDomain(1, unit);

            // Create result data trees
            GH_Structure<GH_Plane> resultPlanes = new GH_Structure<GH_Plane>();
            GH_Structure<GH_Vector> resultVectors = new GH_Structure<GH_Vector>();

            // Get current path
            GH_Path pathIn = DA.ParameterTargetPath(0);
            // The input's target path and item index are extended with the u index. Each solve
            // iteration then writes its own branches instead of merging into one.
            pathIn = pathIn.AppendElement(DA.ParameterTargetIndex(0));

            for (int i = 0; i < u_params.Count; i++)
            {
                // Containers to hold 1 lists worth of created planes and normals
                List<GH_Plane> plane_LoL = new List<GH_Plane>();
                List<GH_Vector> vec_LoL = new List<GH_Vector>();

                // Create path at list index
                GH_Path pathLoL = pathIn.AppendElement(i);
                // Creates the branch even when no v values exist, so every u value still has a
                // branch.
                resultPlanes.EnsurePath(pathLoL);
                resultVectors.EnsurePath(pathLoL);

                for (int j = 0; j < v_params.Count; j++)
                {

                    Plane spawned = new Plane();
                    // FrameAt gives a plane whose Z axis is the surface normal. The separate
                    // NormalAt output lines up index for index with the planes.
                    surface.FrameAt(u_params[i], v_params[j], out spawned);
                    GH_Plane gh_spawned = new GH_Plane();
                    gh_spawned.CastFrom(spawned);

                    Vector3d vector = surface.NormalAt(u_params[i], v_params[j]);
                    GH_Vector gh_vector = new GH_Vector();
                    gh_vector.CastFrom(vector);

                    plane_LoL.Add(gh_spawned);
                    vec_LoL.Add(gh_vector);
                }
                resultPlanes.AppendRange(plane_LoL, pathLoL);
                resultVectors.AppendRange(vec_LoL, pathLoL);
            }
            DA.SetDataTree(0, resultPlanes);
            DA.SetDataTree(1, resultVectors);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfDivSrfFrmsIcon;
            }
        }

        /// <summary>
        /// Exposure for the display panel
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
            get { return new Guid("ef8f0e8a-0567-476d-9a04-0b3db9c4a55d"); }
        }
    }
}
