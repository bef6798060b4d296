/*
 * Evaluates a twisted box at normalized u, v, w parameters and reports whether those parameters
 * lie within the unit range. The point comes from the box's PointAt method and is returned for any
 * input. The inside flag is decided from the parameter values alone, not from the position of the
 * point.
 */
using System;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    public class EvaluateTwistedBox : GH_Component
    {
        public EvaluateTwistedBox()
            : base(
                "Evaluate Twisted Box",
                "EvalTBox",
                "Locate a point inside or on a twisted box, evaluated in normalized {uvw} space.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Twisted Box to evaluate", GH_ParamAccess.item);
            // Each parameter defaults to 0.5, so an unwired component evaluates at the middle of
            // the parameter range.
            pManager.AddNumberParameter("Parameter U", "u", "{u} parameter (values between 0.0 and 1.0 are inside the twisted box)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter V", "v", "{v} parameter (values between 0.0 and 1.0 are inside the twisted box)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter W", "w", "{w} parameter (values between 0.0 and 1.0 are inside the twisted box)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Evaluation", "E", "Evaluation point at {uvw} coordinate", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if point is inside or on the twisted box, False if point is outside the twisted box", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox _box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref _box);

            double _uParam = 0;
            DA.GetData(1, ref _uParam);
            double _vParam = 0;
            DA.GetData(2, ref _vParam);
            double _wParam = 0;
            DA.GetData(3, ref _wParam);

            // The point is computed before the range test, so out-of-range parameters still
            // produce a point, namely whatever PointAt returns for them.
            Point3d _eval_point = _box.PointAt(_uParam, _vParam, _wParam);

            bool _result = false;
            // All three parameters must lie in 0 to 1, both ends included, for a true result. For
            // example, u = 1, v = 0, w = 0.5 gives true. By contrast, u = 1.2 with the other two
            // in range gives false, even though a point is still output.
            if (_uParam >= 0 &&
                _uParam <= 1 &&
                _vParam >= 0 &&
                _vParam <= 1 &&
                _wParam >= 0 &&
                _wParam <= 1)
            {
                _result = true;
            }
            else
            {
                _result = false;
            }
            DA.SetData(0, _eval_point);
            DA.SetData(1, _result);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfEvalTBoxIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5f93ddd2-003b-4a34-bc73-0479ad0bb6ef"); }
        }
    }
}
