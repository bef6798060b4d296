using System;
using Rhino;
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
    /// Component to reduce a mesh by faces.
    /// </summary>
    public class ReduceMeshByFaces_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the ReduceMeshByFaces class.
        /// </summary>
        public ReduceMeshByFaces_OBSOLETE()
            : base("Reduce Mesh By Faces", "ReduMshFaces", "Reduce the face count of a mesh to a target amount (look at Rhino command line to see progress % of operation).", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddMeshParameter("Mesh", "M", "Mesh to reduce", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face Count", "F", "Target face count. This number is just a target goal, face count in resulting reduced mesh may differ", GH_ParamAccess.item, 20);
            // Accuracy must be in 1 to 10, and out-of-range values fall back to 1 below.
            pManager.AddIntegerParameter("Accuracy", "A", "Accuracy of reduction (1 = Least, 10 = Most)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Face Type", "T", "0 = Default (face types are a direct result of the reduction)" + Environment.NewLine +
                                         "1 = Quadrangulate if possible (gets applied after reduction, may change face count)" + Environment.NewLine +
                                         "2 = Triangulate all (gets applied after reduction, may change face count)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Distort", "D", "If true, mesh will reduce to reach the desired face count" + Environment.NewLine + "If false, mesh will reduce only until the point at which the mesh shape would be required to change", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Normalize", "N", "More equally distribute the mesh face sizes", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddMeshParameter("Reduced", "R", "Resulting reduced mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count Difference", "C", "Difference in face count between the original mesh and the reduced mesh", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            int facecount = 0;
            DA.GetData(1, ref facecount);

            int accuracy = 0;
            DA.GetData(2, ref accuracy);

            int type = 0;
            DA.GetData(3, ref type);

            bool distort = false;
            DA.GetData(4, ref distort);

            bool normal = false;
            DA.GetData(5, ref normal);

            // Face types outside 0 to 2 fall back to 0 with a warning instead of an error, so the
            // solve still runs.
            if (type < 0 || type > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid face type values are 0,1,2. Default face type will be used because the current face value is not in this range.");
                type = 0;
            }

            if (accuracy < 1 || accuracy > 10)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid accuracy values are from 1 to 10. Accuracy value 1 will be used because the current accuracy value is not in this range.");
                accuracy = 1;
            }

            // The face count is taken before the reduction, because Reduce changes the mesh in
            // place.
            var count1 = mesh.Faces.Count();

            if (type == 0)
            {

                // The face count is only a target: with Distort false, reduction stops once
                // reaching the count would change the shape.
                mesh.Reduce(facecount, distort, accuracy, normal);

            } else if (type == 1)
            {

                mesh.Reduce(facecount, distort, accuracy, normal);
                // Quads are formed after reducing, so the final count can drop below the target as
                // triangle pairs merge.
                mesh.Faces.ConvertTrianglesToQuads(2 * (RhinoMath.ToRadians(1)), 0.875);


            } else if (type == 2)
            {

                mesh.Reduce(facecount, distort, accuracy, normal);
                // Splitting each quad into two triangles can raise the final count above the
                // target.
                mesh.Faces.ConvertQuadsToTriangles();

            }

            // The count is taken after the face type conversion, so the difference includes faces
            // gained or lost by it; for example 1000 faces reduced to 200 triangles then paired
            // into 120 quads gives 880.
            var count2 = mesh.Faces.Count();

            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Compact();


            DA.SetData(0, mesh);
            // The difference is positive when faces were removed and can be negative when
            // triangulation added more faces than reduction removed.
            DA.SetData(1, count1 - count2);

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
                return Braravel.Properties.Resources.PfReduMshIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e277a580-15d9-48ac-b0bd-8167648d5606"); }
        }

    }

}
