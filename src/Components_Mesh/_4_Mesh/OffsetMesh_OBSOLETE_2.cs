/*
 * Grasshopper component that offsets a mesh along its normals, optionally to both sides and
 * optionally closed into a solid, and outputs the results as a list. SolveInstance picks one of
 * five cases from the distance and the two flags, and a zero distance passes the input through
 * untouched. Each resulting mesh then has its vertex and face normals recomputed and is compacted
 * before output. The hidden exposure keeps the component off the toolbar, while its GUID still
 * lets saved definitions load it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class OffsetMesh_OBSOLETE_2 : GH_Component
    {
        // Constructor
        public OffsetMesh_OBSOLETE_2() : base("Offset Mesh", "OffMsh", "Offset a mesh with the option of offsetting both sides and creating a solid.", "Braravel", "Mesh") { }

        // Input Parameters
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            // With the defaults (distance 1, one side, solid), the component produces a single
            // closed shell.
            pManager.AddBooleanParameter("Create Solid", "C", "Create a solid offset", GH_ParamAccess.item, true);
        }

        // Output Parameters
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Offset", "O", "Resulting offset mesh", GH_ParamAccess.list);
        }

        // Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs
            Mesh mesh = new Mesh();
            // Without a mesh the solve stops here and the output stays empty.
            if (!DA.GetData(0, ref mesh)) return;

            double offsetDistance = 0.0;
            DA.GetData(1, ref offsetDistance);

            bool bothSides = false;
            DA.GetData(2, ref bothSides);

            bool createSolid = false;
            DA.GetData(3, ref createSolid);

            // Variables
            List<Mesh> offsets = new List<Mesh>();

            // Simple offset
            if (offsetDistance == 0.0) { offsets.Add(mesh); }
            else if (!bothSides && !createSolid)
            {
                // The distance is negated, so a positive input offsets against the mesh normals.
                Mesh offset = mesh.Offset(-offsetDistance);
                offsets.Add(offset);
            }

            // Simple offset and solid
            else if (!bothSides & createSolid)
            {
                // The second argument asks Rhino to close the gap between the offset and the
                // original into a solid.
                Mesh offset = mesh.Offset(-offsetDistance, true);
                offsets.Add(offset);
            }
            // Both sides offset
            else if (bothSides && !createSolid)
            {

                // The two one-sided results sit on opposite sides of the original, at -d and +d.
                Mesh offset01 = mesh.Offset(-offsetDistance);
                Mesh offset02 = mesh.Offset(offsetDistance);
                offsets.Add(offset01);
                offsets.Add(offset02);
            }
            else if (bothSides & createSolid)
            {
                Mesh offset01 = mesh.Offset(-offsetDistance);
                // The first offset lies at -d, and offsetting it by 2d as a solid spans from -d to
                // +d; e.g. d = 1 gives a solid reaching from -1 to +1 around the original.
                Mesh offset02 = offset01.Offset(offsetDistance * 2.0, true);
                offsets.Add(offset02);
            }

            // Unify normals
            for (int i = 0; i < offsets.Count; i++)
            {
                offsets[i].Normals.ComputeNormals();
                offsets[i].FaceNormals.ComputeFaceNormals();
                // Compact removes unreferenced vertices and shrinks the mesh arrays left over from
                // the offset.
                offsets[i].Compact();
            }

            // Offset outputs
            DA.SetDataList(0, offsets);
        }

        // Thumbnail
        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfOffMshIcon;

        // Component exposure
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        // Component GUID
        public override Guid ComponentGuid => new Guid("d4ea698f-255f-4667-851f-5e3fbee155d4");
    }
}
