/*
 * Cuts a Brep with a plane, mirrors the part that is kept across a mirror plane and returns both
 * halves, which can be bridged and joined. SolveInstance builds a reach plane and an offset plane
 * from the mirror plane and trims the input at the reach plane. It then moves each kept piece by
 * the offset and mirrors the moved copy. If a reach or offset opens a gap and connection type 0 to
 * 3 is chosen, the edges of each piece on the offset plane are lofted through a scaled middle
 * curve to their mirror image. The results are then joined, or split again at the mirror plane so
 * that the original-side halves come first and the mirrored halves follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._5_Surface
{
    public class MirrorCutPolysurface : GH_Component
    {
        public MirrorCutPolysurface()
            : base("Mirror Cut Polysurface", "MirCutPsrf",
            "Cut a polysurface(Brep) with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side. Can also mirror cut surfaces.",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurface", "Ps", "Polysurface(Brep) or surface to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the polysurface(Brep) or surface cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the polysurface(Brep) or surface within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the polysurface(Brep) or surface from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut polysurface(Brep) or surface", GH_ParamAccess.item, true);
            // Keep only matters when the trim at the reach plane returns nothing, which means the
            // plane misses the Brep.
            pManager.AddBooleanParameter("Keep", "K", "Keep the polysurface(Brep) or surface and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Connection Type", "T",
                "Determines how the mirror cut polysurfaces(Breps) or surfaces are connected" + Environment.NewLine + Environment.NewLine +
                "0 = Straight" + Environment.NewLine +
                "1 = Uniform" + Environment.NewLine +
                "2 = Loose" + Environment.NewLine +
                "3 = Tight" + Environment.NewLine +
                "4 = None",
                GH_ParamAccess.item,
                0);
            // One is added to this value before use, and the sum becomes the in-plane scale of the
            // middle loft curve. The default -0.5 gives 0.5, which pinches the connection to half
            // size at the mirror plane. An input of 0 gives 1, so the middle curve keeps the size
            // of its ends.
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut polysurface(Brep) or surface connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, -0.5);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Mirror Cut", "M", "Resulting mirror cut polysurfaces(Breps) or surfaces", GH_ParamAccess.list);
            // The index is the output count divided by two, because the original-side pieces are
            // listed first and their mirrored partners after them.
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + 
                "To split the mirror cut polysurface(Brep) or surface set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the polysurface(Brep) or surface was intersected by the mirror cut, False if the polysurface(Brep) or surface was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            Rhino.Geometry.Brep ps = new Rhino.Geometry.Brep();
            Rhino.Geometry.Plane mp = new Rhino.Geometry.Plane();
            double r = 0;
            double o = 0;
            bool f = false;
            bool j = false;
            bool k = false;
            int ct = 0;
            double b = 0;

            DA.GetData<Rhino.Geometry.Brep>(0, ref ps);
            DA.GetData<Rhino.Geometry.Plane>(1, ref mp);
            DA.GetData<double>(2, ref r);
            DA.GetData<double>(3, ref o);
            DA.GetData<bool>(4, ref f);
            DA.GetData<bool>(5, ref j);
            DA.GetData<bool>(6, ref k);
            DA.GetData<int>(7, ref ct);
            DA.GetData<double>(8, ref b);

            // Values outside 0 to 4 fall back to Straight with a warning. Because of this,
            // loftTypes[ct] later only ever sees 0 to 3, and the value 4 is handled by its own
            // branch.
            if (ct < 0 || ct > 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid connection type values are 0,1,2,3,4. Straight connection type will be used because the current connection value is not in this range.");
                ct = 0;
            }

            //Process

            List<Brep> mirCut = new List<Brep>();

            // The distances are negated and the plane is flipped, and the two changes cancel in
            // every translation below. Take N as the original normal, r = 2 and o = 1: the flipped
            // normal -N times -2 puts the reach plane at 2N from the mirror plane, and the offset
            // plane lands at 3N.
            r = -r;
            o = -o;
            mp.Flip();
            
            // Adding one turns the bulge into a scale factor. An input of -1 would give 0 and
            // shrink the middle curve to a single point, so a small negative factor is used
            // instead.
            b++;

            if (b == 0)
            {
                b = -0.001;
            }

            // With Flip set, this second flip restores the original normal. Reach, offset and the
            // kept side then all move to the other side of the mirror plane.
            if (f == true)
            {
                mp.Flip();
            }

            Plane reachPlane = new Plane(mp);
            if (r != 0.0)
            {
                reachPlane.Transform(Transform.Translation(mp.ZAxis * r));
            }

            // The offset plane starts from the reach plane, so a nonzero offset is measured from
            // the reach plane and not from the mirror plane.
            Plane offsetPlane = new Plane(reachPlane);
            if (o != 0)
            {
                offsetPlane.Transform(Transform.Translation(mp.ZAxis * o));
            }

            bool intersected = false;


            // Trim keeps the part of the Brep on the side opposite the reach plane's normal, which
            // is the side beyond the reach away from the mirror plane. It returns an empty array
            // when the plane does not cut the Brep.
            Brep[] sideTrimmed = ps.Trim(reachPlane, GH_Component.DocumentTolerance());

            if (sideTrimmed.Length == 0)
            {
                intersected = false;

                // With Keep set, the whole Brep is moved by the offset alone (the reach does not
                // apply here) and mirrored, whichever side of the reach plane it lies on.
                if (k == true)
                {
                    Brep offB = ps.DuplicateBrep();
                    offB.Transform(Transform.Translation(mp.ZAxis * o));
                    mirCut.Add(offB);
                    Brep mirOffB = offB.DuplicateBrep();
                    mirOffB.Transform(Transform.Mirror(mp));
                    if (mirOffB.IsSolid == false)
                    { 
                        mirOffB.Flip(); 
                    }
                    mirCut.Add(mirOffB);
                }
                else
                {
                    // The side is judged from the first vertex only. Since the Brep is not cut, a
                    // signed distance of zero or less puts the whole Brep on the kept side.
                    // Otherwise a single null entry is output, which gives a split index of 0.
                    Point3d pPointL = ps.Vertices[0].Location;
                    double distL = reachPlane.DistanceTo(pPointL);
                    if (distL <= 0)
                    {
                        Brep offB = ps.DuplicateBrep();
                        offB.Transform(Transform.Translation(mp.ZAxis * o));
                        mirCut.Add(offB);
                        Brep mirOffB = offB.DuplicateBrep();
                        mirOffB.Transform(Transform.Mirror(mp));
                        if (mirOffB.IsSolid == false)
                        { 
                            mirOffB.Flip(); 
                        }
                        mirCut.Add(mirOffB);
                    }
                    else
                    {
                        mirCut.Add(null);
                    }
                }
                
            }
            else
            {
                intersected = true;
                List<Brep> offSideTrimmed = new List<Brep>();
                List<Brep> mirOffSideTrimmed = new List<Brep>();
                
                // Each kept piece is moved o further from the mirror plane and then mirrored. Both
                // lists grow together, so piece i always pairs with mirror i.
                for (int i = 0; i < sideTrimmed.Length; i++)
                {
                    Brep offB = sideTrimmed[i].DuplicateBrep();
                    offB.Transform(Transform.Translation(mp.ZAxis * o));
                    offSideTrimmed.Add(offB);
                    Brep mirOffB = offB.DuplicateBrep();
                    mirOffB.Transform(Transform.Mirror(mp));
                    // Mirrored copies that are open are flipped, and solid ones are kept as the
                    // transform leaves them; the same rule holds in every branch.
                    if (mirOffB.IsSolid == false)
                    { 
                        mirOffB.Flip(); 
                    }
                    mirOffSideTrimmed.Add(mirOffB);
                }

                // Here && binds tighter than ||. This path is taken when reach and offset are both
                // zero, so the pieces meet at the mirror plane, or when connection type 4 (None)
                // is chosen.
                if (r == 0 && o == 0 || ct == 4)
                {
                    if (j == false)
                    {
                        mirCut.AddRange(offSideTrimmed);
                        mirCut.AddRange(mirOffSideTrimmed);
                    }
                    else
                    {
                        // Each piece is joined only with its own mirror. JoinBreps can return more
                        // than one Brep when the two do not meet within tolerance.
                        for (int i = 0; i < offSideTrimmed.Count; i++)
                        {
                            List<Brep> joinBreps = new List<Brep>() {offSideTrimmed[i], mirOffSideTrimmed[i]};
                            Brep[] joined = Brep.JoinBreps(joinBreps, GH_Component.DocumentTolerance());
                            mirCut.AddRange(joined);
                        }
                        
                    }
                }
                else 
                {
                    List<Brep> offConBreps = new List<Brep>();
                    // The list follows the order of connection types 0 to 3, so loftTypes[ct]
                    // picks the chosen loft type; ct cannot be 4 on this path.
                    List<LoftType> loftTypes = new List<LoftType>();
                    loftTypes.Add(LoftType.Straight);
                    loftTypes.Add(LoftType.Uniform);
                    loftTypes.Add(LoftType.Loose);
                    loftTypes.Add(LoftType.Tight);
                    for (int i = 0; i < offSideTrimmed.Count; i++)
                    {
                        List<Brep> offConListBreps = new List<Brep>();
                        Brep offSideTrimB = offSideTrimmed[i].DuplicateBrep();
                        offConListBreps.Add(offSideTrimB);
                        Brep mirOffSideTrimB = mirOffSideTrimmed[i].DuplicateBrep();
                        offConListBreps.Add(mirOffSideTrimB);
                        // A solid input uses every naked edge of the trimmed piece. An open input
                        // uses only edges whose midpoint lies on the offset plane within document
                        // tolerance, which are the moved cut edges; this drops the open borders
                        // the input already had.
                        Curve[] osbECs = offSideTrimB.DuplicateNakedEdgeCurves(true, true);
                        List<Curve> osbTECs = new List<Curve>();

                        if (ps.IsSolid == true)
                        {
                            osbTECs.AddRange(osbECs);
                        }
                        else
                        {
                            for (int e = 0; e < osbECs.Length; e++)
                            {
                                double dist = offsetPlane.DistanceTo(osbECs[e].PointAtNormalizedLength(0.5));
                                if (dist <= GH_Component.DocumentTolerance() && dist >= -GH_Component.DocumentTolerance())
                                {
                                    osbTECs.Add(osbECs[e]);
                                }
                            }
                        }

                        // Each joined curve is lofted on its own, so a piece with several cut
                        // loops gets one bridge for each loop.
                        Curve[] jTopCurves = Curve.JoinCurves(osbTECs);
                        for (int c = 0; c < jTopCurves.Length; c++)
                        {
                            Curve uppCurve = jTopCurves[c].DuplicateCurve();
                            Curve lowCurve = jTopCurves[c].DuplicateCurve();
                            // The offset plane's normal is the flipped mirror normal, so moving by
                            // -(o + r) along it reaches the mirror plane, and twice that reaches
                            // the mirror image. With r = 2 and o = 1 (stored as -2 and -1), the
                            // top curve sits at 3N, the middle at 0 and the bottom at -3N.
                            lowCurve.Transform(Transform.Translation(offsetPlane.ZAxis * -(o + r)* 2.0));
                            Curve midCurve = jTopCurves[c].DuplicateCurve();
                            midCurve.Transform(Transform.Translation(offsetPlane.ZAxis * -(o + r)));
                            // The division points are averaged to get an approximate centre.
                            // Scaling about a plane through that centre, parallel to the mirror
                            // plane, changes the curve's size by b while keeping it on the mirror
                            // plane, since the factor along the normal is 1.
                            Point3d[] curveMidPoints = new Point3d[11];
                            midCurve.DivideByCount(10, true, out curveMidPoints);
                            Point3d curveCenter = new Point3d(0, 0, 0);
                            for (int p = 0; p < curveMidPoints.Length; p++)
                            {
                                curveCenter += curveMidPoints[p];
                            }
                            curveCenter /= curveMidPoints.Length;
                            Plane scalePlane = new Plane(curveCenter, mp.XAxis, mp.YAxis);
                            midCurve.Transform(Transform.Scale(scalePlane, b, b, 1.0));
                            List<Curve> loftCurves = new List<Curve>() {uppCurve, midCurve, lowCurve};
                            // The top, middle and bottom curves are lofted, unclosed, with the
                            // chosen loft type. The resulting surfaces are joined with the piece
                            // and its mirror below.
                            Brep[] osbToMosbLoft = Brep.CreateFromLoft(loftCurves, Point3d.Unset, Point3d.Unset, loftTypes[ct], false);
                            offConListBreps.AddRange(osbToMosbLoft);
                        }
                        // Faces of the joined Breps that have kinks, such as the creases of a
                        // Straight loft, are split into separate faces.
                        Brep[] conBreps = Brep.JoinBreps(offConListBreps, GH_Component.DocumentTolerance());
                        for (int cb = 0; cb < conBreps.Length; cb++)
                        {
                            conBreps[cb].Faces.SplitKinkyFaces();
                        }
                        offConBreps.AddRange(conBreps);
                    }

                    // Without Join, each connected Brep is cut at the mirror plane. Trimming with
                    // mp keeps the original side and trimming with its flipped copy keeps the
                    // mirrored side. Each side is then joined and only the first joined result is
                    // kept, so every connected Brep adds one half to each list.
                    if (j == false)
                    {
                        offSideTrimmed.Clear();
                        mirOffSideTrimmed.Clear();
                        for (int i = 0; i < offConBreps.Count; i++)
                        {
                            List<Brep> splitOff_Base = new List<Brep>();
                            List<Brep> splitMirOff_Base = new List<Brep>();
                            Plane mpFlip = new Plane(mp);
                            mpFlip.Flip();
                            Brep[] osb_oCt_Parts_RP = offConBreps[i].Trim(mp, GH_Component.DocumentTolerance());
                            Brep[] mosb_moCt_Parts_RP = offConBreps[i].Trim(mpFlip, GH_Component.DocumentTolerance());
                            splitOff_Base.AddRange(osb_oCt_Parts_RP);
                            splitMirOff_Base.AddRange(mosb_moCt_Parts_RP);
                            Brep[] offOutCon = Brep.JoinBreps(splitOff_Base, GH_Component.DocumentTolerance());
                            Brep[] offMirOutCon = Brep.JoinBreps(splitMirOff_Base, GH_Component.DocumentTolerance());
                            offSideTrimmed.Add(offOutCon[0]);
                            mirOffSideTrimmed.Add(offMirOutCon[0]);
                        }
                        mirCut.AddRange(offSideTrimmed);
                        mirCut.AddRange(mirOffSideTrimmed);
                    }
                    else
                    {
                        mirCut.AddRange(offConBreps);
                    }
                }
            }

            // Integer division gives, for example, index 2 for two pieces and two mirrors. Joined
            // output gets no index.
            int? splitIndex = mirCut.Count / 2;
            if (j == true)
            {
                splitIndex = null;
            }

            //Output
            DA.SetDataList(0, mirCut);
            DA.SetData(1, splitIndex);
            DA.SetData(2, reachPlane);
            DA.SetData(3, offsetPlane);
            DA.SetData(4, intersected);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMirCutPsrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4ba2ddea-7da9-4e0a-8092-ee7af2a94830"); }
        }
    }
}
