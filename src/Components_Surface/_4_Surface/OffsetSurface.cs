/*
 * A Grasshopper component that offsets each face of a brep separately with
 * Brep.CreateFromOffsetFace, optionally to two distances and optionally as a solid. For each face,
 * SolveInstance picks one of four offset calls based on the distance, the second distance and the
 * solid flag. It outputs one flat list holding whole offset breps, or single faces when a second
 * distance is set without a solid.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class OffsetSurface : GH_Component
    {
        #region Name and Ribbon Layout

        public OffsetSurface()
            : base("Offset Surface", "OffSrf", "Offset a surface with the option of offsetting both sides at different distances and creating a solid, also works with trimmed surfaces and polysurface (Brep) faces as separated offsets.", "Braravel" , "Surface")
        {
        }

        #endregion Name and Ribbon Layout

        #region Input and output

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Both Sides", "B", "Optional offset distance to offset both sides, use the inverse number of the distance to offset in the opposite direction" + Environment.NewLine + "(so if distance is a positive number then use a negative number and vice versa)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Create Solid", "C", "If True, create a solid offset", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Offset", "O", "Resulting offset surface (or polysurface (Brep))", GH_ParamAccess.list);
        }

        #endregion Input and output

        #region Processing

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Check Input
            Brep orig = new Brep();
            DA.GetData(0, ref orig);

            double dist = 0.0;
            DA.GetData(1, ref dist);
            double dist2 = 0.0;
            DA.GetData(2, ref dist2);
            bool solid = false;
            DA.GetData(3, ref solid);

            //Main
            List<Brep> offsetBreps = new List<Brep>();

            // A zero distance passes the input through unchanged, whatever the other inputs are.
            if (dist == 0.0)
            {
                offsetBreps.Add(orig);
            }
            else
            {
                int faceAmount = orig.Faces.Count;

                // For a negative solid offset of an open brep, the brep's normals are flipped and
                // both distances negated, so the offset keeps its direction but uses a positive
                // distance.
                if (dist < 0.0 & solid)
                {
                    if (!orig.IsSolid)
                    {
                        orig.Flip();
                        dist = -dist;
                        if (dist2 != 0.0)
                        {
                            dist2 = -dist2;
                        }
                    }
                }

                for (int i = 0; i < faceAmount; i++)
                {
                    Brep offsetBrep = null;

                    // No second distance: a one-sided offset by dist.
                    if (dist2 == 0.0)
                    {
                        offsetBrep = Brep.CreateFromOffsetFace(orig.Faces[i], dist, DocumentTolerance(), false, solid);
                    }
                    else if (dist + dist2 == 0.0)
                    {
                        // Equal and opposite distances, such as 2 and -2, use the built-in
                        // both-sides option.
                        offsetBrep = Brep.CreateFromOffsetFace(orig.Faces[i], dist, DocumentTolerance(), true, solid);
                    }
                    else if (dist2 != 0.0 && ((dist + dist2) != 0.0) & solid)
                    {
                        // Unequal two-sided solid: the face is first offset to dist2, then that
                        // sheet is offset by dist - dist2 as a solid, so the solid spans from
                        // dist2 to dist. Example: dist 3 and dist2 -1 give a sheet at -1 and a
                        // solid 4 units thick reaching 3.
                        Brep offsetBrepFirstWrong = Brep.CreateFromOffsetFace(orig.Faces[i], dist2, DocumentTolerance(), false, false);
                        offsetBrep = Brep.CreateFromOffsetFace(offsetBrepFirstWrong.Faces[0], dist + -dist2, DocumentTolerance(), false, true);
                    }
                    else if (dist2 != 0.0 && (dist + dist2) != 0.0 && !solid)
                    {
                        // The same two offsets without a solid, appended into one brep that holds
                        // both sheets.
                        offsetBrep = Brep.CreateFromOffsetFace(orig.Faces[i], dist2, DocumentTolerance(), false, false);
                        Brep offsetBrepOpposite = Brep.CreateFromOffsetFace(offsetBrep.Faces[0], dist + -dist2, DocumentTolerance(), false, false);
                        offsetBrep.Append(offsetBrepOpposite);
                    }

                    // A face whose offset returned null adds nothing and the loop moves on.
                    if (offsetBrep == null) continue;
                    offsetBrep.Faces.SplitKinkyFaces();

                    // With a second distance and no solid, every face of the result becomes its
                    // own brep, so the two sheets come out as separate items.
                    if (dist2 != 0.0 && !solid)
                    {
                        foreach (BrepFace face in offsetBrep.Faces)
                        {
                            offsetBreps.Add(face.DuplicateFace(false));
                        }
                    }
                    else
                    {
                        offsetBreps.Add(offsetBrep);
                    }
                }
            }

            DA.SetDataList(0, offsetBreps);
        }
        #endregion Processing

        #region (De)Serialization

        #endregion (De)Serialization

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfOffSrfIcon;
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
            get { return new Guid("b2345234-fae4-4aea-9a12-f96abe075d70"); }
        }
    }
}
