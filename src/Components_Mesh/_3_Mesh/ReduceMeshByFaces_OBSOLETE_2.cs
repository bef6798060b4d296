/*
 * Reduces a mesh toward a target face count with Rhino's mesh reduction, then optionally converts
 * the faces to quads or triangles. Out-of-range accuracy and face type inputs are replaced by
 * defaults with a warning instead of stopping the solve. The face count is taken before and after,
 * and the difference is output next to the reduced mesh.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class ReduceMeshByFaces_OBSOLETE_2 : GH_Component
    {
        public ReduceMeshByFaces_OBSOLETE_2(): base("Reduce Mesh By Faces", "ReduMshFaces", "Reduce the face count of a mesh to a target amount (look at Rhino command line to see progress % of operation).", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to reduce", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face Count", "F", "Target face count. This number is just a target goal, face count in resulting reduced mesh may differ", GH_ParamAccess.item, 20);
            pManager.AddIntegerParameter("Accuracy", "A", "Accuracy of reduction (1 = Least, 10 = Most)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Face Type", "T", "0 = Default (face types are a direct result of the reduction)" + Environment.NewLine +
                "1 = Quadrangulate if possible (gets applied after reduction, may change face count)" + Environment.NewLine +
                "2 = Triangulate all (gets applied after reduction, may change face count)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Distort", "D", "If true, mesh will reduce to reach the desired face count" + Environment.NewLine + "If false, mesh will reduce only until the point at which the mesh shape would be required to change", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Normalize", "N", "More equally distribute the mesh face sizes", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Reduced", "R", "Resulting reduced mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count Difference", "C", "Difference in face count between the original mesh and the reduced mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh meshInput = new Rhino.Geometry.Mesh();
            DA.GetData(0, ref meshInput);

            int faceCount = 0;
            DA.GetData(1, ref faceCount);

            int accuracy = 0;
            DA.GetData(2, ref accuracy);

            int faceType = 0;
            DA.GetData(3, ref faceType);
            // A face type outside 0..2 falls back to 0, meaning no conversion after reduction; for
            // example 5 becomes 0 with a warning.
            if (faceType < 0 || faceType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid face type values are 0,1,2. Default face type will be used because the current face value is not in this range.");
                faceType = 0;
            }

            bool distort = false;
            DA.GetData(4, ref distort);

            bool normalize = false;
            DA.GetData(5, ref normalize);
            
            // Accuracy outside 1..10 is set to 1, the lowest, rather than to the nearest end, so
            // 15 becomes 1, not 10.
            if (accuracy < 1 || accuracy > 10)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid accuracy values are from 1 to 10. Accuracy value 1 will be used because the current accuracy value is not in this range.");
                accuracy = 1;
            }

            // Counted before Reduce, which changes the mesh in place, so the difference can be
            // computed afterwards.
            var originalFaceCount = meshInput.Faces.Count();

            if (faceType == 0)
            {
                // The arguments are the target face count, whether the shape may be distorted to
                // reach it, the accuracy, and whether to even out face sizes. The target is a
                // goal, not a guaranteed result.
                meshInput.Reduce(faceCount, distort, accuracy, normalize);
            }
            else if (faceType == 1)
            {
                meshInput.Reduce(faceCount, distort, accuracy, normalize);
                // Quads are formed after reduction by merging triangle pairs within the angle and
                // ratio tolerances, which lowers the face count further.
                meshInput.Faces.ConvertTrianglesToQuads(0.034906585039886591, 0.0);
            }
            else if (faceType == 2)
            {
                meshInput.Reduce(faceCount, distort, accuracy, normalize);
                // Triangulation splits each quad into two, so the final count can exceed the
                // target: 20 reduced quads become 40 triangles.
                meshInput.Faces.ConvertQuadsToTriangles();
            }
            var newFaceCount = meshInput.Faces.Count();

            meshInput.Normals.ComputeNormals();
            meshInput.FaceNormals.ComputeFaceNormals();
            meshInput.Compact();

            DA.SetData(0, meshInput);
            // Original minus new count. Triangulation can make this smaller than the reduction
            // alone; for example, 100 faces reduced to 20 quads and then triangulated gives 100 -
            // 40 = 60.
            DA.SetData(1, originalFaceCount - newFaceCount);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfReduMshIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("6b0107ea-3977-4079-84fa-5860e7400207");
    }
}
