/*
 * Splits a mesh into pieces by flood-filling across adjacent faces whose normals lie within an
 * angle tolerance. SolveInstance reads the inputs, turns the degree tolerance into a cosine
 * threshold, and prepares unit face normals on a copy of the mesh. It then calls theWalk
 * repeatedly from face 0 until the copy has no faces left. Each call grows one connected region,
 * moves its faces into a new mesh and removes them from the copy. The "R" output reports whether
 * more than one piece came out.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class AngleSplitMesh : GH_Component
    {
        public AngleSplitMesh()
          : base("Angle Split Mesh", "AngSplitMsh",
            "Split a mesh into separate meshes by measuring an angle tolerance between adjacent mesh face normals, if angle tolerance does not split the mesh it will output with no change." + Environment.NewLine + Environment.NewLine + Environment.NewLine +
            "-base methods by Tomas Brandt",
                "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to split", GH_ParamAccess.item);
            // With the default of 0 degrees the threshold becomes cos 0 = 1, so faces stay
            // together only when the dot product of their normals is at least 0.99999, meaning
            // they are almost exactly parallel.
            pManager.AddNumberParameter("Angle", "A", "Angle tolerance to measure between adjacent mesh face normals, in degrees. Adjacent mesh faces with angles between their normals smaller than this angle will split at their shared edge", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Opposite", "O", "Keep adjacent mesh faces together which have opposite normals", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Split", "S", "Resulting split meshes", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the mesh split, False if mesh did not split", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Parameters----------------------------------------------------
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            double angle = 0.0;
            DA.GetData(1, ref angle);
            bool opposite = false;
            DA.GetData(2, ref opposite);
            //Parameters----------------------------------------------------

            Mesh targeted = mesh.DuplicateMesh();

            // Converts degrees to radians; for example 30 becomes 30 * 2π / 360 ≈ 0.5236.
            angle *= ((Math.PI * 2) / 360);

            // theWalk reads FaceNormals, so they must exist before the walk starts.
            targeted.FaceNormals.ComputeFaceNormals();

            // The tolerance is kept as a cosine so it can be compared straight against dot
            // products without calling acos; 30° gives about 0.866.
            angle = Math.Cos(angle);

            if (opposite)
            {
                for (int i = 0; i < targeted.FaceNormals.Count; i++)
                {
                    // Taking the absolute value of each component makes opposite normals such as
                    // (0,0,1) and (0,0,-1) identical, so they pass the angle test together.
                    targeted.FaceNormals.SetFaceNormal(i, Math.Abs(targeted.FaceNormals[i].X), Math.Abs(targeted.FaceNormals[i].Y), Math.Abs(targeted.FaceNormals[i].Z));
                }
            }

            // With unit normals, the dot product computed in dotProduct equals the cosine of the
            // angle between them.
            targeted.FaceNormals.UnitizeFaceNormals();

            List<Mesh> meshes = new List<Mesh>();

            // When the stored cosine compares exactly equal to 0.0, the overload that tests
            // normals for exact equality is used instead of the tolerance test.
            if (angle == 0.0)
            {
                // Each pass starts at whatever face is now index 0 and removes at least that face,
                // so the face count drops every pass and the loop ends.
                while (targeted.Faces.Count > 0)
                {
                    meshes.Add(theWalk(ref targeted, 0, angle, true));
                }
            }
            else
            {
                while (targeted.Faces.Count > 0)
                {
                    meshes.Add(theWalk(ref targeted, 0, angle));
                }
            }

            // The pieces carry the source mesh's vertex indices and then have their unused
            // vertices culled, so normals are recomputed and the mesh compacted before output.
            for (int i = 0; i < meshes.Count; i++)
            {
                meshes[i].Normals.ComputeNormals();
                meshes[i].FaceNormals.ComputeFaceNormals();
                meshes[i].Compact();
            }

            bool split = false;

            // A single piece means no shared edge failed the angle test, and the mesh is passed on
            // unchanged apart from the rebuild above.
            if (meshes.Count > 1)
            {
                split = true;
            }
            //Set Outputs
            DA.SetDataList(0, meshes);
            DA.SetData(1, split);
        }

        /// <summary>
        /// Breadth-first growth from faceI. The DataTree keeps one path per face index and serves
        /// as the visited set. Active holds the faces found on the previous round, and newActive
        /// collects the next round. The loop stops when a round adds nothing. The region's faces
        /// are then copied into a new mesh that shares the full vertex list, and removed from msh
        /// through the ref parameter.
        /// </summary>
        public Mesh theWalk(ref Mesh msh, int faceI, double angle)
        {
            Mesh msh_out = new Mesh();
            msh_out.Vertices.AddVertices(msh.Vertices);
            DataTree<int> tree = new DataTree<int>();
            List<int> active = new List<int>();
            List<int> newActive = new List<int>();
            bool loopbool = true;
            tree.Add(faceI, new GH_Path(faceI));
            active.Add(faceI);
            while (loopbool == true)
            {
                loopbool = false;
                for (int i = 0; i <= active.Count - 1; i++)
                {
                    int face = active[i];
                    List<int> adjFace = new List<int>();
                    adjFace.AddRange(msh.Faces.AdjacentFaces(face));
                    for (int j = 0; j <= adjFace.Count - 1; j++)
                    {
                        // A neighbour joins the region only when its normal is within the
                        // tolerance of the face it was reached from, so a gradual curve can chain
                        // across many faces even if its ends differ by more than the angle.
                        if (dotProduct(msh.FaceNormals[face], msh.FaceNormals[adjFace[j]], angle))
                        {
                            // Checking the path keeps each face from being queued or added twice
                            // when several region faces share it as a neighbour.
                            if (tree.PathExists(new GH_Path(adjFace[j])) == false)
                            {
                                newActive.Add(adjFace[j]);
                                tree.Add(adjFace[j], new GH_Path(adjFace[j]));
                                loopbool = true;
                            }
                        }
                    }
                }
                active.Clear();
                active.AddRange(newActive);
                newActive.Clear();
            }
            // Faces keep their original vertex indices, which stay valid because all of msh's
            // vertices were copied first.
            for (int i = 0; i <= tree.Paths.Count - 1; i++) msh_out.Faces.AddFace(msh.Faces[tree.Path(i).Indices[0]]);
            for (int i = tree.Paths.Count - 1; i >= 0; i += -1) msh.Faces.RemoveAt(tree.Path(i).Indices[0]);

            // Drops the copied vertices that no face of this region uses.
            msh_out.Vertices.CullUnused();

            return msh_out;
        }

        /// <summary>
        /// Same walk as the overload above, except that neighbours join only when their face normal
        /// is exactly equal to the current face's normal; the fast argument itself is not read.
        /// </summary>
        public Mesh theWalk(ref Mesh msh, int faceI, double angle, bool fast)
        {
            Mesh msh_out = new Mesh();
            msh_out.Vertices.AddVertices(msh.Vertices);
            DataTree<int> tree = new DataTree<int>();
            List<int> active = new List<int>();
            List<int> newActive = new List<int>();
            bool loopbool = true;
            tree.Add(faceI, new GH_Path(faceI));
            active.Add(faceI);
            while (loopbool == true)
            {
                loopbool = false;
                for (int i = 0; i <= active.Count - 1; i++)
                {
                    int face = active[i];
                    List<int> adjFace = new List<int>();
                    adjFace.AddRange(msh.Faces.AdjacentFaces(face));
                    for (int j = 0; j <= adjFace.Count - 1; j++)
                    {
                        if (msh.FaceNormals[face] == msh.FaceNormals[adjFace[j]])
                        {
                            if (tree.PathExists(new GH_Path(adjFace[j])) == false)
                            {
                                newActive.Add(adjFace[j]);
                                tree.Add(adjFace[j], new GH_Path(adjFace[j]));
                                loopbool = true;
                            }
                        }
                    }
                }
                active.Clear();
                active.AddRange(newActive);
                newActive.Clear();
            }
            for (int i = 0; i <= tree.Paths.Count - 1; i++) msh_out.Faces.AddFace(msh.Faces[tree.Path(i).Indices[0]]);
            for (int i = tree.Paths.Count - 1; i >= 0; i += -1) msh.Faces.RemoveAt(tree.Path(i).Indices[0]);

            msh_out.Vertices.CullUnused();

            return msh_out;
        }

        /// <summary>
        /// Returns true when the dot product of the two normals is at least the cosine threshold
        /// minus 0.00001. For example, with a threshold of 0.866 (30°), normals 20° apart give
        /// 0.940 and are grouped, while normals 45° apart give 0.707 and are split.
        /// </summary>
        public bool dotProduct(Vector3d v1, Vector3d v2, double angle)
        {
            double FI = v2.X * v1.X + v2.Y * v1.Y + v2.Z * v1.Z;
            if (angle <= FI + 0.00001) return true;
            else return false;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfAngSplitMshIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4c1d2b1e-3983-4e39-82f1-2d6feed14f57"); }
        }
    }
}
