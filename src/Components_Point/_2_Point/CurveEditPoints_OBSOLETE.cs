/*
 * Outputs points on a curve together with their tangents and parameters, in one of two ways. When
 * Spans Only is false, the curve is converted to NURBS and its Greville points and parameters are
 * used. When it is true, the parameters are the start of the first span followed by the end of
 * every span, and the points are evaluated on the curve at those values. In both cases tangents
 * are taken at the same parameters, so the three output lists have equal length and share an
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Grasshopper Libraries
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

// Rhino Libraries
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Point._2_Point
{
    public class CurveEditPoints_OBSOLETE : GH_Component
    {
        #region Constructor
        public CurveEditPoints_OBSOLETE()
            : base("Curve Edit Points", "CrvEditPts", "Extract the edit points on a curve at knot averages, the points an interpolated curve interpolated through.", "Braravel", "Point")
        {
        }
        #endregion

        #region GH_Component Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to get the edit points of", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Spans Only", "S", "If true, only the edit points at span ends are extracted (the points an interpolated curve interpolated through)" + Environment.NewLine + "If false, all edit points are extracted (like Rhino's EditPtOn command which sometimes has additional points)", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Edit points of the curve", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at edit points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at edit points", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // declare variables
            GH_Curve crv = null;
            Curve Crv = null;
            // With no curve or an invalid one, the method returns before any output is set.
            if (!DA.GetData(0, ref crv)) { return; }
            if (!(crv).IsValid) { return; }

            // collect input
            crv.CastTo<Curve>(out Crv);
            DA.GetData(0, ref Crv);
            bool spans = new bool();
            DA.GetData(1, ref spans);

            // process script
            Point3dList pts = new Point3dList();
            List<double> ts = new List<double>();
            if(spans == false)
            {
                // Crv is replaced by the NURBS form here. Its Greville parameters belong to that
                // curve, and the tangent loop below evaluates on it.
                NurbsCurve nCrv = Crv.ToNurbsCurve();
                Crv = nCrv;
                pts = nCrv.GrevillePoints();
                double[] convT = nCrv.GrevilleParameters();
                ts.AddRange(convT.ToList());
            }
            else
            {
                // spanCount spans give spanCount + 1 parameters. Example: 3 spans with domains
                // [0,1], [1,2] and [2,3] give 0, 1, 2 and 3.
                int spanCount = Crv.SpanCount;

                List<Interval> spanDoms = new List<Interval>();
                for (int i = 0; i < spanCount; i++)
                {
                    Interval spanDom = Crv.SpanDomain(i);
                    spanDoms.Add(spanDom);
                }

                // Only the first span's start is added. After that, each span end doubles as the
                // next span's start, so interior span boundaries are not repeated.
                ts.Add(spanDoms[0].T0);
                for (int i = 0; i < spanCount; i++)
                {
                    double spanT = spanDoms[i].T1;
                    ts.Add(spanT);
                }

                List<Point3d> spanPts = new List<Point3d>();
                for (int i = 0; i < ts.Count; i++)
                {
                    Point3d spanPt = Crv.PointAt(ts[i]);
                    spanPts.Add(spanPt);
                }
                // The span points are wrapped in a Point3dList so both branches feed the same
                // points output.
                pts = new Point3dList(spanPts);
            }
            
            List<Vector3d> tans = new List<Vector3d>();
            for (int i = 0; i < ts.Count; i++)
            {
                // Tangents are evaluated on the curve the points came from at the same parameters that produced
                // the points, so all three outputs share an index.
                tans.Add(Crv.TangentAt(ts[i]));
            }

            // set output
            DA.SetDataList(0, pts);
            DA.SetDataList(1, tans);
            DA.SetDataList(2, ts);
        }
        #endregion

        #region GH_Component Properties
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Properties.Resources.PfCrvEditPtsIcon; }
        }

        /// <summary>
        /// Gets the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        { get { return GH_Exposure.hidden; } }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("763065db-0fe1-4d1c-99fe-a37a67f57b3d"); }
        }
        #endregion
    }
}
