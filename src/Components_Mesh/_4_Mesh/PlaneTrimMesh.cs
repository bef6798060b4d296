/*
 * Removes the part of a mesh that lies on the negative side of a plane, which is the side opposite
 * its normal; the Flip input reverses the plane first so the other side is removed. Trim type 0
 * splits the mesh along the plane and keeps the pieces whose average vertex lies on the kept side.
 * Types 1 and 2 delete the vertices on the removed side, and then either drop or shrink the faces
 * that used them. When nothing is trimmed, the input mesh itself is returned with a warning and
 * Intersected set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class PlaneTrimMesh : GH_Component
    {
        public PlaneTrimMesh() : base("Plane Trim Mesh", "PlnTrimMsh", "Trim (remove) the parts of a mesh on one side of a plane.", "Braravel", "Mesh") { }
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
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed the mesh, False if the plane did not trim the mesh", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var M = new Mesh();
            DA.GetData(0, ref M);
            var P = new Plane();
            DA.GetData(1, ref P);
            var F = false;
            DA.GetData(2, ref F);
            var T = 0;
            DA.GetData(3, ref T);

            // A trim type outside 0 to 2, such as 5 or -1, falls back to splitting with a warning
            // instead of stopping the solve.
            if (T < 0 || T > 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid trim type values are 0,1,2. Split faces trim type will be used because the current trim value is not in this range."); T = 0; }

            var meshList = new List<Mesh>();
            // Flipping reverses the plane normal, so every signed distance below changes sign and
            // the opposite side is kept.
            if (F) { P.Flip(); }
            var intersected = false;
            if (T == 0)
            {
                // Only the split pieces whose vertex average lies on the positive side of the
                // plane are kept. An empty or null result means no intersection, and the input
                // mesh is passed through unchanged.
                var output = M.Split(P);
                if (output == null || output.Length == 0) { intersected = false; AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the mesh."); meshList.Add(M); }
                else { intersected = true; foreach (var piece in output) { var pts = piece.Vertices.ToPoint3dArray(); if (pts.Length > 0 && P.DistanceTo(new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z))) >= 0) { meshList.Add(piece); } } }
            }
            else
            {
                var vertices = M.Vertices.ToPoint3dArray();
                var delete = new System.Collections.Generic.List<int>();
                // Only vertices with a negative signed distance are marked, so a vertex lying
                // exactly on the plane is kept.
                for (var i = 0; i < vertices.Length; i++) { if (P.DistanceTo(vertices[i]) < 0) { delete.Add(i); } }
                var newMesh = M.DuplicateMesh();
                // With false, each face that uses a removed vertex is dropped with it; with true
                // on the next line, Rhino shrinks such faces where it can, so a quad that loses
                // one corner can remain as a triangle.
                if (T == 1) { newMesh.Vertices.Remove(delete, false); }
                if (T == 2) { newMesh.Vertices.Remove(delete, true); }
                // The result counts as no trim when no vertex was marked, the edited mesh is
                // invalid, no faces remain (as when every vertex lies below the plane), or the
                // face count is unchanged; in each case the input mesh is output instead of the
                // edited copy.
                if (delete.Count == 0 || !newMesh.IsValid || newMesh.Faces.Count() == 0 || newMesh.Faces.Count() == M.Faces.Count()) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the mesh."); intersected = false; meshList.Add(M); }
                else { intersected = true; meshList.Add(newMesh); }
            }
            // Splitting and vertex removal change the faces, so the vertex and face normals of
            // every output mesh are rebuilt here, and Compact drops unused entries before output.
            for (var i = 0; i < meshList.Count; i++) { meshList[i].Normals.ComputeNormals(); meshList[i].FaceNormals.ComputeFaceNormals(); meshList[i].Compact(); }
            DA.SetDataList(0, meshList);
            DA.SetData(1, intersected);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTrimMshPlnIcon;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid { get { return new Guid("9be7d58b-72d5-4b3f-885b-9755d2567603"); } }
    }
}
