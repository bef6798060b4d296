/*
 * Tests whether a point list lies in one plane. Near-duplicate points are merged first. The
 * remaining points are sorted by coordinate and joined into a degree-1 curve, and the curve's
 * planarity is returned.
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
    public class ArePointsCoplanar : GH_Component
    {
        public ArePointsCoplanar()
            : base("Are Points Coplanar", "PtsCoPlnr",
                "Test a set of points for coplanarity.",
                "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to test for coplanarity", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Coplanar", "C", "True if points are coplanar", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {


            List<Point3d> _Points = new List<Point3d>();

            DA.GetDataList(0, _Points);

            // Points closer than 0.001 collapse into one before counting.
            Point3d[] _Point3d_CulledDuplicatePts = Point3d.CullDuplicates(_Points, 0.001);

            // Fewer than two distinct points raises an error and leaves the output unset.
            if (_Point3d_CulledDuplicatePts.Length < 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "coplanarity test requires atleast 2 non-duplicate points");
            }
            else
            {
                #region create a control point curve with all the pts

                //sort pnts from lowest x, y, z to highest x, y, z
                Array.Sort(_Point3d_CulledDuplicatePts);

                // Degree 1 makes a polyline through the sorted points. With three or fewer
                // distinct points it always lies in some plane, so the test only discriminates
                // from four points on.
                Curve PtsCrv = Curve.CreateControlPointCurve(_Point3d_CulledDuplicatePts, 1);

                #endregion

                bool planar = PtsCrv.IsPlanar();

                DA.SetData(0, planar);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfPtsCoPlnrIcon;
            }
        }


        public override GH_Exposure Exposure
        {

            // Quinary exposure puts it in the fifth section of the ribbon panel.
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions use this GUID to find the component.
            get { return new Guid("{a0ce370d-4768-4ff6-8791-38c9e831e8c3}"); }
        }
    }
}
