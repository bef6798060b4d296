/*
 * Builds a stack of twisted boxes between two meshes with matching vertex order. Each w value
 * makes one layer mesh by moving every vertex of mesh A toward the matching vertex of mesh B and
 * reusing A's face list. Each face of every pair of consecutive layers then becomes one box of
 * eight points. The component is hidden from the toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing;
using SquishyXMorphs;
using System.Windows.Forms;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxTwoMeshes_OBSOLETE : GH_Component
    {
        public TwistedBoxTwoMeshes_OBSOLETE()
          : base("Twisted Box Two Meshes", "TBox2Mshs",
              "Create a layered array of connected twisted boxes between meshes from the faces, works on quad and triangle faces." + Environment.NewLine + "Meshes must have the same topology.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh A", "A", "Mesh to create twisted boxes from", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh B", "B", "Mesh to create twisted boxes to", GH_ParamAccess.item);
            // w is used as given, with no clamping: 0 gives A, 1 gives B, and 1.5 places a layer
            // half the A-to-B distance beyond B.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between meshes domain (0.0 = Mesh A, 1.0 = Mesh B)" + Environment.NewLine + Environment.NewLine + "For best results factors should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.5, 1 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_tb = new Parameter_TwistedBox();

            pManager.AddParameter(param_tb, "Twisted Boxes", "TB", "Resulting twisted box array between meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh ma = new Mesh();
            DA.GetData(0, ref ma);

            Mesh mb = new Mesh();
            DA.GetData(1, ref mb);

            List<double> wInput = new List<double>();
            DA.GetDataList(2, wInput);
            // A single w gets 0 prepended so at least one band of boxes forms: {0.6} becomes {0,
            // 0.6}.
            if (wInput.Count == 1)
                wInput.Insert(0, 0.0);

            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();

            // Only vertex counts are compared; on a mismatch the output is set to the empty list.
            if (ma.Vertices.Count != mb.Vertices.Count)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh A and B are required to have the same topology, Twisted Boxes will be null between meshes with different topologies.");
            else
            {
                List<Mesh> netw = new List<Mesh>();

                Point3d[] va = ma.Vertices.ToPoint3dArray();
                Point3d[] vb = mb.Vertices.ToPoint3dArray();

                for (int i = 0; i < wInput.Count; i++)
                {
                    // Each layer vertex is va + (vb - va) * w, so with va at (0,0,0), vb at
                    // (0,0,10) and w 0.3 it lands at (0,0,3).
                    Point3d[] pts = new Point3d[va.Length];

                    for (int j = 0; j < va.Length; j++)
                    {
                        Vector3d v = (vb[j] - va[j]) * wInput[i];
                        pts[j] = va[j] + v;
                    }

                    Mesh m = new Mesh();
                    m.Vertices.AddVertices(pts);
                    // Every layer takes mesh A's faces, so face j has the same vertex indices in
                    // all layers, which the box loop relies on.
                    m.Faces.AddFaces(ma.Faces.ToArray());

                    netw.Add(m);
                }

                // Layer i joins layer i + 1 in input order; three w values and a 10-face mesh give
                // 2 * 10 = 20 boxes.
                for (int i = 0; i < (netw.Count - 1); i++)
                {
                    Point3d[] pts1 = netw[i].Vertices.ToPoint3dArray();
                    Point3d[] pts2 = netw[i + 1].Vertices.ToPoint3dArray();

                    for (int j = 0; j < ma.Faces.Count; j++)
                    {
                        // Quads contribute their four corners on the lower layer, then the same
                        // corners on the upper layer; triangles repeat corner A as the fourth
                        // point on each layer to fill eight points.
                        if (ma.Faces[j].IsQuad)
                        {
                            List<Point3d> netpts = new List<Point3d>();

                            netpts.Add(pts1[netw[i].Faces[j].A]);
                            netpts.Add(pts1[netw[i].Faces[j].B]);
                            netpts.Add(pts1[netw[i].Faces[j].C]);
                            netpts.Add(pts1[netw[i].Faces[j].D]);

                            netpts.Add(pts2[netw[i + 1].Faces[j].A]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].B]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].C]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].D]);

                            GH_TwistedBox tb = new GH_TwistedBox(netpts);
                            twistedBoxes.Add(tb);
                        }
                        else
                        {
                            List<Point3d> netpts = new List<Point3d>();

                            netpts.Add(pts1[netw[i].Faces[j].A]);
                            netpts.Add(pts1[netw[i].Faces[j].B]);
                            netpts.Add(pts1[netw[i].Faces[j].C]);
                            netpts.Add(pts1[netw[i].Faces[j].A]);

                            netpts.Add(pts2[netw[i + 1].Faces[j].A]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].B]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].C]);
                            netpts.Add(pts2[netw[i + 1].Faces[j].A]);

                            GH_TwistedBox tb = new GH_TwistedBox(netpts);
                            twistedBoxes.Add(tb);
                        }
                    }
                }
            }

            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxsBtwnMshsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while definitions that hold it still
        /// load through the GUID below.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3bdf4cd1-1faa-4c75-933a-c08f27362ca6"); }
        }
    }
}
