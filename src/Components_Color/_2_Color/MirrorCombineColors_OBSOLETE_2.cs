using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Color._2_Color
{
    /// <summary>
    /// Appends a reversed copy of the colors after the set, or places it before the set when Flip
    /// is on, optionally inverting the copy's colors or alpha.
    /// </summary>
    public class MirrorCombineColors_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the MirrorCombineColors class.
        /// </summary>
        public MirrorCombineColors_OBSOLETE_2()
          : base("Mirror Combine Colors", "MirComCols",
              "Mirror a set of colors across its end or start and combine it with the original set.",
              "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (false = End of set, true = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined color set (removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) of the mirrored colors", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirrored", "M", "Resulting mirror combined color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror combined color set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. Declare placeholder variables and assign input data
            List<Color> InputColors = new List<Color>();
            DA.GetDataList(0, InputColors);
            bool InputFlip = false;
            DA.GetData(1, ref InputFlip);
            bool InputJoin = false;
            DA.GetData(2, ref InputJoin);
            int InputMirrorType = 0;
            DA.GetData(3, ref InputMirrorType);
            bool InputInvertAlpha = false;
            DA.GetData(4, ref InputInvertAlpha);

            if (InputMirrorType < 0 || InputMirrorType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid mirror type values are 0,1. Reflected mirror type" +
                    " will be used because the current mirror value is not in this" +
                    " range.");
                InputMirrorType = 0; 
            }

            //2. Declare output variables
            List<Color> OutputColors = new List<Color>();
            List<Color> MirroredColors = new List<Color>();
            // The mirror is a reversed copy; InputColors itself is never changed, so it stays
            // intact for combining.
            MirroredColors.AddRange(InputColors);
            MirroredColors.Reverse();
            int? OutputSplitIndex;

            //options to take negative of alpha
            if (InputInvertAlpha == true)
            {
                for (int c = 0; c < MirroredColors.Count; c++)
                {
                    int a = Math.Abs(MirroredColors[c].A - 255);

                    MirroredColors[c] = Color.FromArgb(a, MirroredColors[c].R, MirroredColors[c].G, MirroredColors[c].B);
                }
            }

            // Type 1 inverts RGB of the mirrored half only; alpha handling above is independent of
            // this.
            if (InputMirrorType == 1)
            {
                for (int c = 0; c < MirroredColors.Count; c++)
                {
                    int r = Math.Abs(MirroredColors[c].R - 255);
                    int g = Math.Abs(MirroredColors[c].G - 255);
                    int b = Math.Abs(MirroredColors[c].B - 255);

                    MirroredColors[c] = Color.FromArgb(MirroredColors[c].A, r, g, b);
                }
            }

            if (InputFlip == false)
            {
                OutputColors.AddRange(InputColors);
                OutputColors.AddRange(MirroredColors);

                if (InputJoin == true)
                {
                    // With N inputs the list holds 2N; index N is the first mirrored color, which
                    // equals the last original, so the duplicate goes.
                    OutputColors.RemoveAt(OutputColors.Count / 2);
                }
            }
            else
            {
                OutputColors.AddRange(MirroredColors);
                OutputColors.AddRange(InputColors);

                if (InputJoin == true)
                {
                    // In flipped order the duplicate pair sits at N-1 and N; (2N-1)/2 = N-1
                    // removes the first of them.
                    OutputColors.RemoveAt((OutputColors.Count - 1) / 2);
                }
            }

            // Without Join this is N, the first index of the second half; for Split List use.
            OutputSplitIndex = (OutputColors.Count / 2);
            if (InputJoin == true)
            {
                // Once joined, the set no longer splits evenly at the mirror, so no index is
                // given.
                OutputSplitIndex = null;
            }

            //5. Assign output data
            DA.SetDataList(0, OutputColors);
            DA.SetData(1, OutputSplitIndex);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfMirComColsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("03b83d6c-d193-4ace-85b6-d2c29982a68c"); }
        }
    }
}
