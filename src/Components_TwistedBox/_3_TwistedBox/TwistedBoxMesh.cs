/*
 * Builds layers of eight-point boxes on a mesh. The mesh is offset by the thickness, then one copy
 * of the mesh is made for each w value by moving every vertex part of the way toward its offset
 * counterpart. Each face in one layer is joined to the same face in the next layer to make a box.
 * The offset and every layer copy are indexed by the original vertex numbers and reuse the
 * original face list, so a face index and its vertex indices mean the same thing in every layer.
 * Quad faces give full boxes; triangle faces give boxes whose fourth corner repeats the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxMesh : GH_Component
    {
        public TwistedBoxMesh() : base("Twisted Box Mesh", "TBoxMsh",
            "Create a layered array of connected twisted boxes on a mesh from the faces and a parameter domain divided" +
            " thickness, works on quad and triangle faces.",
            "Braravel", "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to create twisted box array on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T",
                "Overall thickness of the twisted box array from the mesh, offset from the faces",
                GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Parameters W", "w",
                "Division parameters along thickness {w} domain ({w}0.0 = Mesh, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine +
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0, 0.5, 1 });
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array on mesh", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            double thick = 0;
            DA.GetData(1, ref thick);

            List<double> parameters = new List<double>();
            DA.GetDataList(2, parameters);

            // A single w value gets a leading 0, so [0.7] becomes [0, 0.7]: one layer from the
            // mesh to 0.7 of the thickness.
            if (parameters.Count == 1)
            {
                parameters.Insert(0, 0);
            }

            Mesh offset = new Mesh();

            // With zero thickness the mesh itself is used as the offset, so every layer copy lands
            // on the mesh and all boxes are flat.
            if (thick == 0)
            {
                offset = mesh;
            }

            else
            {
                offset = mesh.Offset(-thick);
            }

            List<Mesh> ParamMeshes = new List<Mesh>();
            var origVertices = mesh.Vertices.ToPoint3dArray();
            var offsetVertices = offset.Vertices.ToPoint3dArray();

            for (int i = 0; i < parameters.Count; i++)
            {
                Point3d[] paramVertices = new Point3d[origVertices.Length];

                for (int j = 0; j < origVertices.Length; j++)
                {
                    // Each layer vertex lies on the line from the original vertex to the offset
                    // vertex with the same index: w = 0.5 with a vertex at (0,0,0) and its offset
                    // at (0,0,-2) gives (0,0,-1). This pairing by index relies on the offset
                    // listing at least as many vertices, in the same order.
                    Vector3d v = (offsetVertices[j] - origVertices[j]) * parameters[i];
                    paramVertices[j] = origVertices[j] + v;
                }

                Mesh m = new Mesh();
                m.Vertices.AddVertices(paramVertices);
                // Copying the original face list keeps face j of every layer on the same vertex
                // indices as face j of the mesh.
                m.Faces.AddFaces(mesh.Faces.ToArray()); 
                ParamMeshes.Add(m);
            }

            List<GH_TwistedBox> Boxes = new List<GH_TwistedBox>();

            // Layer i is the bottom and layer i + 1 is the top, so L layers give L − 1 bands with
            // one box per face in each band; the default three values give two bands.
            for (int i = 0; i < ParamMeshes.Count - 1; i++)
            {
                var botVertices = ParamMeshes[i].Vertices.ToPoint3dArray();
                var topVertices = ParamMeshes[i + 1].Vertices.ToPoint3dArray();

                for (int j = 0; j < mesh.Faces.Count; j++)
                {
                    if (mesh.Faces[j].IsQuad == true)
                    {
                        List<Point3d> layerBox = new List<Point3d>();
                        // The bottom corners A, B, C, D come first, then the same corners on the
                        // layer above.
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].A]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].B]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].C]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].D]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].A]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].B]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].C]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].D]);

                        GH_TwistedBox b = new GH_TwistedBox(layerBox);
                        Boxes.Add(b);
                    }

                    else
                    {
                        List<Point3d> layerBox = new List<Point3d>();
                        // A triangle has no D, so A is repeated as the fourth corner on both
                        // levels, giving a wedge-shaped box with one collapsed edge.
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].A]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].B]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].C]);
                        layerBox.Add(botVertices[ParamMeshes[i].Faces[j].A]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].A]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].B]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].C]);
                        layerBox.Add(topVertices[ParamMeshes[i + 1].Faces[j].A]);

                        GH_TwistedBox b = new GH_TwistedBox(layerBox);
                        Boxes.Add(b);
                    }
                }
            }

            // Boxes are output band by band and, within each band, in face order.
            DA.SetDataList(0, Boxes);
        }
        protected override Bitmap Icon { get { return Resources.PfTBoxsOnMshIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        public override Guid ComponentGuid { get { return new Guid("6cccdaaa-941b-4631-a801-9915d0e2cd0d"); } }
    }
}
