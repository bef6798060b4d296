/*
 * Computes a weighted mean of a list of 4x4 transforms, cell by cell, using a parallel list of
 * numeric weights. SolveInstance reads both lists and passes a lone transform through with a
 * warning. It rejects lists of unequal length and a zero weight sum with errors. Otherwise it
 * flattens all matrices into one cell-grouped list and blends each cell with the weights divided
 * by their sum. It rebuilds the output through ValuesToMatrix and then MatrixToTransform. Weight i
 * applies to transform i, so the caller must keep the two lists aligned; since weights are divided
 * by their sum, only their ratios matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Domain._1_Transform
{
    /// <summary>
    /// Holds no fields; every solve works only on locals built from the current inputs.
    /// </summary>
    public class WeightedAverageTransform : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the WeightedAverageTransform class.
        /// </summary>
        public WeightedAverageTransform()
            : base("Weighted Average Transform"                         // Name
                  , "WavTran"                                           // Nickname
                  , "Solve the arithmetic weighted average for a set of transforms."    // Description
                  , "Braravel"                                        // In which rhino tab?
                  , "Transform"                                         // In which component domain subcategory?
                  )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms for averaging", GH_ParamAccess.list);
            // Weights arrive in list order and are paired with transforms purely by position;
            // nothing here sorts or matches them by any other key.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each transform", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input transforms", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create inputs:
            List<Transform> inputTransforms = new List<Transform>();
            DA.GetDataList(0, inputTransforms);

            List<double> inputWeights = new List<double>();
            DA.GetDataList(1, inputWeights);

            // Init result:
            Transform result = new Transform();

            // Guarding clause:
            if (inputTransforms.Count == 1)
            {
                // The single-transform branch runs before any weight check, so the weights are not
                // read at all on this path.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Weighted Average Transform requires atleast two transforms, the output transform will be the same as the input transform.");
                // The lone transform is output as given, whatever its weight.
                result = inputTransforms[0];
            }
            else
            {
                // Guarding clause:
                if (inputTransforms.Count != inputWeights.Count
                    && inputTransforms.Count != 0
                    && inputWeights.Count != 0)
                {
                    // An error plus return ends the solve before any output is set. This check
                    // fires only when both lists are non-empty and their lengths differ, e.g. 3
                    // transforms with 2 weights.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and transforms.");
                    return;
                }

                // Convert input transforms to Matrixes:
                List<Matrix> matrixes = new List<Matrix>();
                for (int m = 0; m < inputTransforms.Count; m++)
                {
                    Matrix matrix = new Matrix(inputTransforms[m]);
                    matrixes.Add(matrix);
                }

                // Prepare state matrix values:
                List<double> matrixValues = new List<double>();
                // Same cell-major layout as the averaging loop: with n inputs, cell k's values sit
                // at indices k*n to k*n+n-1.
                for (int y = 0; y < (4); y++)
                {
                    for (int x = 0; x < (4); x++)
                    {
                        for (int v = 0; v < inputTransforms.Count; v++)
                        {
                            Matrix matrix = matrixes[v];
                            double val = matrix[y, x];
                            matrixValues.Add(val);
                        }
                    }
                }

                // Create combinations:
                List<double> average = new List<double>();

                // Guarding clause:
                double weightSum = inputWeights.Sum();
                // Dividing by a zero sum would put infinities or NaN in every cell, so the solve
                // stops with an error; weights such as 1 and -1 also sum to zero and are caught
                // here.
                if (weightSum == 0 && inputWeights.Count != 0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all transforms equals zero, this is not valid.");
                    return;
                }

                // Runs 16 times, once per cell in row-major order, because matrixValues holds 16 *
                // n values.
                for (int c = 0; c < (matrixValues.Count / inputTransforms.Count); c++)
                {
                    List<double> combination = new List<double>();
                    for (int v = 0; v < inputTransforms.Count; v++)
                    {
                        double i = matrixValues[(c * inputTransforms.Count) + v];
                        combination.Add(i);
                    }

                    // Arithmetic weighted mean:
                    double weightedMean = 0;

                    for (int i = 0; i < inputTransforms.Count; i++)
                    {
                        // Each weight is divided by weightSum, so the factors add up to 1; e.g.
                        // cell values 2 and 6 with weights 1 and 3 (sum 4) give 2*0.25 + 6*0.75 =
                        // 5. Negative weights are accepted and can push a cell outside the range
                        // of the inputs.
                        weightedMean += combination[i] * (inputWeights[i] / weightSum);
                    }

                    // Appended in cell order, so average matches the row-major layout
                    // ValuesToMatrix reads.
                    average.Add(weightedMean);
                }

                // Convert collection of solved values to matrix:
                Matrix solutionMeanMatrix = ValuesToMatrix(average);

                // Convert solved averaged matrix to transform:
                result = MatrixToTransform(solutionMeanMatrix);
            }

            // SetData:
            DA.SetData(0, result);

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

        // Method to convert matrix values to a matrix:
        private Matrix ValuesToMatrix(List<double> values)
        {
            // Needs at least 16 values in row-major order: value k goes to row k / 4, column k %
            // 4, e.g. values[11] lands at [2, 3].
            Matrix matrix = new Matrix(4, 4);
            matrix[0, 0] = values[0];
            matrix[0, 1] = values[1];
            matrix[0, 2] = values[2];
            matrix[0, 3] = values[3];

            matrix[1, 0] = values[4];
            matrix[1, 1] = values[5];
            matrix[1, 2] = values[6];
            matrix[1, 3] = values[7];

            matrix[2, 0] = values[8];
            matrix[2, 1] = values[9];
            matrix[2, 2] = values[10];
            matrix[2, 3] = values[11];

            matrix[3, 0] = values[12];
            matrix[3, 1] = values[13];
            matrix[3, 2] = values[14];
            matrix[3, 3] = values[15];
            return matrix;
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Resources.PfWavTranIcon;
            }
        }

        /// <summary>
        /// 
        /// ~prod~
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Primary places the component in the first group of the Transform panel.
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // The same fixed text on every call keeps the identity constant.
            get { return new Guid("096f4d28-b219-4229-a541-f62148fbedd1"); }
        }
    }
}
