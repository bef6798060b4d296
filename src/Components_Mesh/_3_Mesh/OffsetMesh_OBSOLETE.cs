/*
 * Grasshopper component that offsets a mesh along its normals by a distance, optionally on both
 * sides and optionally closed into a solid. SolveInstance reads the four inputs and picks one of
 * five branches from the distance and the two flags. Each branch puts one or two meshes in a list.
 * Every mesh in the list then gets its normals recomputed and is compacted before output. The
 * default distance is 1.0, and solid creation is on by default.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class OffsetMesh_OBSOLETE : GH_Component
    {
        public OffsetMesh_OBSOLETE() : base("Offset Mesh", "OffMsh", "Offset a mesh with the option of offsetting both sides and creating a solid.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Create Solid", "C", "Create a solid offset", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Offset", "O", "Resulting offset mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh meshInput = new Rhino.Geometry.Mesh();
            DA.GetData(0, ref meshInput);

            double offsetDistance = 0;
            DA.GetData(1, ref offsetDistance);

            bool offsetBothSides = false;
            DA.GetData(2, ref offsetBothSides);

            bool createSolid = false;
            DA.GetData(3, ref createSolid);

            List<Mesh> meshOutput = new List<Mesh>();

            // A distance of exactly zero skips all offsetting and outputs the input mesh, whatever
            // the two flags say.
            if (offsetDistance == 0)
            {
                meshOutput.Add(meshInput);
            }
            else if (!offsetBothSides && !createSolid)
            {
                // The distance is negated, so a positive input moves the mesh against its normals;
                // a single open offset mesh is output.
                Mesh offsetSideOne = meshInput.Offset(-offsetDistance);
                meshOutput.Add(offsetSideOne);
            }
            else if (!offsetBothSides & createSolid == true)
            {
                // The solidify flag joins the offset and the original surface into one solid,
                // using the same negated distance.
                Mesh offsetSolid = meshInput.Offset(-offsetDistance, true);
                meshOutput.Add(offsetSolid);
            }
            else if (offsetBothSides && !createSolid)
            {
                // Both sides without a solid gives two separate meshes in the list: first the one
                // at -distance, then the one at +distance.
                Mesh offsetSideOne = meshInput.Offset(-offsetDistance);
                Mesh offsetSideTwo = meshInput.Offset(offsetDistance);
                meshOutput.Add(offsetSideOne);
                meshOutput.Add(offsetSideTwo);
            }
            else if (offsetBothSides & createSolid == true)
            {
                // For a two-sided solid the mesh is first moved to -distance, and that copy is
                // then offset by twice the distance with solidify, so the solid spans both sides.
                // For example, distance 1 gives a shell from -1 to +1 around the input, 2 units
                // thick.
                Mesh offsetSideOne = meshInput.Offset(-offsetDistance);
                Mesh offsetSolid = offsetSideOne.Offset(offsetDistance * 2, true);
                meshOutput.Add(offsetSolid);
            }

            // Each output mesh gets fresh vertex and face normals and is compacted before the list
            // is sent out.
            for (int i = 0; i < meshOutput.Count; i++)
            {
                meshOutput[i].Normals.ComputeNormals();
                meshOutput[i].FaceNormals.ComputeFaceNormals();
                meshOutput[i].Compact();
            }

            DA.SetDataList(0, meshOutput);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfOffMshIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("d17bdb58-7504-45f1-92af-bf718839b29a");
    }
}
