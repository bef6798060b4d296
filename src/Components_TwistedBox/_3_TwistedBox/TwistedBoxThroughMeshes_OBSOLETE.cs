/*
 * Builds a stack of twisted boxes through a list of meshes that share vertex and face order. Each
 * w value picks a layer: its integer part selects a pair of consecutive meshes and its fraction
 * the blend between them. The blend is either a straight line between matching vertices, or a
 * point sampled on a cubic curve interpolated through that vertex in every mesh. Each layer
 * becomes a mesh with the chosen mesh's face list, and every face of every pair of consecutive
 * layers yields one box from eight corner points. The component is hidden from the toolbar.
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
    public class TwistedBoxThroughMeshes_OBSOLETE : GH_Component
    {
        public TwistedBoxThroughMeshes_OBSOLETE()
          : base("Twisted Box Through Meshes", "TBoxThruMshs",
              "Create a layered array of connected twisted boxes through a set of meshes from the faces, works on quad and triangle faces. Meshes must have the same topology.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Set of meshes to create twisted box array through", GH_ParamAccess.list);
            // The w domain runs from 0 to the last mesh index, so with four meshes a value of 2.25
            // lies a quarter of the way from mesh 2 to mesh 3; the default list only spans the
            // first pair.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through meshes {w} domain (0.0 = {w}Mesh at index 0, Index number of last mesh = {w}Mesh at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last mesh, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.5, 1 });
            // In SolveInstance, 1, 2 and 3 select Chord, ChordSquareRoot and Uniform knot styles
            // through index iT - 1, while 0 keeps straight-line blending.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_tb = new Parameter_TwistedBox();

            pManager.AddParameter(param_tb, "Twisted Boxes", "TB", "Resulting twisted box array through meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> m = new List<Mesh>();
            DA.GetDataList(0, m);

            List<double> wInput = new List<double>();
            DA.GetDataList(1, wInput);

            int iT = 0;
            DA.GetData(2, ref iT);

            // Summed as a double so the average below keeps its fraction: counts of 8, 8 and 9
            // average 8.33 and fail the comparison with the first mesh's 8.
            double totalVertexIncrement = 0;

            for (int i = 0; i < m.Count; i++)
            {
                totalVertexIncrement = totalVertexIncrement + m[i].Vertices.Count;
            }

            // Only vertex counts are compared, as an average over all meshes against the first
            // mesh; face lists are not compared. When this warning or the single-mesh warning is
            // raised, no output list is set.
            if (((totalVertexIncrement / m.Count) != m[0].Vertices.Count))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Twisted Box Through Meshes requires meshes to have the same topology.");
            }
            else if (m.Count == 1)
            {
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Twisted Box Through Meshes requires atleast two meshes.");
            }
            else
            {
                // Out-of-range types fall back to linear, so testo[iT - 1] below is only ever read
                // for 1, 2 or 3.
                if (iT < 0 || iT > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    iT = 0;
                }

                // A single w gets 0 prepended so there are two layers and at least one band of
                // boxes: {1.4} becomes {0, 1.4}.
                if (wInput.Count == 1)
                    wInput.Insert(0, 0.0);

                List<GH_TwistedBox> tB = new List<GH_TwistedBox>();
                List<Mesh> newM = new List<Mesh>();

                // Each w value produces one layer mesh in newM, in the order given; the values are
                // not sorted.
                for (int i = 0; i < wInput.Count; i++)
                {
                    int insertion = 0;
                    double w = 0;

                    // Clamps w to the mesh range: at or below 0 it is mesh 0, at or above the last
                    // index it is the end of the last pair. With three meshes, 1.5 gives insertion
                    // 1 and w 0.5, 5.0 gives insertion 1 and w 1.0, and an exact 1.0 gives
                    // insertion 1 and w 0.0.
                    if (wInput[i] <= 0.0)
                    {
                        insertion = 0;
                        w = 0.0;
                    }
                    else if (wInput[i] >= (m.Count-1))
                    {
                        insertion = m.Count - 2;
                        w = 1.0;
                    }
                    else
                    {
                        insertion = (int)Math.Floor(wInput[i]);
                        w = wInput[i] % 1;
                    }

                    Point3d[] pts = new Point3d[m[0].Vertices.Count];
                    Mesh mesh;

                    // With type 0 or only two meshes, each vertex moves on the straight segment
                    // between the matching vertices of meshes insertion and insertion + 1.
                    if (iT == 0 || m.Count < 3) //Linear Interpolation OR Not Enough Meshes
                    {
                        Point3d[] va = m[insertion].Vertices.ToPoint3dArray();
                        Point3d[] vb = m[insertion + 1].Vertices.ToPoint3dArray();

                        for (int j = 0; j < va.Length; j++)
                        {
                            Vector3d v = (vb[j] - va[j]) * w;
                            pts[j] = va[j] + v;
                        }
                    }
                    else
                    {
                        // testo holds the three knot styles in the order of the interpolation
                        // input, so iT - 1 selects one.
                        List<CurveKnotStyle> testo = new List<CurveKnotStyle>();
                        CurveKnotStyle chord = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                        testo.Add(chord);
                        testo.Add(sqrt);
                        testo.Add(uniform);

                        // For each vertex index, a degree-3 curve through that vertex's position
                        // in every mesh gives a smooth path across all meshes, not just the
                        // selected pair.
                        for (int ii = 0; ii < m[0].Vertices.Count; ii++)
                        {
                            List<Point3d> vert = new List<Point3d>();

                            for (int j = 0; j < m.Count; j++)
                            {
                                Point3d vi = (Point3d)m[j].Vertices[ii];
                                vert.Add(vi);
                            }

                            Curve c = Curve.CreateInterpolatedCurve(vert, 3, testo[iT - 1]);

                            if (c == null)
                            {
                                // If the curve can't be made, this vertex falls back to the
                                // straight-line blend of the linear branch.
                                pts[ii] = vert[insertion] + (vert[insertion + 1] - vert[insertion]) * w;
                                continue;
                            }

                            List<double> para = new List<double>(); //--> For Split method

                            // The curve is cut at the parameters nearest each interior mesh
                            // vertex, so four meshes give two cuts and three pieces, piece k
                            // running from mesh k to mesh k + 1.
                            for (int k = 1; k < (vert.Count - 1); k++)
                            {
                                double t = 0;
                                c.ClosestPoint(vert[k], out t);
                                para.Add(t);
                            }

                            Curve[] split = c.Split(para);

                            // If splitting did not give exactly one piece per mesh pair,
                            // split[insertion] would not match the chosen pair, so the vertex
                            // falls back to linear blending.
                            if (split == null || split.Length != vert.Count - 1)
                            {
                                pts[ii] = vert[insertion] + (vert[insertion + 1] - vert[insertion]) * w;
                                continue;
                            }

                            Interval unit = new Interval(0.0, 1.0);
                            // The point is taken at fraction w of the piece's arc length, not at
                            // parameter w, so w = 0.5 lands halfway along the curve between the
                            // two meshes.
                            split[insertion].Domain = unit;

                            pts[ii] = split[insertion].PointAtNormalizedLength(w);
                        }
                    }

                    mesh = new Mesh();
                    
                    // Near-zero or near-one w uses the input mesh object itself instead of one
                    // built from pts, so layers at mesh positions match those meshes exactly; the
                    // normals below are then computed on that mesh.
                    if (w < 0.0001)
                    {
                        mesh = m[insertion];
                    }
                    else if (w > 0.9999)
                    {
                        mesh = m[insertion + 1];
                    }
                    else
                    {
                        // The new vertices take the face list of mesh insertion, so face j points
                        // at the same vertex indices in every layer.
                        mesh.Vertices.AddVertices(pts);
                        mesh.Faces.AddFaces(m[insertion].Faces.ToArray());
                    }

                    //--> Update Normals
                    mesh.Normals.ComputeNormals();
                    mesh.FaceNormals.ComputeFaceNormals();

                    newM.Add(mesh);
                }

                // Boxes join each layer to the next in list order: n layers and f faces give (n -
                // 1) * f boxes, e.g. 3 layers of a 10-face mesh give 20.
                for (int i = 0; i < (newM.Count - 1); i++)
                {
                    Point3d[] pts1 = newM[i].Vertices.ToPoint3dArray();
                    Point3d[] pts2 = newM[i + 1].Vertices.ToPoint3dArray();

                    for (int j = 0; j < m[0].Faces.Count; j++)
                    {
                        // Quad or triangle is read from the first input mesh while corner indices
                        // come from the layer meshes; both rely on all meshes sharing one face
                        // list.
                        if (m[0].Faces[j].IsQuad)
                        {
                            // The eight points are the face's four corners on layer i, then the
                            // same corners in the same order on layer i + 1.
                            List<Point3d> netpts = new List<Point3d>();

                            netpts.Add(pts1[newM[i].Faces[j].A]);
                            netpts.Add(pts1[newM[i].Faces[j].B]);
                            netpts.Add(pts1[newM[i].Faces[j].C]);
                            netpts.Add(pts1[newM[i].Faces[j].D]);

                            netpts.Add(pts2[newM[i + 1].Faces[j].A]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].B]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].C]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].D]);

                            GH_TwistedBox tb = new GH_TwistedBox(netpts);
                            tB.Add(tb);
                        }
                        else
                        {
                            // A triangle repeats corner A as its fourth point on each layer, so
                            // the box still gets eight points with one collapsed edge.
                            List<Point3d> netpts = new List<Point3d>();

                            netpts.Add(pts1[newM[i].Faces[j].A]);
                            netpts.Add(pts1[newM[i].Faces[j].B]);
                            netpts.Add(pts1[newM[i].Faces[j].C]);
                            netpts.Add(pts1[newM[i].Faces[j].A]);

                            netpts.Add(pts2[newM[i + 1].Faces[j].A]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].B]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].C]);
                            netpts.Add(pts2[newM[i + 1].Faces[j].A]);

                            GH_TwistedBox tb = new GH_TwistedBox(netpts);
                            tB.Add(tb);
                        }
                    }
                }

                DA.SetDataList(0, tB);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxThruMshsIcon;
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
            get { return new Guid("dc99a415-e884-4160-96c4-c2fc912a891f"); }
        }
    }
}
