/*
 * Offsets every face of a Brep one by one with Brep.CreateFromOffsetFace at the document
 * tolerance. The Distance, Both Sides and Create Solid inputs are passed straight through.
 * Successful results collect into one output list. A face whose offset fails adds nothing.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class OffsetSurface_OBSOLETE : GH_Component
    {
     

      public OffsetSurface_OBSOLETE() : base("Offset Surface", "OffSrf", "Offset a surface with the option of offsetting both sides and creating a solid, can also offset polysurface (Brep) faces.", "Braravel", "Surface") {}

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
        pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to offset", GH_ParamAccess.item);
        pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
        pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
        pManager.AddBooleanParameter("Create Solid", "C", "Create a solid offset", GH_ParamAccess.item, true);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
        pManager.AddBrepParameter("Offset", "O", "Resulting offset surface (or polysurface (Brep))", GH_ParamAccess.list);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
        // If no Brep arrives, GetData returns false and this empty Brep stays. It has zero faces,
        // so the loop is skipped and O is an empty list.
        Brep in_brep = new Brep();
        DA.GetData(0, ref in_brep);
        double in_dist = 0.0;
        DA.GetData(1, ref in_dist);
        bool in_both = false;
        DA.GetData(2, ref in_both);
        bool in_create_solid = false;
        DA.GetData(3, ref in_create_solid);

        int comp_count = in_brep.Faces.Count;
        var out_offsets = new List<Brep>();

        for (int i = 0; i < comp_count; i++)
        {
          // Each face is offset on its own, so faces of a joined polysurface come out as separate
          // results rather than one joined offset.
          Brep offset = Brep.CreateFromOffsetFace(in_brep.Faces[i], in_dist, DocumentTolerance(), in_both, in_create_solid);
          // Failed face offsets are skipped without a message, so the output can hold fewer items
          // than the input has faces.
          if (offset == null)
            continue;
          // With both sides on and solid off, one result can hold several faces. Each is emitted
          // as its own single-face Brep; DuplicateFace(false) copies no render meshes.
          if (in_both && !in_create_solid)
          {
            foreach (BrepFace face in offset.Faces)
            {
              // if both and not solid must break surfaces into single faces
              out_offsets.Add(face.DuplicateFace(false));
            }
          }
          else
          {
            // In every other combination, the whole offset Brep for this face is one output item.
            out_offsets.Add(offset);
          }
        }

        DA.SetDataList(0, out_offsets);
      }

      protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfOffSrfIcon;

      public override GH_Exposure Exposure => GH_Exposure.hidden;

      public override Guid ComponentGuid => new Guid("33878f84-7d5d-43e1-9be0-6f8755565bf4");
  }
}
