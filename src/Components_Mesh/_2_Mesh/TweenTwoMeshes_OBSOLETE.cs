/*
 * Blends two meshes with matching vertex counts into one in-between mesh, moving each vertex in a
 * straight line from its position in the first mesh toward its position in the second. The result
 * keeps the first mesh's faces and gets recomputed normals. If the vertex counts differ, an error
 * is raised and nothing is output.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenTwoMeshes_OBSOLETE : GH_Component
    {
        public TweenTwoMeshes_OBSOLETE()
            : base("Tween Two Meshes", "Twn2Mshs", "Tween between two meshes, meshes must have the same topology.", "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh A", "A", "Mesh to tween from", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh B", "B", "Mesh to tween to", GH_ParamAccess.item);

            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh A, 1.0 = Mesh B)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh meshA = new Mesh();
            DA.GetData(0, ref meshA);

            Mesh meshB = new Mesh();
            DA.GetData(1, ref meshB);

            double factor = 0.0;
            DA.GetData(2, ref factor);

            Point3d[] vectorA = meshA.Vertices.ToPoint3dArray();
            Point3d[] vectorB = meshB.Vertices.ToPoint3dArray();

            // Only vertex counts are compared. Mesh A's faces are reused below, so vertex i of A
            // must correspond to vertex i of B.
            if(vectorA.Length != vectorB.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh A and B are required to have the same topology, Tweens will be null between meshes with different topologies.");
            }
            else
            {
                Point3d[] tweenArray = new Point3d[vectorA.Length];

                // A factor of 0 gives A and 1 gives B; values outside 0..1 extrapolate. With A at
                // (0,0,0) and B at (2,0,0), 0.25 gives (0.5,0,0) and 1.5 gives (3,0,0).
                for (int i = 0; i < vectorA.Length; i++)
                {
                    Vector3d difference = (vectorB[i] - vectorA[i]) * factor;
                    tweenArray[i] = vectorA[i] + difference;
                }

                Mesh tweenMesh = new Mesh();

                tweenMesh.Vertices.AddVertices(tweenArray);
                // The faces are copied from A unchanged, so they refer to the blended vertices by
                // the same indices.
                tweenMesh.Faces.AddFaces(meshA.Faces.ToArray());

                tweenMesh.Normals.ComputeNormals();
                tweenMesh.FaceNormals.ComputeFaceNormals();
                tweenMesh.Compact();

                DA.SetData(0, tweenMesh);
            }

            
        }

        protected override Bitmap Icon
        {
            get
            {
                return (Properties.Resources.PfTwn2MshsIcon);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{8998626A-4D9D-481b-A7B6-83BB59095544}"); }
        }
    }
}
