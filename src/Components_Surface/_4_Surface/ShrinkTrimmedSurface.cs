/*
 * Shrinks each face's underlying surface in a Brep toward its trim edges and reports, for each
 * face, whether the surface got smaller. SolveInstance first records the width and height of every
 * surface. It then runs ShrinkFaces once over the whole Brep and reads each surface again to
 * compare the two sizes. The outputs are the shrunken Brep, its surfaces and one boolean per face,
 * all in face order.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class ShrinkTrimmedSurface : GH_Component
    {

        public ShrinkTrimmedSurface()
            : base
            (
                "Shrink Trimmed Surface",
                "ShrinkTrimSrf",
                "Shrinks the underlying untrimmed surface of a trimmed surface to be as close as possible to the trimmed surface edges," +
                " can also shrink trimmed polysurface (Brep) faces.",
                "Braravel",
                "Surface"
            ) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Shrinks the underlying untrimmed surface of a trimmed surface to be as " +
                                      "close as possible to the trimmed surface edges, also works with polysurface (Brep) faces.", GH_ParamAccess.item);
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Shrunken", "S", "Resulting trimmed surface (or " +
                                      "polysurface (Brep)) with shrunken underlying untrimmed surface", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Underlying", "U", "The shrunken underlying untrimmed surface of the " +
                                         "trimmed surface (or polysurface (Brep))", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the trimmed surface's underlying untrimmed surface shrank" +
                                         Environment.NewLine + "False if the trimmed surface's underlying untrimmed surface was " +
                                         "already shrunk or the input surface was untrimmed", GH_ParamAccess.list);
            // The Underlying output is hidden from the viewport preview; the surfaces are still
            // output.
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);

            int faceCount = sourceBrep.Faces.Count;
            List<Surface> resultSrfs = new List<Surface>();
            List<bool> resultChange = new List<bool>();

            // Sizes are stored by index first because ShrinkFaces changes the surfaces, and the
            // sizes from before shrinking would otherwise be lost.
            double[] initialUs = new double[faceCount];
            double[] initialVs = new double[faceCount];
            for (int j = 0; j < faceCount; j++)
            {
                // Surfaces are looked up by face index, so each stored size is taken to belong to
                // the face with the same index.
                sourceBrep.Surfaces[j].GetSurfaceSize(out initialUs[j], out initialVs[j]);
            }

            for (int i = 0; i < faceCount; i++)
            {
                double initialU = initialUs[i];
                double initialV = initialVs[i];

                // ShrinkFaces acts on all faces at once, so it runs on the first pass only; the
                // sizes before shrinking were all read above.
                if (i == 0)
                {
                    sourceBrep.Faces.ShrinkFaces();
                }
                // The surface is read after shrinking, so the Underlying output holds the shrunken
                // surfaces.
                Surface resultSrf = sourceBrep.Surfaces[i];

                resultSrfs.Add(resultSrf);

                double resultU = 0.0;
                double resultV = 0.0;
                sourceBrep.Surfaces[i].GetSurfaceSize(out resultU, out resultV);

                // Sizes are compared exactly, so any change in width or height counts as shrunk.
                // For example, a 10 by 10 surface shrunk to 10 by 6 reports true, and a face whose
                // size stays the same reports false.
                if (initialU == resultU && initialV == resultV)
                {
                    resultChange.Add(false);
                }
                else
                {
                    resultChange.Add(true);
                }
            }

            // sourceBrep, now holding the shrunken faces, is the Shrunken output.
            DA.SetData(0, sourceBrep);
            DA.SetDataList(1, resultSrfs);
            DA.SetDataList(2, resultChange);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfShrinkTrimSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{EEFD2A7F-3E08-4B56-B9DB-3BAE78840487}"); }
        }
    }
}
