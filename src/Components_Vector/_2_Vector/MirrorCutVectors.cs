using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Vector._2_Vector
{
    /// <summary>
    /// Braravel Component <see cref="MirrorCutVectors"/>.
    /// </summary>
    public class MirrorCutVectors : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MirrorCutVectors"/> class.
        /// </summary>
        public MirrorCutVectors()
            : base(
            "Mirror Cut Vectors",
            "MirCutVecs",
            "Cut a set of vectors at an index, mirror the kept side of the cut across the index, and combine it with the kept side.",
            "Braravel",
            "Vector")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to mirror cut", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the vector set cut gets mirrored across." + Environment.NewLine + "Negative index reverses the vector set and removes from the top.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = Mirror after index, True = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut vector set (removes the duplicate vector in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the vector set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddPlaneParameter("Plane", "Pl", "Optional plane to mirror the vector directions when using reflected mirror type, otherwise only the set order is reflected", GH_ParamAccess.item);
            pManager[5].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Mirror Cut", "M", "Resulting mirror cut vector set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut vector set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the vector set, False if the mirror index did not intersect the vector set", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var Vectors = new List<Vector3d>();
            DA.GetDataList(0, Vectors);
            int MirrorIndex = 0;
            DA.GetData(1, ref MirrorIndex);
            bool Flip = false;
            DA.GetData(2, ref Flip);
            bool Join = false;
            DA.GetData(3, ref Join);
            int MirrorType = 0;
            DA.GetData(4, ref MirrorType);
            Plane MirrorPlane = new Plane();
            DA.GetData(5, ref MirrorPlane);

            // Out-of-range mirror types fall back to 0 (Reflected), so the branches below only
            // ever see 0 or 1.
            if (MirrorType < 0 || MirrorType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                MirrorType = 0;
            }

            List<Vector3d> MirrorCutPatternVecs = new List<Vector3d>();
            List<Vector3d> CutVectors1 = new List<Vector3d>();
            List<Vector3d> CutVectors2 = new List<Vector3d>();

            // If the vector set is too small or the mirror index is outside the set, everything will still work in the next step, but inform the user.
            bool Intersected = true;
            // Only the magnitude picks the cut position. The sign decides which half gets inverted
            // or reflected and whether both halves are reversed at the end.
            int MirrorVal = Math.Abs(MirrorIndex);
            if (Vectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot mirror cut with one vector, it will be mirrored normally.");
                MirrorVal = 0;
            }
            else if (MirrorVal > (Vectors.Count - 1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror index is outside of the vector set range, vectors set cannot be further mirror cut.");
                // An index past the end is clamped to the last vector. The whole set is then kept
                // and mirrored, and Intersected reports false.
                MirrorVal = Vectors.Count - 1;
                Intersected = false;
            }

            // Assign the kept portion to CutVectors1, we will manipulate this in the following steps.
            // Assign all the vectors until the cut index to CutVectors2, we will mirror these vectors from the cut index.
            if (!Flip)
            {
                // The loop is inclusive of MirrorVal, so the vector at the cut goes into both
                // halves. For example, 5 vectors with index 2 keep 3 vectors and combine into 6.
                for (int i = 0; i < MirrorVal + 1; i++)
                {
                    CutVectors1.Add(Vectors[i]);
                    CutVectors2.Add(Vectors[i]);
                }

                // Reverse element order.
                CutVectors2.Reverse();

                // If we're using the inverted mirror type.
                if (MirrorType == 1)
                {
                    // With a negative index both halves are reversed later, which swaps their
                    // roles. So the kept half is the one negated here instead of the mirrored
                    // half.
                    for (int i = 0; i < CutVectors2.Count; i++)
                    {
                        if (MirrorIndex >= 0)
                        {
                            CutVectors2[i] = -CutVectors2[i];
                        }
                        else
                        {
                            CutVectors1[i] = -CutVectors1[i];
                        }
                    }
                }

                // If we have a plane, then mirror the vectors across it (only if we're in reflected mirror type).
                if (MirrorPlane.IsValid && MirrorType == 0)
                {
                    for (int i = 0; i < CutVectors2.Count; i++)
                    {
                        if (MirrorIndex >= 0)
                        {
                            Vector3d v = new Vector3d(CutVectors2[i]);
                            // Vector transforms ignore translation, so only the plane's
                            // orientation affects the result, not its origin.
                            v.Transform(Transform.Mirror(MirrorPlane));
                            CutVectors2[i] = v;
                        }
                        else
                        {
                            Vector3d v = new Vector3d(CutVectors1[i]);
                            v.Transform(Transform.Mirror(MirrorPlane));
                            CutVectors1[i] = v;
                        }
                    }
                }
            }
            // Same as above but flip.
            else
            {
                // The flipped branch keeps from the cut to the end. The vector at the cut is again
                // shared by both halves.
                for (int i = MirrorVal; i < Vectors.Count; i++)
                {
                    CutVectors1.Add(Vectors[i]);
                    CutVectors2.Add(Vectors[i]);
                }
                CutVectors1.Reverse();
                if (MirrorType == 1)
                {
                    for (int i = 0; i < CutVectors1.Count; i++)
                    {
                        if (MirrorIndex >= 0)
                        {
                            CutVectors1[i] = -CutVectors1[i];
                        }
                        else
                        {
                            CutVectors2[i] = -CutVectors2[i];
                        }
                    }
                }

                if (MirrorPlane.IsValid && MirrorType == 0)
                {
                    for (int i = 0; i < CutVectors1.Count; i++)
                    {
                        if (MirrorIndex >= 0)
                        {
                            Vector3d v = new Vector3d(CutVectors1[i]);
                            v.Transform(Transform.Mirror(MirrorPlane));
                            CutVectors1[i] = v;
                        }
                        else
                        {
                            Vector3d v = new Vector3d(CutVectors2[i]);
                            v.Transform(Transform.Mirror(MirrorPlane));
                            CutVectors2[i] = v;
                        }
                    }
                }

            }
            // Reverse both parts if the mirror index is negative.
            if (MirrorIndex < 0)
            {
                CutVectors1.Reverse();
                CutVectors2.Reverse();
            }

            // Combine the two parts.
            MirrorCutPatternVecs.AddRange(CutVectors1);
            MirrorCutPatternVecs.AddRange(CutVectors2);

            // Both halves always hold the same number of vectors, so the count is even. Half of it
            // is the first index of the second half; for example, 6 vectors give a split of 3.
            int? split = new int?(MirrorCutPatternVecs.Count / 2);

            // The duplicated cut vector sits at one of the two middle positions, depending on Flip
            // and the index sign. With 6 vectors, Count / 2 removes index 3 and (Count - 1) / 2
            // removes index 2.
            if (Join)
            {
                if (!Flip)
                {
                    if (MirrorIndex >= 0)
                    {
                        MirrorCutPatternVecs.RemoveAt(MirrorCutPatternVecs.Count / 2);
                    }
                    else
                    {
                        MirrorCutPatternVecs.RemoveAt((MirrorCutPatternVecs.Count - 1) / 2);
                        split = new int?((MirrorCutPatternVecs.Count - 1) / 2);
                    }
                }
                if (Flip)
                {
                    if (MirrorIndex >= 0)
                    {
                        MirrorCutPatternVecs.RemoveAt((MirrorCutPatternVecs.Count - 1) / 2);
                        split = new int?((MirrorCutPatternVecs.Count - 1) / 2);
                    }
                    else
                    {
                        MirrorCutPatternVecs.RemoveAt(MirrorCutPatternVecs.Count / 2);
                    }
                }

                // A joined set has no mirror seam to split at, so the split output is null
                // whenever Join is true.
                split = null;
            }

            DA.SetDataList(0, MirrorCutPatternVecs);
            DA.SetData(1, split);
            DA.SetData(2, Intersected);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfMirCutVecsIcon;
            }
        }
        /// <summary>
        /// The exposure level only sets the toolbar panel section; it does not affect solving.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("bc746bc7-1fe5-4f4f-bf40-69e429a4acd1"); }
        }
    }
}
