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


namespace Braravel.Components.Components_Surface._6_Surface
{
    /// <summary>
    /// Get statistics about a surface or polysurface (Brep) such as face count, untrimmed face count, trimmed face count, edge count, vertex count, and countrol point count.
    /// </summary>
    public class SurfaceStatistics : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SurfaceStatistics class.
        /// </summary>
        public SurfaceStatistics()
            : base("Surface Statistics", "SrfStats",
                "Get statistics about a surface or polysurface (Brep) such as face count, untrimmed face count, trimmed face count, edge count, vertex count, and countrol point count.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface or Polysurface (Brep) to get statistics of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Face Count", "F", "Number of surface or polysurface (Brep) faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Untrimmed Face Count", "U", "Number of untrimmed surface or polysurface (Brep) faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Trimmed Face Count", "T", "Number of trimmed surface or polysurface (Brep) faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge Count", "E", "Number of surface or polysurface (Brep) edges", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Vertex Count", "V", "Number of surface or polysurface (Brep) vertices", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Control Point Count", "C", "Number of surface or polysurface (Brep) control points", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If GetData fails, the Brep stays empty and every count is output as zero.
            Brep surface = new Brep();
            DA.GetData<Brep>(0, ref surface);

            int untrimmedFaces = 0;
            int trimmedFaces = 0;
            int pointCount = 0;
            // One pass over the faces gathers both the control point total and the
            // trimmed/untrimmed split.
            for (int i = 0; i < surface.Faces.Count; i++)
            {
                // The count is taken from the NURBS form of the underlying surface, so trimming
                // never lowers it. For example, a 4x4 face gives 16 even if most of it is trimmed
                // away.
                int controlPointCount = surface.Faces[i].ToNurbsSurface().Points.Count();
                pointCount += controlPointCount;

                // IsSurface is true only when the face's trim matches its surface edges. Every
                // face therefore counts toward exactly one of the two totals.
                if (surface.Faces[i].IsSurface)
                { untrimmedFaces++; }
                else
                { trimmedFaces++; }
            }

            // The output order must match RegisterOutputParams. Face count always equals untrimmed
            // plus trimmed.
            DA.SetData(0, surface.Faces.Count);
            DA.SetData(1, untrimmedFaces);
            DA.SetData(2, trimmedFaces);
            DA.SetData(3, surface.Edges.Count);
            DA.SetData(4, surface.Vertices.Count);
            DA.SetData(5, pointCount);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSrfStatsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // The saved definitions identify the component by this ID.
            get { return new Guid("70daf8ad-bd11-41d9-8676-a8a368cdf072"); }
        }
    }
}
