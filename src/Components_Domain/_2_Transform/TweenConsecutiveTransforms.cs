/*
 * For each consecutive pair of transforms in a list, produces one linearly blended transform per
 * tween factor, mixing all 16 matrix entries as a + (b - a) * f. SolveInstance can first append
 * the first transform to the end so that a last pair closes the loop. It then walks the pairs in
 * order and, within each pair, the factors in order. The output is therefore grouped by pair: n
 * transforms and k factors give (n - 1) * k items, or n * k with loopback. MatrixToTransform turns
 * each blended Matrix back into a Transform. A single transform raises an error and sets no
 * output.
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
    public class TweenConsecutiveTransforms : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveTransforms class.
        /// </summary>
        public TweenConsecutiveTransforms()
            : base("Tween Consecutive Transforms"                               // Name
                  , "TwnConTrans"                                               // Nickname
                  , "Tween consecutively between a set of transforms."     // Description
                  , "Braravel"                                                // In which rhino tab?
                  , "Transform"                                                 // In which component domain subcategory?
                  )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms to tween through", GH_ParamAccess.list);
            // Defaults to one factor of 0.5, which yields the midpoint of each pair when nothing
            // is connected.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Transform at X, 1.0 = Transform at X +1)", GH_ParamAccess.list, 0.5);
            // Defaults to false, so the path stays open unless the input is set to true.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Tween", "T", "Resulting tween transforms", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create inputs:
            List<Transform> inputTransforms = new List<Transform>();
            DA.GetDataList(0, inputTransforms);

            List<double> tweenFactor = new List<double>();
            DA.GetDataList(1, tweenFactor);

            bool doLoopback = false;
            DA.GetData(2, ref doLoopback);

            // Prepare result:
            List<Transform> result = new List<Transform>();

            // Guarding clause:
            if (inputTransforms.Count == 1)
            {
                // SetDataList is skipped on this path, so nothing is output.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Transforms requires atleast two transforms. Tweens will be null in lists containing only one transform.");
            }
            else
            {
                // Coalesce for looping back to the start:
                if (doLoopback)
                {
                    // Appends a copy of the first item, adding one closing pair; e.g. A, B, C
                    // becomes A, B, C, A with pairs AB, BC and CA.
                    inputTransforms.Add(inputTransforms[0]);
                }

                // Stops one short of the end because each step reads both item x and item x + 1.
                for (int x = 0; x < (inputTransforms.Count - 1); x++)
                {
                    Matrix a = new Matrix(inputTransforms[x]);
                    Matrix b = new Matrix(inputTransforms[x + 1]);

                    // Factors are applied in list order for every pair, so factor y of pair x ends
                    // up at output index x * k + y.
                    for (int y = 0; y < tweenFactor.Count; y++)
                    {
                        Matrix tweenMatrix = new Matrix(4, 4);
                        for (int row = 0; row < (4); row++)
                        {
                            for (int col = 0; col < (4); col++)
                            {
                                // Find the difference beteen value and factor:
                                double aDiffB = (b[row, col] - a[row, col]) * tweenFactor[y];

                                // Add the difference back to the a value:
                                double newValue = a[row, col] + aDiffB;
                                tweenMatrix[row, col] = newValue;
                            }
                        }
                        // Convert result matrix to transform:
                        Transform newTransform = MatrixToTransform(tweenMatrix);
                        result.Add(newTransform);
                    }
                }
                // Output the list:
                DA.SetDataList(0, result);
            }
        }

        // Method to convert a matrix to transform:
        private Transform MatrixToTransform(Matrix matrix)
        {
            // Transform is a struct whose entries start at zero; all 16 are assigned from the
            // matrix below.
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
                return Resources.PfTwnConTransIcon;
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
            get { return new Guid("f33f006e-d064-4343-bb69-b610c68fc88e"); }
        }
    }
}
