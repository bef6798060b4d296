/*
 * Averages a list of 4x4 transforms entry by entry and outputs one transform. SolveInstance reads
 * the list and copies each transform into a Matrix. It flattens all the matrices into one list
 * grouped by cell and takes the mean of each of the 16 groups. It then rebuilds a Matrix with
 * ValuesToMatrix and a Transform with MatrixToTransform, in that order, because the averaged list
 * is row-major and ValuesToMatrix reads it by fixed index. A lone input skips the arithmetic and
 * is passed through unchanged with a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Domain._1_Transform
{
    /// <summary>
    /// Holds no fields; all working data lives in locals of one SolveInstance call, so each solve
    /// starts from nothing.
    /// </summary>
    public class AverageTransform : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the AverageTransform class.
        /// </summary>
        public AverageTransform()
            : base("Average Transform"                                  // Name
                  , "AvrTran"                                           // Nickname
                  , "Solve the arithmetic average for a set of transforms."    // Description
                  , "Braravel"                                        // In which rhino tab?
                  , "Transform"                                         // In which component domain subcategory?
                  )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access hands the whole input list to a single SolveInstance call, which the
            // averaging needs, instead of one call per transform.
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms for averaging", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Item access: each solve emits one transform.
            pManager.AddTransformParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input transforms", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create inputs:
            List<Transform> inputTransforms = new List<Transform>();
            DA.GetDataList(0, inputTransforms);

            // Init result:
            Transform result = new Transform();

            // Guarding clause:
            if (inputTransforms.Count == 1)
            {
                // Only a count of exactly one takes this branch; a warning, unlike an error, lets
                // the solve continue so the single transform still reaches the output.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Average Transform requires atleast two transforms, the output transform will be the same as the input transform.");
                result = inputTransforms[0];
            }
            else
            {
                // Convert input transforms to Matrixes:
                List<Matrix> matrixes = new List<Matrix>();
                for (int m = 0; m < inputTransforms.Count; m++)
                {
                    // The Matrix built from a Transform is 4x4, and its [row, col] indexer reads
                    // the same entry as the transform's Mrc property.
                    Matrix matrix = new Matrix(inputTransforms[m]);
                    matrixes.Add(matrix);
                }

                // Prepare state matrix values:
                List<double> matrixValues = new List<double>();
                // Orders the flat list by cell first (row y, then column x) and by input second,
                // so with n inputs a cell's n values sit side by side at indices cell*n to
                // cell*n+n-1; e.g. with 3 inputs, cell [0,1] (cell 1) occupies indices 3 to 5.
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
                // matrixValues.Count / n is 16, so c walks the cells in row-major order and
                // average ends up with 16 values in the layout ValuesToMatrix reads.
                for (int c = 0; c < (matrixValues.Count / inputTransforms.Count); c++)
                {
                    List<double> combination = new List<double>();
                    for (int v = 0; v < inputTransforms.Count; v++)
                    {
                        double i = matrixValues[(c * inputTransforms.Count) + v];
                        combination.Add(i);
                    }

                    // Arithmetic mean:
                    double mean = combination.Sum();
                    // Plain mean of one cell across all inputs, e.g. entries 2 and 6 from two
                    // inputs give (2 + 6) / 2 = 4; each cell is averaged independently of the
                    // others.
                    mean = mean / inputTransforms.Count;
                    average.Add(mean);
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
            // Transform is a struct whose entries start at zero; all 16 are overwritten below, so
            // none of that default survives.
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
            // Expects at least 16 values in row-major order: value k goes to row k / 4, column k %
            // 4, e.g. values[6] lands at [1, 2].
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
                return Resources.PfAvrTranIcon;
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
                // Primary places the component in the first group of the Transform panel on the
                // Braravel tab.
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // A new Guid is built on each call, but always from the same fixed text, so the
            // identity never varies.
            get { return new Guid("d68bad94-4906-4dc4-9394-43fac27db779"); }
        }
    }
}
