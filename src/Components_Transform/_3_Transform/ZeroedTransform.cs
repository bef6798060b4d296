/*
 * Outputs the 4x4 identity transform, which leaves geometry unchanged; the component takes no
 * inputs. SolveInstance fills a general Matrix with ones on the diagonal and zeros elsewhere.
 * MatrixToTransform then copies those sixteen entries into the Rhino Transform that Grasshopper
 * receives as output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using Braravel.Properties;

namespace Braravel.Components.Components_Transform._3_Transform
{
    public class ZeroedTransform : GH_Component
    {
        #region Name and Ids

        public ZeroedTransform()
          : base("Zeroed Transform", "ZeroTran", "Outputs a zeroed out transform which represents no transformation or the state before any transforming occured, also known as an identity transform matrix.", "Braravel", "Transform")
        { }

        #endregion

        #region Solution Code

        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Zeroed Transform", "ØX", "A zeroed out transform", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Every entry is set explicitly below, so the result does not depend on what a new
            // matrix starts with.
            Matrix zTrans = new Matrix(4, 4);
            zTrans[0, 0] = 1.0;
            zTrans[0, 1] = 0.0;
            zTrans[0, 2] = 0.0;
            zTrans[0, 3] = 0.0;
            zTrans[1, 0] = 0.0;
            zTrans[1, 1] = 1.0;
            zTrans[1, 2] = 0.0;
            zTrans[1, 3] = 0.0;
            zTrans[2, 0] = 0.0;
            zTrans[2, 1] = 0.0;
            zTrans[2, 2] = 1.0;
            zTrans[2, 3] = 0.0;
            zTrans[3, 0] = 0.0;
            zTrans[3, 1] = 0.0;
            zTrans[3, 2] = 0.0;
            zTrans[3, 3] = 1.0;

            Transform zeroTrans = MatrixToTransform(zTrans);

            DA.SetData(0, zeroTrans);
        }

        #endregion

        #region Matrix to Transform

        /// <summary>
        /// Copies a matrix entry by entry into a Transform, reading indices 0 to 3 in both
        /// dimensions, so it expects a 4x4 matrix like the one built in SolveInstance. All sixteen
        /// fields are assigned, so none keep the struct's default value.
        /// </summary>
        private Transform MatrixToTransform(Matrix matrix)
        {
            var t = new Transform
            {
                M00 = matrix[0, 0],
                M01 = matrix[0, 1],
                M02 = matrix[0, 2],
                M03 = matrix[0, 3],
                M10 = matrix[1, 0],
                
                M11 = matrix[1, 1],
                M12 = matrix[1, 2],
                M13 = matrix[1, 3],
                M20 = matrix[2, 0],

                M21 = matrix[2, 1],
                M22 = matrix[2, 2],
                M23 = matrix[2, 3],
                M30 = matrix[3, 0],

                M31 = matrix[3, 1],
                M32 = matrix[3, 2],
                M33 = matrix[3, 3],
            };
            return t;
        }

        #endregion

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfZeroTranIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("115ae408-25f7-47bb-9732-b1ba9727ee3d"); }
        }
    }
}
