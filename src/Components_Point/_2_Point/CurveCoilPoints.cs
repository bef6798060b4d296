/*
 * Places one point beside a curve at each division value. The values in t are read either as
 * fractions of curve length or, when Weighted is true, as raw parameters on the curve after its
 * domain is reset to 0–1. A perpendicular frame is built at each resulting parameter. The matching
 * offset interval gives a position in that frame, and the matching rotation in degrees turns the
 * point about the curve tangent. Offsets and rotations are padded to the length of t by repeating
 * their last item, so the three lists line up by index.
 */
using System;
using System.Collections.Generic;

// Grasshopper Libraries
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

// Rhino Libraries
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Point._2_Point
{
    public class CurveCoilPoints : GH_Component
    {
        #region Constructor
        public CurveCoilPoints()
            : base("Curve Coil Points", "CrvCoilPts", "Create a series of points which coil along a curve.",  "Braravel", "Point")
        {
        }
        #endregion

        #region GH_Component Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create coil points along", GH_ParamAccess.item);
            // The default is 31 evenly spaced values from 0 to 1 in steps of about 1/30. That is
            // the same count as the default rotation list, so no padding is needed with the
            // defaults.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results {t} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000000, .033333, .066667, .100000, .133333, .166667, .200000, .233333, .266667, .300000, .333333, .366667, .400000, .433333, .466667, .500000, .533333, .566667, .600000, .633333, .666667, .700000, .733333, .766667, .800000, .833333, .866667, .900000, .933333, .966667, 1.00000 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // The interval is used as a coordinate pair, not as a range. T0 becomes the frame X
            // coordinate and T1 the frame Y coordinate, so the default (0,1) puts each point one
            // unit along the frame's Y axis.
            pManager.AddIntervalParameter("Offsets", "O", "A list of domain defined offset locations of the coil points in relation to the curve at every {t} division parameter " + Environment.NewLine + "(0.0 to 0.0 = on curve)", GH_ParamAccess.list, new List<Interval>() { new Interval(0.0, 1.0) });
            // The 31 default rotations climb by 50 degrees per division value. Each point
            // therefore turns 50 degrees further around the curve than the one before, which makes
            // the coil.
            pManager.AddNumberParameter("Rotations", "R", "A list of rotations of the coil points around the curve at every {t} division parameter, in degrees", GH_ParamAccess.list, new List<double>() { 0.0, 50.0, 100.0, 150.0, 200.0, 250.0, 300.0, 350.0, 400.0, 450.0, 500.0, 550.0,600.0, 650.0, 700.0, 750.0, 800.0, 850.0, 900.0, 950.0, 1000.0, 1050.0, 1100.0, 1150.0, 1200.0, 1250.0, 1300.0, 1350.0, 1400.0, 1450.0, 1500.0 });

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Coiled", "C", "Resulting curve coil points", GH_ParamAccess.list);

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
            List<double> ts = new List<double>();
            DA.GetDataList(1, ts);
            bool weight = new bool();
            DA.GetData(2, ref weight);
            List<Interval> ofs = new List<Interval>();
            DA.GetDataList(3, ofs);
            List<double> rs = new List<double>();
            DA.GetDataList(4, rs);

            // process script
            List<Point3d> whls = new List<Point3d>();

            // Offsets and rotations can only be padded upward to match t, never trimmed. If either
            // list is longer than t, an error is reported for each offending list and no output is
            // set.
            if (ts.Count < ofs.Count || ts.Count < rs.Count)
            {
                if (ts.Count < ofs.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more offset location domains than {t} curve division parameters.");
                }

                if (ts.Count < rs.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more rotation than {t} curve division parameters.");
                }
            }
            else
            {
                // trivial cases
                if (ts.Count == 1)
                {
                    // A single t value is paired with a leading 0.0, giving two points. This
                    // happens after the length checks, so a lone t with two offsets has already
                    // been rejected.
                    ts.Insert(0, 0.0);
                }

                // patch inputs to make equal
                if (ts.Count > ofs.Count)
                {
                    // This pads by copying the last offset. Example: 31 t values and 1 offset give
                    // dif = 30, so 30 copies of that offset are appended.
                    int dif = (Math.Abs(ts.Count - ofs.Count));
                    for (int i = 0; i < dif; i++)
                    {
                        ofs.Add(ofs[(ofs.Count - 1)]);
                    }
                }

                if (ts.Count > rs.Count)
                {
                    int dif = (Math.Abs(ts.Count - rs.Count));
                    for (int i = 0; i < dif; i++)
                    {
                        rs.Add(rs[(rs.Count - 1)]);
                    }
                }

                // reset curve domain 
                Interval dom = new Interval(0, 1);
                // This reparameterizes the input curve to 0–1. The weighted branch depends on it,
                // because there t values are used directly as curve parameters, so 0.5 is the
                // domain midpoint and not the length midpoint.
                Crv.Domain = dom;

                // convert ts
                // convert division dimension  from length to parameter
                List<double> convTs = new List<double>();
                for (int i = 0; i < ts.Count; i++)
                {
                    // Weighted input skips the length conversion. The spacing then follows the
                    // curve's parameterization instead of its arc length.
                    if(weight)
                    {
                        convTs.Add(ts[i]);
                    }
                    else
                    {
                        double convT = 0.0;
                        List<double> vs = new List<double>();
                        // Each value is converted as part of a two-item ascending list and only
                        // its own result is kept. A 0.0 is paired with 1.0 and read back at index
                        // 0; any other value is paired with 0.0 and read back at index 1.
                        if (ts[i] == 0.0)
                        {
                            vs.Add(ts[i]);
                            vs.Add(1.0);
                            double[] convTe = Crv.NormalizedLengthParameters(vs.ToArray(), DocumentTolerance());
                            convT = convTe[0];
                        }
                        else
                        {
                            vs.Add(0.0);
                            vs.Add(ts[i]);
                            double[] convTe = Crv.NormalizedLengthParameters(vs.ToArray(), DocumentTolerance());
                            convT = convTe[1];
                        }
                        convTs.Add(convT);
                    }
                    
                }

                // exectution
                // generate curve frames on curve at division parameters
                List<Plane> crvFrs = new List<Plane>();
                for (int i = 0; i < convTs.Count; i++)
                {
                    List<double> dub = new List<double>();
                    Plane crvFr = new Plane();
                    // The same pairing is used for frames: the wanted parameter goes in with 0.0
                    // or 1.0, and only the frame matching convTs[i] is kept.
                    if (convTs[i] == 0.0)
                    {
                        dub.Add(convTs[i]);
                        dub.Add(1.0);
                        Plane[] cfr = Crv.GetPerpendicularFrames(dub);
                        crvFr = cfr[0];
                    }
                    else
                    {
                        dub.Add(0.0);
                        dub.Add(convTs[i]);
                        Plane[] cfr = Crv.GetPerpendicularFrames(dub);
                        crvFr = cfr[1];
                    }
                    crvFrs.Add(crvFr);
                }

                // locate coil points
                for (int i = 0; i < crvFrs.Count; i++)
                {
                    Point3d whl = crvFrs[i].PointAt(ofs[i].T0, ofs[i].T1);
                    // This converts degrees to radians, for example 90 × π/180 ≈ 1.5708.
                    double nRot = Math.PI / 180 * rs[i];
                    // The frame Z axis is the curve direction at a perpendicular frame. Rotating
                    // about it around the frame origin swings the offset point around the curve
                    // while keeping its distance.
                    whl.Transform(Transform.Rotation(nRot, crvFrs[i].ZAxis, crvFrs[i].Origin));
                    whls.Add(whl);
                }

                // set output  
                DA.SetDataList(0, whls);

            }
        }
        #endregion

        #region GH_Component Properties
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Properties.Resources.PfCrvCoilPtsIcon; }
        }

        /// <summary>
        /// Gets the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        { get { return GH_Exposure.secondary; } }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d1577015-2f9e-4e14-8a64-007311b08e31"); }
        }
        #endregion
    }
}
