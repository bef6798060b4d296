/*
 * Places points that alternate from one side of a curve to the other. The division values are
 * converted to curve parameters, with length-based or raw reading controlled by Weighted, and the
 * curve domain is reset to 0–1 first. A perpendicular frame is built at each parameter, the
 * matching offset interval positions a point in that frame, and the matching rotation in degrees
 * turns it about the tangent. Before placement, offsets are padded to the length of t and forced
 * positive at even indices and negative at odd ones. That alternation, together with a single
 * default rotation of 90 degrees for every point, produces the wave.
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
    public class CurveWavePoints : GH_Component
    {
        #region Constructor
        public CurveWavePoints()
            : base("Curve Wave Points", "CrvWavePts", "Create a series of points which wave along a curve.",  "Braravel", "Point")
        {
        }
        #endregion

        #region GH_Component Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create wave points along", GH_ParamAccess.item);
            // The default is 31 evenly spaced values from 0 to 1 in steps of about 1/30.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results {t} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000000, .033333, .066667, .100000, .133333, .166667, .200000, .233333, .266667, .300000, .333333, .366667, .400000, .433333, .466667, .500000, .533333, .566667, .600000, .633333, .666667, .700000, .733333, .766667, .800000, .833333, .866667, .900000, .933333, .966667, 1.00000 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // The interval is a coordinate pair: T0 is the frame X coordinate and T1 the frame Y
            // coordinate. With the default (0,1), the alternating signs below give (0,1) and
            // (0,-1) in turn.
            pManager.AddIntervalParameter("Offsets", "O", "A list of domain defined offset locations of the wave points in relation to the curve at every {t} division parameter " + Environment.NewLine + "(0.0 to 0.0 = on curve)", GH_ParamAccess.list, new List<Interval>() { new Interval(0.0, 1.0) });
            // A single 90 degree default is copied to every division value by the padding below,
            // so all points share one rotation. The wave comes only from the offset signs.
            pManager.AddNumberParameter("Rotations", "R", "A list of rotations of the wave points around the curve at every {t} division parameter, in degrees", GH_ParamAccess.list, new List<double>() { 90.0 });

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Waved", "W", "Resulting curve wave points", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // declare variables
            GH_Curve crv = null;
            Curve Crv = null;
            if (!DA.GetData(0, ref crv)) { return; }
            // With no curve or an invalid one, the method returns before any output is set.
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
            
            // Offsets and rotations can only be padded, never trimmed. If either is longer than t,
            // an error is reported for each and no output is set.
            if(ts.Count < ofs.Count || ts.Count < rs.Count)
            {
                if(ts.Count < ofs.Count)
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
                    // A single t value gets a leading 0.0, giving two points that already
                    // alternate sides.
                    ts.Insert(0, 0.0);
                }

                // patch inputs to make equal
                if (ts.Count > ofs.Count)
                {
                    // This pads by repeating the last offset. Example: 31 t values and 1 offset
                    // give 30 appended copies, which the loop below then flips by index.
                    int dif = (Math.Abs(ts.Count - ofs.Count));
                    for(int i = 0; i < dif; i++)
                    {
                        ofs.Add(ofs[(ofs.Count - 1)]);
                    }
                }

                if (ts.Count > rs.Count)
                {
                    int dif = (Math.Abs(ts.Count - rs.Count));
                    for(int i = 0; i < dif; i++)
                    {
                        rs.Add(rs[(rs.Count - 1)]);
                    }
                }

                // patch input offset domains to alternate between negative and postive
                for(int i = 0; i < ofs.Count; i++)
                {
                    // The sign of each interval's coordinates is set by index parity, so any signs
                    // in the input are ignored. Example: an input of (-2,3) becomes (2,3) at index
                    // 0 and (-2,-3) at index 1.
                    if(i % 2 == 0)
                    {
                        ofs[i] = new Interval(Math.Abs(ofs[i].T0), Math.Abs(ofs[i].T1));
                    }
                    else
                    {
                        ofs[i] = new Interval(-Math.Abs(ofs[i].T0), -Math.Abs(ofs[i].T1));
                    }
                }

                // reset curve domain 
                Interval dom = new Interval(0, 1);
                // This reparameterizes the input curve to 0–1, so weighted t values map straight
                // onto the domain.
                Crv.Domain = dom;

                // convert ts
                // convert division dimension  from length to parameter
                List<double> convTs = new List<double>();
                for (int i = 0; i < ts.Count; i++)
                {
                    if(weight)
                    {
                        convTs.Add(ts[i]);
                    }
                    else
                    {
                        double convT = 0.0;
                        List<double> vs = new List<double>();
                        // The value is converted within an ascending pair with 0.0 or 1.0, and the
                        // entry matching ts[i] is read back.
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
                    // Frames use the same pairing. Only the frame at convTs[i] is kept.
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

                // locate wave points
                for (int i = 0; i < crvFrs.Count; i++)
                {
                    Point3d whl = crvFrs[i].PointAt(ofs[i].T0, ofs[i].T1);
                    // This converts degrees to radians, for example the default 90 gives π/2 ≈
                    // 1.5708.
                    double nRot = Math.PI / 180 * rs[i];
                    // The rotation turns about the frame Z axis, which is the curve direction,
                    // around the point on the curve. Alternating offsets therefore stay on
                    // opposite sides after rotation.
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
            { return Properties.Resources.PfCrvWavePtsIcon; }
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
            get { return new Guid("b1ed6e64-5e44-47e5-90e7-a2e252a0309c"); }
        }
        #endregion
    }
}
