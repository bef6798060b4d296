using System;
using Rhino;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Mesh._3_Mesh
{

    /// <summary>
    /// Component to create a mesh from a closed or open polyline.
    /// </summary>
    public class PolylineToMesh_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the PolylineToMesh class.
        /// </summary>
        public PolylineToMesh_OBSOLETE()
            : base("Polyline To Mesh", "PLine2Msh", "Create a mesh from a closed or open polyline boundary.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "Pl", "Polyline boundary which represents the naked edges of the mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Quadrangulate", "Q", "Make quad mesh faces where possible", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is registered with list access, but one mesh is set on it per solve.
            pManager.AddMeshParameter("Mesh", "M", "Resulting mesh from polyline boundary", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_Curve line = default(GH_Curve);
            if (!DA.GetData(0, ref line)) { return; }
            // An input that is present but invalid gives no output and no message.
            if (!line.IsValid) { return; }

            Curve curve = null;
            line.CastTo(out curve);

            // This second read replaces the cast result with Grasshopper's own conversion of the
            // same input.
            DA.GetData(0, ref curve);

            bool quad = false;
            DA.GetData(1, ref quad);

            Polyline c;
            // Only curves that are already polylines are accepted; smooth curves fail here with an
            // error instead of being sampled.
            if (!curve.TryGetPolyline(out c))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve must be a polyline, try converting it to a polyline with Grasshopper's Curve To Polyline component.");

            }
            else
            {

           
                if (!c.IsClosed)
                {

                    // An open polyline with N segments has N+1 points, so the loop copies points 0
                    // through N.
                    var count = c.SegmentCount;

                    var cpt = new List<Point3d>();

                    for (int i = 0; i < count + 1; i++)
                    {

                        cpt.Add(c.PointAt(i));

                    }

                    // Repeating the first point closes the outline, so 4 points A,B,C,D become
                    // A,B,C,D,A and the last edge runs from D back to A.
                    cpt.Add(c.PointAt(0));

                    c = new Polyline(cpt);

                }

                // Returns null when the outline cannot be triangulated, such as a degenerate or
                // self-intersecting loop.
                Mesh mesh = Mesh.CreateFromClosedPolyline(c);

                if (mesh == null)
                {

                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh could not be made.");

                }
                else
                {

                    if (quad)
                    {
                        // Two degrees is the angle tolerance and 0.875 the ratio limit for pairing
                        // triangles into quads.
                        mesh.Faces.ConvertTrianglesToQuads(2 * (RhinoMath.ToRadians(1)), 0.875);
                    }

                    mesh.Normals.ComputeNormals();
                    mesh.FaceNormals.ComputeFaceNormals();
                    // Merging coincident vertices removes the duplicated start and end points so
                    // the boundary is a single loop.
                    mesh.Vertices.CombineIdentical(true, true);
                    mesh.UnifyNormals();
                    mesh.Normals.ComputeNormals();
                    mesh.FaceNormals.ComputeFaceNormals();
                    mesh.Compact();

                    DA.SetData(0, mesh);

                }

            }

        }


        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfPLine2MshIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("c9b925de-13aa-4b55-8470-977ac9567c68"); }
        }

    }

}
