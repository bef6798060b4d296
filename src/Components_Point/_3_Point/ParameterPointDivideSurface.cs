using System;
using System.Collections.Generic;
using System.Linq;

using GH = Grasshopper;
using GHK = Grasshopper.Kernel;
using GHP = Grasshopper.Kernel.Parameters;
using GHT = Grasshopper.Kernel.Types;
using RH = Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._3_Point
{
    /// <summary>
    /// Grid component: for every u value it emits one branch holding a point and a normal for each
    /// v value, so the output is paramSetU.Count branches of paramSetV.Count items.
    /// </summary>
    public class ParameterPointDivideSurface : GHK.GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public ParameterPointDivideSurface()
            : base("Parameter Point Divide Surface", "ParamPtDivSrf",
                @"Generate a grid of points on a surface from domain dividing {u} and {v} parameters.", 
                @"Braravel", @"Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GHK.GH_Component.GH_InputParamManager pManager)
        { 
		    pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GHK.GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", @"Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + 
                                        Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                                        GHK.GH_ParamAccess.list, new List<double>() { 0.00, 0.25, 0.50, 0.75, 1.00 });
            pManager.AddNumberParameter("Parameters V", "v", @"Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + 
                                        Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                                        GHK.GH_ParamAccess.list, new List<double>() { 0.00, 0.25, 0.50, 0.75, 1.00 });
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GHK.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Resulting division points on surface", GHK.GH_ParamAccess.tree);
            pManager.AddVectorParameter("Normals", "N", "Resulting surface normal vectors at division points", GHK.GH_ParamAccess.tree);
        }
        
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(GHK.IGH_DataAccess DA)
        {
            // Reading the input as GH_Surface first lets a missing or invalid surface end the
            // solve before any geometry work is done.
            GHT.GH_Surface gh_srf = null;
            if (!DA.GetData(0, ref gh_srf) || !gh_srf.IsValid) { return; }
            RH.Surface surface = null;
            gh_srf.CastTo(out surface);
            // The surface is fetched again straight into a RhinoCommon Surface, replacing the
            // value set by CastTo just above.
            DA.GetData(0, ref surface);

            List<double> paramSetU = new List<double>();
            DA.GetDataList(1, paramSetU);
            List<double> paramSetV = new List<double>();
            DA.GetDataList(2, paramSetV);

            RH.Interval interval01 = new RH.Interval(0.0, 1.0);

            // Reparameterising both directions to 0..1 makes the u and v inputs fractions of each
            // direction, so 0.5 is mid-domain whatever the surface's own domain is.
            surface.SetDomain(0, interval01);
            surface.SetDomain(1, interval01);

            GHK.Data.GH_Structure<GHT.GH_Point> gh_divisionPoints = new GHK.Data.GH_Structure<GHT.GH_Point>();
            GHK.Data.GH_Structure<GHT.GH_Vector> gh_normalVectors = new GHK.Data.GH_Structure<GHT.GH_Vector>();
            // The branch path is built from the surface input's target path plus its item index,
            // so each surface gets its own set of row branches.
            GHK.Data.GH_Path basePath = DA.ParameterTargetPath(0);
            basePath = basePath.AppendElement(DA.ParameterTargetIndex(0));

            for (int i = 0; i < paramSetU.Count; i++)
            {
                List<GHT.GH_Point> temp_gh_divisionPoints = new List<GHT.GH_Point>();
                List<GHT.GH_Vector> temp_gh_normalVectors = new List<GHT.GH_Vector>();

                // Each u value becomes a sub-branch; with the default five u values and five v
                // values this gives five branches of five points.
                GHK.Data.GH_Path currentPath = basePath.AppendElement(i);
                gh_divisionPoints.EnsurePath(currentPath);
                gh_normalVectors.EnsurePath(currentPath);

                for (int j = 0; j < paramSetV.Count; j++)
                {
                    // Parameters outside 0..1 are passed to PointAt and NormalAt unchanged; the
                    // input description asks for values between 0 and 1.
                    RH.Point3d point = surface.PointAt(paramSetU[i], paramSetV[j]);
                    GHT.GH_Point gh_point = new GHT.GH_Point();
                    gh_point.CastFrom(point);

                    RH.Vector3d vector = surface.NormalAt(paramSetU[i], paramSetV[j]);
                    GHT.GH_Vector gh_vector = new GHT.GH_Vector();
                    gh_vector.CastFrom(vector);

                    temp_gh_divisionPoints.Add(gh_point);
                    temp_gh_normalVectors.Add(gh_vector);
                }
                // Rows are appended in v-input order, so unsorted or duplicate v values come out
                // in that same order and repeat.
                gh_divisionPoints.AppendRange(temp_gh_divisionPoints, currentPath);
                gh_normalVectors.AppendRange(temp_gh_normalVectors, currentPath);
            }
            DA.SetDataTree(0, gh_divisionPoints);
            DA.SetDataTree(1, gh_normalVectors);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfDivSrfPtsIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("c217e465-cbd8-4db8-a305-28903dde6027"); }
        }
        
        public override GHK.GH_Exposure Exposure
        {
            get { return GHK.GH_Exposure.tertiary; }
        }
    }
}
