/*
 * Samples one piecewise-linear path through an ordered list of transforms at each supplied factor
 * and returns one blended transform per factor. When Normalized is on, factors from 0 to 1 are
 * first rescaled to the index range 0 to n - 1; otherwise they are read as indices directly. Each
 * factor is clamped to the path ends and split into a segment start index and a fractional blend.
 * The two neighbouring matrices are then interpolated entry by entry, and MatrixToTransform
 * converts the result. Loopback appends the first transform before the rescale, so the closing
 * segment is part of the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Domain._2_Transform
{
    public class TweenThroughTransforms : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughTransforms class.
        /// </summary>
        public TweenThroughTransforms()
            : base("Tween Through Transforms"                               // Name
                  , "TwnThruTrans"                                          // Nickname
                  , "Tween through a set of transforms."                    // Description
                  , "Braravel"                                            // In which rhino tab?
                  , "Transform"                                             // In which component domain subcategory?
                  )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms to tween between", GH_ParamAccess.list);
            // Defaults to a single factor of 0.5, the midpoint of the whole path when Normalized
            // is on.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Transform at X start, 1.0 = Transform at X end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // Defaults to true, so an unconnected Normalized input treats factors as fractions of
            // the whole path.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Transform at index 0, Index number of last transform = Transform at last index)" +
                                        Environment.NewLine + Environment.NewLine +
                                        "The tween factor range from one transform to the next transform in the list is:" + Environment.NewLine +
                                        "Index number of a transform = the transform at that index, Index number of the next transform = the next transform in the list, factors between the transform index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                        "For instance:" + Environment.NewLine +
                                        "A tween factor of 2.5 will result in a tween transform halfway between the transform at index 2 and the transform at index 3.", GH_ParamAccess.item, true);
            // Defaults to false, so the path runs only from the first to the last transform.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" +
                                         Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Tween", "T", "Resulting tween transform", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create inputs:
            List<Transform> inputTransforms = new List<Transform>();
            DA.GetDataList(0, inputTransforms);

            List<double> tweenFactor = new List<double>();
            DA.GetDataList(1, tweenFactor);

            bool doNormalize = false;
            DA.GetData(2, ref doNormalize);

            bool doLoopback = false;
            DA.GetData(3, ref doLoopback);

            // Prepare result:
            List<Transform> result = new List<Transform>();

            // Guarding clause:
            if (inputTransforms.Count == 1)
            {
                // SetDataList is skipped on this path, so nothing is output.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Transforms requires atleast two transforms. Tweens will be null in lists containing only one transform.");
            }
            else
            {
                // Coalesce for looping back to the start:
                if (doLoopback)
                {
                    // Appended before normalisation, so n - 1 already counts the closing segment;
                    // e.g. 3 transforms become 4, and a normalised 1.0 maps to index 3, the copy
                    // of the first.
                    inputTransforms.Add(inputTransforms[0]);
                }
                Transform newTransform = new Transform();
                if (doNormalize)
                {
                    // Find the number to minus from each value to set a 0 baseline:
                    double min = 0;
                    double max = 1;
                    double unitySet = 0.0;
                    // With min 0, max 1 and unitySet 0, the rescale below reduces to f * (n - 1);
                    // e.g. n = 3 and f = 0.75 give 1.5.
                    double presetMaxValue = (inputTransforms.Count) - 1;
                    for (int i = 0; i < tweenFactor.Count; i++)
                    {
                        // Overwrites the list in place, so every later step sees only index-space
                        // factors.
                        tweenFactor[i] = unitySet + (tweenFactor[i] - min) * (presetMaxValue - unitySet) / (max - min);
                    }
                }

                for (int v = 0; v < tweenFactor.Count; v++)
                {
                    int a = 0;
                    double b = 0;
                    // Factors at or below zero snap to the first transform (segment 0, blend 0).
                    if (tweenFactor[v] <= 0)
                    {
                        a = 0;
                        b = 0;
                    }
                    else if (tweenFactor[v] >= inputTransforms.Count - 1)
                    {
                        // Factors at or past the last index snap to the last transform through the
                        // final segment at blend 1; segment n - 1 would make a + 1 read past the
                        // end.
                        a = inputTransforms.Count - 2;
                        b = 1;
                    }
                    else
                    {
                        // Interior factors split into whole and fractional parts, e.g. 1.5 gives
                        // segment 1 at blend 0.5, halfway from index 1 to index 2. An exact
                        // integer such as 1.0 gives blend 0, which is the transform at that index.
                        a = (int)Math.Floor(tweenFactor[v]);
                        b = tweenFactor[v] % 1;
                    }

                    Matrix matrixAt = new Matrix(inputTransforms[a]);
                    Matrix matrixBt = new Matrix(inputTransforms[a + 1]);
                    Matrix tweenMatrix = new Matrix(4, 4);
                    // Blends every entry as a + (b - a) * blend; the clamping above keeps the
                    // blend within 0..1, so nothing extrapolates.
                    for (int x = 0; x < (4); x++)
                    {
                        for (int y = 0; y < (4); y++)
                        {
                            // Find the difference beteen value and factor:
                            double aDiffB = (matrixBt[x, y] - matrixAt[x, y]) * b;

                            // Add the difference back to the a value:
                            double newValue = matrixAt[x, y] + aDiffB;
                            tweenMatrix[x, y] = newValue;
                        }
                    }
                    // Convert result matrix to transform:
                    newTransform = MatrixToTransform(tweenMatrix);

                    // Add to list:
                    result.Add(newTransform);
                }
                // Output the list:
                DA.SetDataList(0, result);
            }
        }

        // Method to convert a matrix to transform:
        private Transform MatrixToTransform(Matrix matrix)
        {
            // Transform is a struct whose entries start at zero; all 16 are assigned below.
            Transform transform = new Transform();

            transform.M00 = matrix[0, 0];
            transform.M01 = matrix[0, 1];
            transform.M02 = matrix[0, 2];
            transform.M03 = matrix[0, 3];
            transform.M10 = matrix[1, 0];
            transform.M11 = matrix[1, 1];
            transform.M12 = matrix[1, 2];
            transform.M13 = matrix[1, 3];
            transform.M20 = matrix[2, 0];
            transform.M21 = matrix[2, 1];
            transform.M22 = matrix[2, 2];
            transform.M23 = matrix[2, 3];
            transform.M30 = matrix[3, 0];
            transform.M31 = matrix[3, 1];
            transform.M32 = matrix[3, 2];
            transform.M33 = matrix[3, 3];
            return transform;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Resources.PfTwnThruTransIcon;
            }
        }

        /// <summary>
        /// 
        /// ~debug~
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Secondary places the component in the second group of the Transform panel.
                return GH_Exposure.secondary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Fixed text, so the identity stays the same on every call.
            get { return new Guid("00dc6a67-8841-481f-b06b-5113dc639b1c"); }
        }
    }
}
