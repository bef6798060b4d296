/*
 * Builds twisted boxes on a single mesh. It offsets the mesh by the negative thickness, then
 * blends each vertex linearly toward its offset at every {w} value, giving one layer mesh per
 * value. Neighbouring layers are paired face by face into eight-corner boxes, so W.Count values
 * give W.Count - 1 rows. Vertices of the mesh and its offset are matched purely by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using Rhino.Geometry;

using SquishyXMorphs;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Braravel Component Twisted Box Mesh
    /// </summary>
    public class TwistedBoxMesh_OBSOLETE : GH_Component
    {

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs 0 to 2 are read in this order. The defaults are a thickness of 2 and layers
            // at 0, 0.5 and 1.
            pManager.AddMeshParameter("Mesh", "M", "Mesh to create twisted box array on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array from the mesh, offset from the faces", GH_ParamAccess.item, 2.0);

            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness domain (0.0 = Mesh, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox resultTB = new Parameter_TwistedBox();
            pManager.AddParameter(resultTB, "Twisted Boxes", "TB", "Resulting twisted box array on mesh", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh Mesh = new Mesh();
            DA.GetData(0, ref Mesh);

            double Thickness = 0.0;
            DA.GetData(1, ref Thickness);

            List<double> W = new List<double>();
            DA.GetDataList(2, W);
            // A single value gets 0.0 in front so at least one row of boxes exists, e.g. {0.6}
            // becomes {0.0, 0.6}.
            if (W.Count == 1)
            {
                W.Insert(0, 0.0);
            }

            Mesh meshFrame = new Mesh();
            // Zero thickness uses the input mesh itself as the far layer, so all layers coincide
            // and the boxes are flat.
            if (Thickness == 0.0)
            {
                meshFrame = Mesh;
            }
            else
            {
                // Offsets by -Thickness, so a positive thickness builds the far layer on the side
                // opposite a positive offset. A {w} of 1.0 lands on this mesh.
                meshFrame = Mesh.Offset(-Thickness);
            }

            List<Mesh> interpolateMeshes = new List<Mesh>();
            Point3d[] pointMeshA = Mesh.Vertices.ToPoint3dArray();
            Point3d[] pointMeshB = meshFrame.Vertices.ToPoint3dArray();
            // Blends each vertex linearly. For example, vertex (0,0,0), offset (0,0,-2) and w =
            // 0.5 give (0,0,-1), and values outside 0 to 1 extrapolate.
            for (int i = 0; i < W.Count; i++)
            {
                Point3d[] intermediatePoints = new Point3d[pointMeshA.Length];
                for (int j = 0; j < pointMeshA.Length; j++)
                {
                    Vector3d move = (pointMeshB[j] - pointMeshA[j]) * W[i];
                    intermediatePoints[j] = pointMeshA[j] + move;
                }
                Mesh singInterpolateMesh = new Mesh();
                singInterpolateMesh.Vertices.AddVertices(intermediatePoints);
                // Every layer reuses the input faces, so face j refers to the same corners on
                // every layer.
                singInterpolateMesh.Faces.AddFaces(Mesh.Faces.ToArray());
                interpolateMeshes.Add(singInterpolateMesh);
            }

            List<GH_TwistedBox> collectiveTB = new List<GH_TwistedBox>();
            // Pairs layer i with layer i + 1. A quad gives corners A to D on the lower layer and
            // then on the upper layer, and a triangle repeats A as the fourth corner on each
            // layer.
            for (int i = 0; i < (interpolateMeshes.Count - 1); i++)
            {
                Point3d[] meshAPts = interpolateMeshes[i].Vertices.ToPoint3dArray();
                Point3d[] meshBPts = interpolateMeshes[i + 1].Vertices.ToPoint3dArray();
                for (int j = 0; j < Mesh.Faces.Count; j++)
                {
                    if (Mesh.Faces[j].IsQuad)
                    {
                        List<Point3d> pointList = new List<Point3d>();
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].A]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].B]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].C]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].D]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].A]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].B]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].C]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].D]);

                        GH_TwistedBox singleTB = new GH_TwistedBox(pointList);
                        collectiveTB.Add(singleTB);
                    }
                    else
                    {
                        List<Point3d> pointList = new List<Point3d>();
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].A]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].B]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].C]);
                        pointList.Add(meshAPts[interpolateMeshes[i].Faces[j].A]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].A]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].B]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].C]);
                        pointList.Add(meshBPts[interpolateMeshes[i + 1].Faces[j].A]);

                        GH_TwistedBox singleTB = new GH_TwistedBox(pointList);
                        collectiveTB.Add(singleTB);
                    }
                }
            }
            // The boxes are ordered row by row, with faces in order within each row.
            DA.SetDataList(0, collectiveTB);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTBoxsOnMshIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar, while saved definitions that contain it
            // still load.
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            // A fixed identity that Grasshopper uses to match saved instances to this component.
            get { return (new Guid("8d6c89be-b132-4dcd-a7c2-d7016ee0f286")); }
        }

        public TwistedBoxMesh_OBSOLETE() : base("Twisted Box Mesh", "TBoxMsh", "Create a layered array of connected twisted boxes on a mesh from the faces, works on quad and triangle faces.", "Braravel", "Twisted Box")
        {
        }
    }
}
