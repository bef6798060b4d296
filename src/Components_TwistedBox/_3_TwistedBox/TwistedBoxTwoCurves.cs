using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Create Twisted Box (two curves) component. Creates a layered array of twisted boxes from two curves, a thickness, and division parameters.
    /// </summary>
    public class TwistedBoxTwoCurves : GH_Component
    {
        /// <summary>
        /// Default constructor method. Sets the name, description, category and sub category of the component shown in Grasshopper.
        /// </summary>
        public TwistedBoxTwoCurves() : base("Twisted Box Two Curves", "TBox2Crvs", "Create a layered array of connected twisted boxes between curves from a thickness and domain dividing parameters.", "Braravel", "Twisted Box") { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "Curve to create twisted box array from", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Curve to create twisted box array to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the curves", GH_ParamAccess.item, 2.0);

            // Parameter "u, v, and w" of the twist box are meaningful in overall design, as the twisted box become the functional element of the surface- it has directionality. 
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters between curves {u} domain ({u}0.0 = Curve A, {u}1.0 = Curve B)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along curve {v} domains ({v}0.0 = Curve starts, {v}1.0 = Curve ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain ({w}0.0 = Curves, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {v} distribution is weighted by the input curves curvatures", GH_ParamAccess.item, false);

            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box array between curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //create a curve a
            GH_Curve gH_CurveA = null;
            // Invalid or missing curves end the solve with no output and no message.
            if (!DA.GetData(0, ref gH_CurveA)) return;
            if (!gH_CurveA.IsValid) return;
            Curve crvA = null;
            gH_CurveA.CastTo <Curve>(out crvA);
            DA.GetData(0, ref crvA);

            //create a curve b
            GH_Curve gH_CurveB = null;
            if (!DA.GetData(1, ref gH_CurveB)) return;
            if (!gH_CurveB.IsValid) return;
            Curve crvB = null;
            gH_CurveB.CastTo<Curve>(out crvB);
            DA.GetData(1, ref crvB);

            //get thickness/offset from input
            double thickness = 0.0;
            DA.GetData(2, ref thickness);

            //get parameters u factors from input (points between a and b, spine domain)
            List<double> uParams = new List<double>();
            DA.GetDataList(3, uParams);
            //get parameters v factors from input (points along surface length domains)
            List<double> vParams = new List<double>();
            DA.GetDataList(4, vParams);
            //get parameters w factors from input (points between spine and boundry, normal directions)
            List<double> wParams = new List<double>();
            DA.GetDataList(5, wParams);

            //get weighted boolean input
            bool weighted = false;
            DA.GetData(6, ref weighted);

            //get optional refit integer input (0 = off)
            int refit = 0;
            DA.GetData(7, ref refit);

            //get optional point sample integer input (0 = off)
            int sample = 0;
            DA.GetData(8, ref sample);

            //create a list of curves from a and b
            List<Curve> crvs = new List<Curve>() { crvA, crvB };

            //checks the parameters lists are valid
            if (uParams.Count == 1)
            {
                // A single parameter gets 0 put in front of it, so that there is at least one
                // span. An empty list still gives zero cells and no boxes.
                uParams.Insert(0, 0.0);
            }
            if (vParams.Count == 1)
            {
                vParams.Insert(0, 0.0);
            }
            if (wParams.Count == 1)
            {
                wParams.Insert(0, 0.0);
            }

            //step counter used to open closed curves
            int step = 1;


            //point sample the incoming curves if the point sample option is active and the integer is valid
            if (sample > 0)
            {
                for (int i = 0; i < crvs.Count; i++)
                {
                    // The point count and the original degree are kept; a failed rebuild keeps the
                    // curve as it was. Sampling runs before
                    // refit, so with both options on, the sampled curve is what gets refit.
                    crvs[i] = crvs[i].Rebuild(sample, crvs[i].Degree, false) ?? crvs[i];
                }
            }

            //refit the incoming curves if the refit option is active and the integer is valid
            if (refit > 0)
            {
                for (int i = 0; i < crvs.Count; i++)
                {
                    crvs[i] = crvs[i].Fit(refit, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? crvs[i];
                }
            }

            //match curves to the first "c" (order determined by startpoint)
            for (int i = 0; i < crvs.Count; i++)
            {
                Curve newcrv;
                // For polycurves, each degree-2 segment is refit to degree 4 before rejoining. The
                // seam is moved back to the original start point and the original domain is
                // restored, so parameters still map to the same spots.
                if (crvs[i].DuplicateSegments().Length > 1)
                {
                    Point3d st = crvs[i].PointAtStart;
                    Interval interval = crvs[i].Domain;
                    Curve[] cs = crvs[i].DuplicateSegments();
                    for (int j = 0; j < cs.Length; j++)
                    {
                        if (cs[j].Degree == 2)
                        {
                            cs[j] = cs[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                        }
                    }
                    Curve[] curves = Curve.JoinCurves(cs);
                    double t;
                    curves[0].ClosestPoint(st, out t);
                    // This only changes a closed joined curve. On an open result it leaves the
                    // curve as is, and the domain is still reset.
                    curves[0].ChangeClosedCurveSeam(t);
                    curves[0].Domain = interval;
                    newcrv = curves[0];
                }
                else
                {
                    if (crvs[i].Degree == 2)
                    {
                        newcrv = crvs[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }
                    else
                    {
                        newcrv = crvs[i];
                    }
                }

                // Closed curves cannot be lofted into an open strip, so a sliver is trimmed off
                // both sides of the seam. The cut grows by one document tolerance on each pass.
                // The loop gives up after 999 passes, so a curve that never opens leaves the loop
                // still closed.
                while (newcrv.IsClosed)
                {
                    Point3d startPt = newcrv.PointAtLength(GH_Component.DocumentTolerance() * step);
                    Point3d endPt = newcrv.PointAtLength(newcrv.GetLength() - GH_Component.DocumentTolerance() * step);

                    double a;
                    newcrv.ClosestPoint(startPt, out a);
                    double b;
                    newcrv.ClosestPoint(endPt, out b);

                    Interval ti3 = new Interval(a, b);
                    ti3.MakeIncreasing();

                    newcrv = newcrv.Trim(ti3);

                    // step is shared across both curves and is not reset, so the second curve
                    // starts with a wider cut. It is used again below to size the closability
                    // tolerance.
                    step++;
                    if (step == 1000)
                    {
                        break;
                    }
                };
                crvs[i] = newcrv;

            }

            //create loft of input c's
            List<Curve> loft = new List<Curve>();

            // The loft takes only the two curves, so the surface spans Curve A to Curve B. If the
            // loft fails, breps is empty and indexing it throws.
            Brep[] breps = Brep.CreateFromLoft(crvs, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            Surface surf = breps[0].Surfaces[0];
            Interval u01 = new Interval(0.0, 1.0);
            // Both directions are normalised to 0..1, so u and v inputs map straight onto surface
            // parameters.
            surf.SetDomain(0, u01);
            surf.SetDomain(1, u01);

            //create a list of edit lists in order to adjust a's parameters to distribute them weighted  by the surfaces between a and b curvatures
            List<int> girder = new List<int>();
            List<double> valuesU = new List<double>();

            for (int i = 0; i < uParams.Count; i++)
            {
                //juggle the parameters between 0.0 and 1.0 (0, 1, 2)?
                int par = 0;
                double val1 = 0.0;
                // Each u value is split into a span index (girder) and a fraction within that
                // span. With two curves there is only span 0, so values at or above 1 clamp to
                // fraction 1. For example, 0.25 gives span 0 and fraction 0.25.
                if (uParams[i] <= 0.0)
                {
                    par = 0;
                    val1 = 0.0;
                }
                else if (uParams[i] >= crvs.Count - 1)
                {
                    par = crvs.Count - 2;
                    val1 = 1.0;
                }
                else
                {
                    par = (int)Math.Floor(uParams[i]);
                    val1 = uParams[i] % 1;
                }
                girder.Add(par);
                valuesU.Add(val1);
            }

            //create a list of parameters on a
            List<double> domU = new List<double>();

            // domU holds the surface u parameter of each input curve. The ends are fixed at 0 and
            // 1. Inner curves, which only occur with more than two curves, take the most frequent
            // closest-point u over 100 samples.
            for (int i = 0; i < crvs.Count; i++)
            {
                if (i == 0)
                {
                    domU.Add(0.0);
                }
                else if (i == crvs.Count - 1)
                {
                    domU.Add(1.0);
                }
                else
                {
                    List<double> samp01 = new List<double>();
                    int count = 100;
                    Point3d[] ptsLengths = new Point3d[count];
                    double[] instLengths = crvs[i].DivideByCount(count - 1, true, out ptsLengths);
                    for (int j = 0; j < ptsLengths.Length; j++)
                    {
                        double ul = 0.0;
                        double vl = 0.0;
                        surf.ClosestPoint(ptsLengths[j], out ul, out vl);
                        samp01.Add(ul);
                    }
                    List<double> values = new List<double>();
                    List<int> count1 = new List<int>();

                    for (int k = 0; k < samp01.Count; k++)
                    {
                        Boolean hit = false;
                        for (int l = 0; l < values.Count; l++)
                        {
                            if (values[l] == samp01[k])
                            {
                                count1[l]++;
                                hit = true;
                                break;
                            }
                        }
                        if (!hit)
                        {
                            values.Add(samp01[k]);
                            count1.Add(1);
                        }
                    }

                    double[] val2 = values.ToArray();
                    int[] count2 = count1.ToArray();

                    // This sorts the distinct values by how often they occur, so the last entry is
                    // the most common one. Values are compared exactly, with no tolerance.
                    Array.Sort(count2, val2);

                    domU.Add(val2[val2.Length - 1]);
                }
            }

            for (int i = 0; i < uParams.Count; i++)
            {
                double num1 = girder[i];
                double num2 = girder[i] + 1;
                double val1 = domU[girder[i]];
                double val2 = domU[girder[i] + 1];
                // This is linear remapping from span index space into surface u. With two curves,
                // domU is {0,1}, so u is unchanged: 0.25 stays 0.25.
                uParams[i] = val1 + (uParams[i] - num1) * ((val2 - val1) / (num2 - num1));

                double par = surf.Domain(0).ParameterAt(uParams[i]);

                // The isocurve is taken at fixed u and runs along v, which is the direction from
                // curve start to curve end.
                Curve newU1 = surf.IsoCurve(1, par);
                loft.Add(newU1);
            }

            //since distribution can change the chances of curve surface edge parallel divistions, elongate them slightly if that's the case
            for (int i = 0; i < uParams.Count; i++)
            {
                // The tolerance is twice the total trim width. A u isocurve whose ends fall within
                // that gap of each other is snapped shut at its start point, which closes the
                // sliver left by trimming the seam.
                if (loft[i].IsClosable(GH_Component.DocumentTolerance() * (step * 2)))
                {
                    loft[i].SetEndPoint(loft[i].PointAtLength(0.0));
                }
            }

            List<Polyline> ptA = new List<Polyline>();
            List<Polyline> ptB = new List<Polyline>();
            for (int i = 0; i < uParams.Count; i++)
            {
                Polyline polA = new Polyline();
                Polyline polB = new Polyline();
                // The domain is reset to 0..1 so that the weighted mode can pass v values straight
                // to PointAt.
                loft[i].Domain = u01;

                for (int j = 0; j < vParams.Count; j++)
                {
                    Point3d pt1 = new Point3d();
                    Point3d pt2 = new Point3d();
                    if (weighted)
                    {
                        // In weighted mode, v is read as a curve parameter, so points crowd where
                        // the control points crowd. Otherwise, v is a fraction of arc length and
                        // spacing is even.
                        pt1 = loft[i].PointAt(vParams[j]);
                    }
                    else
                    {
                        pt1 = loft[i].PointAtNormalizedLength(vParams[j]);
                    }


                    double uNorm = 0.0;
                    double vNorm = 0.0;
                    surf.ClosestPoint(pt1, out uNorm, out vNorm);
                    // The offset goes along the surface normal at the nearest surface point,
                    // scaled by thickness. A negative thickness flips the side, and zero puts
                    // every layer on the surface.
                    Vector3d nVec = surf.NormalAt(uNorm, vNorm) * thickness;
                    pt2 = pt1 + nVec;

                    polA.Add(pt1);
                    polB.Add(pt2);
                }

                ptA.Add(polA);
                ptB.Add(polB);
            }

            //split the center points used for constructing the boxes
            List<Point3d> ctrs1 = new List<Point3d>(); // u to v to w order
            List<Point3d> ctrs2 = new List<Point3d>();
            // These loops run over the v index 0..count-2, which is the lower v corner of each
            // cell. The following groups shift by one in u and/or v to reach the other corners of
            // the quad.
            for (int i = 0; i < uParams.Count - 1; i++)
            {
                for (int j = 0; j < vParams.Count - 1; j++)
                {
                    ctrs1.Add(ptA[i].PointAt(j));
                    ctrs2.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w topless
            List<Point3d> topless = new List<Point3d>();
            // Loop order keeps w outermost and the u,v cell innermost, so index = wCell *
            // (uCells*vCells) + uCell*vCells + vCell. All eight corner lists build in this layout,
            // so any change must be made in every one of them.
            for (int i = 0; i < wParams.Count - 1; i++)
            {
                for (int j = 0; j < ctrs1.Count; j++)
                {
                    // The point is a straight blend from the surface point to the offset point.
                    // w=0 is on the surface and w=1 is the full thickness away.
                    Vector3d nVec = (ctrs2[j] - ctrs1[j]) * wParams[i];
                    Point3d pt = ctrs1[j] + nVec;
                    topless.Add(pt);
                }
            }

            //create center points for q buttomless
            List<Point3d> ctrs3 = new List<Point3d>(); // u to v to w order across u
            List<Point3d> ctrs4 = new List<Point3d>();
            for (int i = 0; i < uParams.Count - 1; i++)
            {
                for (int j = 1; j < vParams.Count; j++)
                {
                    ctrs3.Add(ptA[i].PointAt(j));
                    ctrs4.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w bottomless
            List<Point3d> bottomless = new List<Point3d>();
            for (int i = 0; i < wParams.Count - 1; i++)
            {
                for (int j = 0; j < ctrs3.Count; j++)
                {
                    Vector3d nVec = (ctrs4[j] - ctrs3[j]) * wParams[i];
                    Point3d pt = ctrs3[j] + nVec;
                    bottomless.Add(pt);
                }
            }

            //create center points for n inside-less
            List<Point3d> ctrs5 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs6 = new List<Point3d>();
            for (int i = 1; i < uParams.Count; i++)
            {
                for (int j = 1; j < vParams.Count; j++)
                {
                    ctrs5.Add(ptA[i].PointAt(j));
                    ctrs6.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w inside-less
            List<Point3d> inless = new List<Point3d>();
            for (int i = 0; i < wParams.Count - 1; i++)
            {
                for (int j = 0; j < ctrs5.Count; j++)
                {
                    Vector3d nVec = (ctrs6[j] - ctrs5[j]) * wParams[i];
                    Point3d pt = ctrs5[j] + nVec;
                    inless.Add(pt);
                }
            }

            //create center points for n outside-less
            List<Point3d> ctrs7 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs8 = new List<Point3d>();
            for (int i = 1; i < uParams.Count; i++)
            {
                for (int j = 0; j < vParams.Count - 1; j++)
                {
                    ctrs7.Add(ptA[i].PointAt(j));
                    ctrs8.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w outside-less
            List<Point3d> outless = new List<Point3d>();
            for (int i = 0; i < wParams.Count - 1; i++)
            {
                for (int j = 0; j < ctrs7.Count; j++)
                {
                    Vector3d nVec = (ctrs8[j] - ctrs7[j]) * wParams[i];
                    Point3d pt = ctrs7[j] + nVec;
                    outless.Add(pt);
                }
            }

            //create center points for t out-topless
            List<Point3d> ctrs9 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs10 = new List<Point3d>();
            for (int i = 0; i < uParams.Count - 1; i++)
            {
                for (int j = 0; j < vParams.Count - 1; j++)
                {
                    ctrs9.Add(ptA[i].PointAt(j));
                    ctrs10.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w outside-topless
            List<Point3d> outless2 = new List<Point3d>();
            // This starts at w index 1, so these corners sit on the upper layer of each w cell.
            // The lists that start at 0 give the lower layer.
            for (int i = 1; i < wParams.Count; i++)
            {
                for (int j = 0; j < ctrs9.Count; j++)
                {
                    Vector3d nVec = (ctrs10[j] - ctrs9[j]) * wParams[i];
                    Point3d pt = ctrs9[j] + nVec;
                    outless2.Add(pt);
                }
            }

            //create center points for t in-topless
            List<Point3d> ctrs11 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs12 = new List<Point3d>();
            for (int i = 0; i < uParams.Count - 1; i++)
            {
                for (int j = 1; j < vParams.Count; j++)
                {
                    ctrs11.Add(ptA[i].PointAt(j));
                    ctrs12.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w inside-topless
            List<Point3d> inless2 = new List<Point3d>();
            for (int i = 1; i < wParams.Count; i++)
            {
                for (int j = 0; j < ctrs11.Count; j++)
                {
                    Vector3d nVec = (ctrs12[j] - ctrs11[j]) * wParams[i];
                    Point3d pt = ctrs11[j] + nVec;
                    inless2.Add(pt);
                }
            }

            //create center points for t outtin-less
            List<Point3d> ctrs13 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs14 = new List<Point3d>();
            for (int i = 1; i < uParams.Count; i++)
            {
                for (int j = 1; j < vParams.Count; j++)
                {
                    ctrs13.Add(ptA[i].PointAt(j));
                    ctrs14.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w outtin-less
            List<Point3d> outtinless = new List<Point3d>();
            for (int i = 1; i < wParams.Count; i++)
            {
                for (int j = 0; j < ctrs13.Count; j++)
                {
                    Vector3d nVec = (ctrs14[j] - ctrs13[j]) * wParams[i];
                    Point3d pt = ctrs13[j] + nVec;
                    outtinless.Add(pt);
                }
            }

            //create center points for t oututout-out
            List<Point3d> ctrs15 = new List<Point3d>(); // u to v to w order across w
            List<Point3d> ctrs16 = new List<Point3d>();
            for (int i = 1; i < uParams.Count; i++)
            {
                for (int j = 0; j < vParams.Count - 1; j++)
                {
                    ctrs15.Add(ptA[i].PointAt(j));
                    ctrs16.Add(ptB[i].PointAt(j));
                }
            }
            //create center points for w oututout-out
            List<Point3d> oututout = new List<Point3d>();
            for (int i = 1; i < wParams.Count; i++)
            {
                for (int j = 0; j < ctrs15.Count; j++)
                {
                    Vector3d nVec = (ctrs16[j] - ctrs15[j]) * wParams[i];
                    Point3d pt = ctrs15[j] + nVec;
                    oututout.Add(pt);
                }
            }

            //create a brep twisted box from the points
            double boxCount = (uParams.Count - 1) * (vParams.Count - 1) * (wParams.Count - 1);
            List<GH_TwistedBox> boxes = new List<GH_TwistedBox>();
            for (int i = 0; i < boxCount; i++)
            {
                List<Point3d> pts = new List<Point3d>();

                // Corner order is fixed for the box constructor: the four base corners at w[i],
                // then the four at w[i+1]. Each base goes (u,v), (u+1,v), (u+1,v+1), (u,v+1). All
                // eight lists share one flat index, so the same i picks one cell from each.
                pts.Add(topless[i]);
                pts.Add(outless[i]);
                pts.Add(inless[i]);
                pts.Add(bottomless[i]);
                pts.Add(outless2[i]);
                pts.Add(oututout[i]);
                pts.Add(outtinless[i]);
                pts.Add(inless2[i]);

                GH_TwistedBox box = new GH_TwistedBox(pts);
                boxes.Add(box);
            };

            DA.SetDataList(0, boxes);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBox2CrvsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1E1A1C85-8B55-4085-9CA7-961C5626C83A"); }
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
    }
}
