/*
 * Tests whether a point list lies on one straight line. Near-duplicate points are merged first.
 * The remaining points are sorted by coordinate and joined into a degree-1 curve, and that curve's
 * linearity is returned.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq; //necessary for Linq
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;


#endregion

namespace Braravel.Components.Components_Point._5_Point
{
    public class ArePointsCollinear : GH_Component
    {
        public ArePointsCollinear()
            : base("Are Points Collinear", "PtsCoLinr",
                "Test a set of points for collinearity.",
                "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to test for collinearity", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Collinear", "C", "True if points are collinear", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {


            List<Point3d> _Points = new List<Point3d>();

            DA.GetDataList(0, _Points);

            // Points within 0.001 of each other are merged, so repeats do not count toward the
            // two-point minimum.
            Point3d[] _Point3d_CulledDuplicatePts = Point3d.CullDuplicates(_Points, 0.001);

            // With fewer than two distinct points, an error is raised and the output is left
            // unset.
            if (_Point3d_CulledDuplicatePts.Length < 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Collinearity test requires atleast 2 non-duplicate points");
            }
            else
            {
                #region create a control point curve with all the pts

                //sort pnts from lowest x, y, z to highest x, y, z
                Array.Sort(_Point3d_CulledDuplicatePts);

                // Degree 1 gives a polyline through the points in sorted X, then Y, then Z order
                // rather than input order. Two points make a single segment, which tests as
                // linear.
                Curve PtsCrv = Curve.CreateControlPointCurve(_Point3d_CulledDuplicatePts, 1);

                #endregion

                bool linear = PtsCrv.IsLinear();

                DA.SetData(0, linear);
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfPtsCoLinrIcon;
            }
        }


        public override GH_Exposure Exposure
        {

            // Quinary exposure places the component in the fifth section of its ribbon panel.
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions locate the component by this GUID.
            get { return new Guid("{2c2184d7-36bb-4495-a1b0-77d8f91adaab}"); }
        }
    }
}
