/*
 * Reduces a mesh's face count toward a target using Rhino's mesh reduction, which is given the
 * target count, the Distort flag, the accuracy and the Normalize flag. The result can then be
 * converted to quads or to triangles. A face type or accuracy outside its range is replaced by a
 * default, with a warning. The face count is read before and after these edits, so the reported
 * difference includes any change made by the conversion.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class ReduceMesh : GH_Component
    {
        public ReduceMesh() : base("Reduce Mesh", "ReduMsh", "Reduce the face count of a mesh to a target amount (look at Rhino command line to see progress % of operation).", "Braravel", "Mesh") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to reduce", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face Count", "F", "Target face count. This number is just a target goal, face count in resulting reduced mesh may differ", GH_ParamAccess.item, 20);
            pManager.AddIntegerParameter("Accuracy", "A", "Accuracy of reduction (1 = Least, 10 = Most)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Face Type", "T", "0 = Default (face types are a direct result of the reduction)" + Environment.NewLine + "1 = Quadrangulate if possible (gets applied after reduction, may change face count)" + Environment.NewLine + "2 = Triangulate all (gets applied after reduction, may change face count)", GH_ParamAccess.item, 0);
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
            var M = new Mesh();
            DA.GetData(0, ref M);
            var F = 0;
            DA.GetData(1, ref F);
            var A = 0;
            DA.GetData(2, ref A);
            var T = 0;
            DA.GetData(3, ref T);
            var D = false;
            DA.GetData(4, ref D);
            var N = false;
            DA.GetData(5, ref N);

            if (T < 0 || T > 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid face type values are 0,1,2. Default face type will be used because the current face value is not in this range."); T = 0; }
            // An accuracy outside 1 to 10, such as 0 or 12, is replaced by 1, the least accurate
            // setting, not by the nearest valid value.
            if (A < 1 || A > 10) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid accuracy values are from 1 to 10. Accuracy value 1 will be used because the current accuracy value is not in this range."); A = 1; }
            // The original count is read here because Reduce edits M in place.
            var origCount = M.Faces.Count();
            // All three face types use the same Reduce call and differ only in what follows it.
            // Type 1 then merges triangle pairs into quads using an angle tolerance of 2 degrees
            // converted to radians and an aspect ratio of 0.0, and type 2 splits the quads into
            // triangles.
            if (T == 0) { M.Reduce(F, D, A, N); }
            else if (T == 1) { M.Reduce(F, D, A, N); M.Faces.ConvertTrianglesToQuads(2 * RhinoMath.ToRadians(1), 0.0); }
            else if (T == 2) { M.Reduce(F, D, A, N); M.Faces.ConvertQuadsToTriangles(); }
            var newCount = M.Faces.Count();

            M.Normals.ComputeNormals();
            M.FaceNormals.ComputeFaceNormals();
            M.Compact();

            DA.SetData(0, M);
            // The difference is the original count minus the final count. For example, 100 faces
            // reduced to 40 quads and then triangulated into 80 triangles report 20. The value is
            // negative when the final mesh has more faces than the input.
            DA.SetData(1, origCount - newCount);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfReduMshIcon;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid { get { return new Guid("d10aef88-4b28-45ff-9646-0aff2f232c9f"); } }
    }
}
