/*
 * Builds layers of eight-point twisted boxes between two meshes whose vertices correspond by
 * index. SolveInstance makes one interpolated mesh per w value by moving each vertex of Mesh A
 * toward the same-index vertex of Mesh B, and gives every interpolated mesh Mesh A's face list.
 * Each pair of neighbouring interpolated meshes then yields one box per face, built from that
 * face's corners on the lower and upper mesh. The boxes come out as one flat list, layer by layer
 * and face by face within a layer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxTwoMeshes : GH_Component
    {
        public TwistedBoxTwoMeshes()
            : base("Twisted Box Two Meshes", "TBox2Mshs",
                "Create a layered array of connected twisted boxes between meshes from the faces, works on quad and triangle faces." + Environment.NewLine +
                "Meshes must have the same topology.",
                "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            #region register input

            pManager.AddMeshParameter("Mesh A", "A", "Mesh to create twisted boxes from", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh B", "B", "Mesh to create twisted boxes to", GH_ParamAccess.item);
            // With the default {0, 0.5, 1} there are three interpolated meshes and so two layers
            // of boxes. Values are used in list order, and each layer spans from one entry to the
            // next.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between meshes {w} domain ({w}0.0 = Mesh A, {w}1.0 = Mesh B)" + 
                Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                GH_ParamAccess.list, new List<double>{0.0,0.5,1.0});

            #endregion
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            #region register output

            var p0 = new Parameter_TwistedBox();

            pManager.AddParameter(p0, "Twisted Boxes", "TB", "Resulting twisted box array between meshes", GH_ParamAccess.list);

            #endregion
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region inputs

            Mesh mshA = new Mesh();
            DA.GetData(0, ref mshA);

            Mesh mshB = new Mesh();
            DA.GetData(1, ref mshB);

            List<double> w = new List<double>();
            DA.GetDataList(2, w);
            // A single w value would give one interpolated mesh and no pair to span, so 0.0 is put
            // in front: {0.3} becomes {0, 0.3}, one layer from Mesh A to the 0.3 mesh.
            if (w.Count == 1)
            {
                w.Insert(0, 0.0);
            }

            #endregion inputs

            #region outputs

            List<GH_TwistedBox> twBoxs = new List<GH_TwistedBox>();
            
            #endregion

            #region options/checks

            //check inputs for topology
            if (mshA.Vertices.Count != mshB.Vertices.Count)
            {
                // Only vertex counts are compared. On a mismatch the else branch is skipped, and
                // SetDataList below still outputs the empty list.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh A and B are required to have the same topology, Twisted Boxes will be null between meshes with different topologies.");
            }

            else
            {

                //all division meshes
                List<Mesh> allMshs = new List<Mesh>();

                // vA[j] is paired with vB[j] below, so both meshes must list corresponding
                // vertices at the same index.
                var vA = mshA.Vertices.ToPoint3dArray();
                var vB = mshB.Vertices.ToPoint3dArray();

                //loop all division parameters {w}
                for (int i = 0; i < w.Count; i++)
                {
                    //new vertices array
                    var vC = new Point3d[vA.Length];

                    //loop mesh vertices
                    for (int j = 0; j < vA.Length; j++)
                    {
                        //interpolated point between meshes
                        var vD = (vB[j] - vA[j]) * w[i];
                        // w = 0 gives Mesh A's vertex and w = 1 gives Mesh B's. For vA = (0,0,0),
                        // vB = (0,0,10) and w = 0.5 the result is (0,0,5). Values outside 0..1
                        // land on the same line beyond either mesh.
                        vC[j] = vA[j] + vD;
                    }

                    //create new mesh
                    var tmpMeshDivision = new Mesh();
                    tmpMeshDivision.Vertices.AddVertices(vC);
                    // Copying Mesh A's faces means face j uses the same vertex indices in every
                    // layer; Mesh B's own faces are never read.
                    tmpMeshDivision.Faces.AddFaces(mshA.Faces.ToArray());

                    //add to all
                    allMshs.Add(tmpMeshDivision);
                }

                //twisted boxes between division meshes
                for (int i = 0; i < allMshs.Count - 1; i++)
                {
                    // Meshes i and i + 1 form one layer, so n w values give n - 1 layers; an empty
                    // w list gives none.
                    var vI = allMshs[i].Vertices.ToPoint3dArray();
                    var vJ = allMshs[i + 1].Vertices.ToPoint3dArray();

                    for (int j = 0; j < mshA.Faces.Count; j++)
                    {
                        //quads
                        if (mshA.Faces[j].IsQuad)
                        {
                            //points on Divisions
                            var pts = new List<Point3d>
                            {
                                vI[allMshs[i].Faces[j].A], vI[allMshs[i].Faces[j].B],
                                vI[allMshs[i].Faces[j].C], vI[allMshs[i].Faces[j].D],
                                vJ[allMshs[i + 1].Faces[j].A], vJ[allMshs[i + 1].Faces[j].B],
                                vJ[allMshs[i + 1].Faces[j].C], vJ[allMshs[i + 1].Faces[j].D]
                            };

                            //new box along parameters
                            var tBox = new GH_TwistedBox(pts);
                            // Points go in as the face corners A, B, C, D on the lower mesh, then
                            // the same four corners on the upper mesh.
                            twBoxs.Add(tBox);
                        }

                       //tris
                        else
                        {
                            //points on Divisions
                            var pts = new List<Point3d>
                            {
                                vI[allMshs[i].Faces[j].A], vI[allMshs[i].Faces[j].B],
                                vI[allMshs[i].Faces[j].C], vI[allMshs[i].Faces[j].A],
                                vJ[allMshs[i + 1].Faces[j].A], vJ[allMshs[i + 1].Faces[j].B],
                                vJ[allMshs[i + 1].Faces[j].C], vJ[allMshs[i + 1].Faces[j].A]
                            };

                            //new box along parameters
                            var tBox = new GH_TwistedBox(pts);
                            // Triangles have no D corner, so corner A is repeated as the fourth
                            // point on both layers.
                            twBoxs.Add(tBox);
                        }
                    }
                }
            }

            #endregion

            #region outputs

            DA.SetDataList(0, twBoxs);

            #endregion
        }

        protected override Bitmap Icon
        {
            get { return Resources.PfTBoxsBtwnMshsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved definitions by this Guid, so it must stay
            // unchanged.
            get { return new Guid("66309daf-0f89-42ae-9ca7-e723a749dae8"); }
        }
    }
}
