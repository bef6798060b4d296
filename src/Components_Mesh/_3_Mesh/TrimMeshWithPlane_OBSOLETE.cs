/*
 * Trims a mesh against a plane, keeping the side its normal points to; Flip reverses the plane
 * first, so the other side is kept. Trim type 0 splits the mesh along the plane and keeps the
 * pieces on the positive side. Types 1 and 2 delete the vertices behind the plane from a copy,
 * either dropping or shrinking the faces that use them. When nothing is trimmed, the original mesh
 * is output with a warning and a false result flag. Each output mesh gets recomputed normals and
 * is compacted.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class TrimMeshWithPlane_OBSOLETE : GH_Component
    {
        public TrimMeshWithPlane_OBSOLETE() : base("Trim Mesh With Plane", "TrimMshPln", "Trim (remove) the parts of a mesh on one side of a plane.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to trim", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Trim Type", "T", "Determines how the mesh is trimmed" + Environment.NewLine + Environment.NewLine + "0 = Split faces" + Environment.NewLine + "1 = Remove faces" + Environment.NewLine + "2 = Shrink faces", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Trimmed", "T", "Resulting trimmed mesh", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the plane trimmed the mesh, False if the plane did not trim the mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh meshInput = new Rhino.Geometry.Mesh();
            DA.GetData(0, ref meshInput);

            Rhino.Geometry.Plane trimPlane = new Rhino.Geometry.Plane();
            DA.GetData(1, ref trimPlane);

            bool flip = false;
            DA.GetData(2, ref flip);

            int trimType = 0;
            DA.GetData(3, ref trimType);
            // Values outside 0..2 fall back to 0, splitting faces.
            if (trimType < 0 || trimType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid trim type values are 0,1,2. Split faces trim type will be used because the current trim value is not in this range.");
                trimType = 0;
            }

            List<Rhino.Geometry.Mesh> meshTrimmed = new List<Rhino.Geometry.Mesh>();
            bool boolMeshTrimmed = false;

            if (flip)
            {
                // Flipping reverses the plane normal, which swaps the side with positive signed
                // distance, the side that is kept.
                trimPlane.Flip();
            }

            if (trimType == 0)
            {
                // Only the split pieces whose vertex average lies on the positive side of the
                // plane are output.
                Rhino.Geometry.Mesh[] tempMesh = meshInput.Split(trimPlane);
                // A null or empty split result is treated as no intersection, and the untouched
                // input is output.
                if (tempMesh == null || tempMesh.Length == 0)
                {
                    boolMeshTrimmed = false;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the mesh.");
                    meshTrimmed.Add(meshInput);
                }
                else
                {
                    // The flag is true as soon as the split produced pieces, even if none of them
                    // lies on the positive side and the output list ends up empty.
                    boolMeshTrimmed = true;
                    foreach (Rhino.Geometry.Mesh piece in tempMesh)
                    {
                        Point3d[] piecePoints = piece.Vertices.ToPoint3dArray();
                        // Pieces without vertices are skipped. For the rest, the plain average of
                        // the vertex positions decides the side, and an average lying exactly on
                        // the plane counts as kept.
                        if (piecePoints.Length > 0 && trimPlane.DistanceTo(new Point3d(piecePoints.Average(p => p.X), piecePoints.Average(p => p.Y), piecePoints.Average(p => p.Z))) >= 0)
                        {
                            meshTrimmed.Add(piece);
                        }
                    }
                }
            }
            else
            {
                List<Rhino.Geometry.Point3d> meshVertices = meshInput.Vertices.ToPoint3dArray().ToList();

                List<int> tempPointIDs = new List<int>();
                for (int i = 0; i < meshVertices.Count; i++)
                {
                    // Vertices with negative signed distance lie behind the plane and are
                    // collected for removal; vertices exactly on the plane stay.
                    if (trimPlane.DistanceTo(meshVertices[i]) < 0)
                    {
                        tempPointIDs.Add(i);
                    }
                }

                // Removal works on a copy, so the input can still be output unchanged when the
                // trim does nothing.
                Rhino.Geometry.Mesh duplicateMesh = meshInput.DuplicateMesh();

                if (trimType == 1)
                {
                    // With the shrink flag false, faces that use a removed vertex are deleted.
                    duplicateMesh.Vertices.Remove(tempPointIDs, false);
                }
                if (trimType == 2)
                {
                    // With the shrink flag true, quads that use a removed vertex are turned into
                    // triangles instead of being deleted.
                    duplicateMesh.Vertices.Remove(tempPointIDs, true);
                }

                // The copy is treated as untrimmed when no vertex was behind the plane, the copy
                // is invalid, no faces are left, or every face was kept. A mesh lying wholly
                // behind the plane therefore comes back unchanged with a false flag.
                if (tempPointIDs.Count == 0 || !duplicateMesh.IsValid || duplicateMesh.Faces.Count() == 0 || duplicateMesh.Faces.Count() == meshInput.Faces.Count())
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the mesh.");
                    boolMeshTrimmed = false;
                    meshTrimmed.Add(meshInput);
                }
                else
                {
                    boolMeshTrimmed = true;
                    meshTrimmed.Add(duplicateMesh);
                }
            }
        #region Finish
            for (int i = 0; i < meshTrimmed.Count; i++)
            {
                meshTrimmed[i].Normals.ComputeNormals();
                meshTrimmed[i].FaceNormals.ComputeFaceNormals();
                meshTrimmed[i].Compact();
            }

            DA.SetDataList(0, meshTrimmed);
            DA.SetData(1, boolMeshTrimmed);
        #endregion
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTrimMshPlnIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("16603176-71a5-4bf9-a085-14e969f6c657");
    }
}
