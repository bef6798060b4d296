/*
 * Grasshopper component that returns points, tangents and curve parameters at one of two sets of
 * edit locations on a single input curve. SolveInstance reads the curve and the Knots flag and
 * fills one parameter list, either from the Greville parameters of the curve's NURBS form or from
 * its span boundaries. It then evaluates tangents at those same parameters, so the three outputs
 * stay index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Point._2_Point
{
    public class CurveEditPoints : GH_Component
    {
        public CurveEditPoints() : base("Curve Edit Points", "CrvEditPts", "Extract the edit points on a curve at knot averages, the points an interpolated curve interpolated through.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to get the edit points of", GH_ParamAccess.item);
            // Defaults to true, so span-boundary points are produced when K is left unconnected.
            pManager.AddBooleanParameter("Knots", "K", $@"If True, only the edit points at knots (span ends) are extracted (the points an interpolated curve interpolated through)
If False, all edit points are extracted which equals the same amount as the curve control points (like Rhino's EditPtOn command)", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Edit points on the curve", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at edit points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at edit points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_crv = null;
            if (!DA.GetData(0, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve crv = null;
            gh_crv.CastTo(out crv);
            DA.GetData(0, ref crv);
            bool knots = false;
            DA.GetData(1, ref knots);

            Point3dList ptList = new Point3dList();
            List<double> parameterList = new List<double>();


            // Greville branch: one point per control point of the NURBS form, so a curve whose
            // NURBS form has 6 control points yields 6 points.
            if (!knots)
            {
                NurbsCurve nc = crv.ToNurbsCurve();
                ptList = nc.GrevillePoints();
                double[] paramList = nc.GrevilleParameters();
                for (int i = 0; i < paramList.Length; i++)
                {
                    double t;
                    // GrevilleParameters are in the NURBS form's parameter space; each value that
                    // converts is mapped back to the input curve's parameter, so TangentAt on crv
                    // below lands on the Greville points, while a failed conversion leaves the
                    // NURBS value in place.
                    if (crv.GetCurveParameterFromNurbsFormParameter(paramList[i], out t)) { paramList[i] = t; }
                }
                parameterList.AddRange(paramList.ToList());
            }
            else
            {
                // Span branch: the parameters are the start of the first span followed by the end
                // of every span, giving SpanCount + 1 values; for spans [0,1], [1,2], [2,3] the
                // list is 0, 1, 2, 3.
                int spanCount = crv.SpanCount;

                List<Interval> spans = new List<Interval>();
                for (int i = 0; i < spanCount; i++)
                {
                    Interval sp = crv.SpanDomain(i);
                    spans.Add(sp);
                }

                // Indexing spans[0] requires SpanCount to be at least one.
                parameterList.Add(spans[0].T0);
                for (int i = 0; i < spanCount; i++)
                {
                    double sp1 = spans[i].T1;
                    parameterList.Add(sp1);
                }

                List<Point3d> pts = new List<Point3d>();
                for (int i = 0; i < parameterList.Count; i++)
                {
                    // Points are evaluated on crv itself, not on its NURBS form, so they lie on
                    // the input curve at the span-boundary parameters.
                    Point3d pt = crv.PointAt(parameterList[i]);
                    pts.Add(pt);
                }
                ptList = new Point3dList(pts);
            }

            List<Vector3d> tangentList = new List<Vector3d>();
            // Both branches feed parameterList here, which is why the Greville branch converts its
            // values to curve parameters first.
            for (int i = 0; i < parameterList.Count; i++)
            {
                tangentList.Add(crv.TangentAt(parameterList[i]));
            }

            DA.SetDataList(0, ptList);
            DA.SetDataList(1, tangentList);
            DA.SetDataList(2, parameterList);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfCrvEditPtsIcon; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("ad013215-63f3-46da-8b16-ce3bf593a0c0"); }
        }
    }
}
