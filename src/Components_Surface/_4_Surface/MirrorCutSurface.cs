/*
 * A Grasshopper component that trims a surface with a plane parallel to a mirror plane, moves the
 * kept part away from that plane and mirrors it. It then either joins the two halves directly or
 * bridges the gap between them with lofted, blended or edge surfaces. SolveInstance does all the
 * work in one pass. It derives the reach and offset planes from the mirror plane, trims, and
 * builds index-aligned lists of moved pieces and their mirror images. It then picks a path based
 * on whether the trim cut anything, whether reach or offset is non-zero, and the connection type.
 * It outputs the result breps, a split index for separating the halves when Join is false, the two
 * derived planes and whether the trim intersected.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class MirrorCutSurface : GH_Component
    {
        #region Name and Ribbon Layout

        public MirrorCutSurface()
            : base("Mirror Cut Surface", "MirCutSrf", "Cut a surface with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side (for trimmed surfaces use Mirror Cut Polysurface).", "Braravel", "Surface")
        {
        }

        #endregion Name and Ribbon Layout

        #region Input and output

        /// <summary>
        /// Registration order fixes the indices that SolveInstance reads, from 0 for the surface
        /// through 8 for the bulge.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the surface cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the surface within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the surface from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut surfaces", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Keep", "K", "Keep the surface and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Connection Type", "T", "Determines how the mirror cut surfaces are connected" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine + "1 = Tangency" + Environment.NewLine + "2 = Curvature" + Environment.NewLine + "3 = None",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut surface connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// Registration order fixes the output indices 0 to 4 written at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Mirror Cut", "M", "Resulting mirror cut surfaces", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut surface set at the mirror use this as the index input on Grasshopper's Split List component." , GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the surface was intersected by the mirror cut, False if the surface was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        #endregion Input and output

        #region Processing

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Check Input
            GH_Surface ghSrf = new GH_Surface();
            // Ends the solve without setting any output when input 0 is missing or invalid.
            if (!DA.GetData(0, ref ghSrf)) return; if (!ghSrf.IsValid) { return; }
            Surface srf = null;
            ghSrf.CastTo(out srf);

            // Reads input 0 a second time, now directly as a Surface, over the value the cast
            // above already put in srf.
            DA.GetData(0, ref srf);
            Plane mirPlane = new Plane();
            DA.GetData(1, ref mirPlane);
            double reach = 0.0;
            DA.GetData(2, ref reach);
            double offset = 0.0;
            DA.GetData(3, ref offset);
            bool flip = false;
            DA.GetData(4, ref flip);
            bool join = false;
            DA.GetData(5, ref join);
            bool nonExist = false;
            DA.GetData(6, ref nonExist);
            int type = 0;
            DA.GetData(7, ref type);
            double bulge = 0.0;
            DA.GetData(8, ref bulge);

            //Run some checks
            if (type < 0 || type > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid connection type values are 0,1,2,3. Linear connection type will be used because the current connection value is not in this range.");
                type = 0;
            }

            // Only an exact zero is replaced, so the blend calls below get a small non-zero value;
            // negative bulges pass through unchanged.
            if (bulge == 0.0)
            {
                bulge = DocumentTolerance(); //because bulge must be > 0
            }

            //Main
            Brep origSrf = null;
            origSrf = srf.ToBrep();
            List<Brep> mirrorCutSrfs = new List<Brep>();

            // Both distances are negated because the mirror plane is flipped next, so a move along
            // the flipped Z axis by the negated value goes toward the side the given plane normal
            // points to. Example: a mirror plane at z=0 with normal +Z, Flip false, Reach 2 and
            // Offset 1 gives a mirror normal of -Z, a reach plane at z=2 and an offset plane at
            // z=3.
            reach = -reach;
            offset = -offset;

            // Flipped by default, and the Flip input flips it back, so Flip true leaves the plane
            // as given. Brep.Trim keeps the part behind the normal, so this orientation decides
            // which side of the surface survives.
            mirPlane.Flip();

            if (flip)
            {
                mirPlane.Flip();
            }

            Plane reachPlane = new Plane(mirPlane);

            if (reach != 0.0)
            {
                reachPlane.Transform(Transform.Translation(Vector3d.Multiply(mirPlane.ZAxis, reach)));
            }

            // Built from the reach plane rather than the mirror plane, so Offset adds to Reach.
            // This is where the cut edge sits once the kept pieces are moved by offset below.
            Plane offsetPlane = new Plane(reachPlane);
            if (offset != 0.0)
            {
                offsetPlane.Transform(Transform.Translation(Vector3d.Multiply(mirPlane.ZAxis, offset)));
            }

            bool intersectCheck = false;

            // Keeps what lies opposite the reach plane normal; in the example above that is
            // everything at z of 2 or more. An empty array is treated as the plane not cutting the
            // surface.
            Brep[] mirrorCutSrfsNoFlip = origSrf.Trim(reachPlane, DocumentTolerance());

            if (mirrorCutSrfsNoFlip.Length == 0)
            {
                intersectCheck = false;
                if (nonExist)
                {
                    // With Keep set, the uncut surface is moved by offset and mirrored as a whole,
                    // whichever side of the plane it lies on.
                    Brep mirrCutSrf = origSrf.DuplicateBrep();
                    mirrCutSrf.Transform(Transform.Translation(Vector3d.Multiply(mirPlane.ZAxis, offset)));
                    mirrorCutSrfs.Add(mirrCutSrf);

                    Brep mirrSrfDup = mirrCutSrf.DuplicateBrep();
                    mirrSrfDup.Transform(Transform.Mirror(mirPlane));

                    // Open mirrored copies get their normals flipped; closed solids are left as
                    // they are.
                    if (!mirrSrfDup.IsSolid) { mirrSrfDup.Flip(); }

                    mirrorCutSrfs.Add(mirrSrfDup);
                }
                else
                {
                    // An uncut surface lies wholly on one side, so one vertex decides which. A
                    // signed distance of zero or less puts it behind the reach plane normal, on
                    // the kept side, and it is moved and mirrored whole. Otherwise the output list
                    // gets a single null.
                    Point3d origSrfVertex = origSrf.Vertices[0].Location;
                    double distToPlane = reachPlane.DistanceTo(origSrfVertex);

                    if (distToPlane <= 0.0)
                    {
                        Brep mirrCutSrf = origSrf.DuplicateBrep();
                        mirrCutSrf.Transform(Transform.Translation(Vector3d.Multiply(mirPlane.ZAxis, offset)));
                        mirrorCutSrfs.Add(mirrCutSrf);

                        Brep mirrSrfDup = mirrCutSrf.DuplicateBrep();
                        mirrSrfDup.Transform(Transform.Mirror(mirPlane));

                        if (!mirrSrfDup.IsSolid) { mirrSrfDup.Flip(); }

                        mirrorCutSrfs.Add(mirrSrfDup);
                    }
                    else
                    {
                        mirrorCutSrfs.Add(null);
                    }
                }
            }
            else
            {
                intersectCheck = true;
                List<Brep> mirrorCutSrfsNoFlipPureDup = new List<Brep>();
                List<Brep> mirrorCutSrfsNoFlipPureMirrDup = new List<Brep>();

                for (int i = 0; i < mirrorCutSrfsNoFlip.Length; i++)
                {
                    // Each trimmed piece is moved by offset so its cut edge lands on offsetPlane,
                    // then mirrored across the mirror plane itself, not the reach plane. Piece i
                    // and mirror i stay at the same index in the two lists.
                    Brep mirrCutSrf = mirrorCutSrfsNoFlip[i].DuplicateBrep();
                    mirrCutSrf.Transform(Transform.Translation(Vector3d.Multiply(mirPlane.ZAxis, offset)));
                    mirrorCutSrfsNoFlipPureDup.Add(mirrCutSrf);

                    Brep mirrSrfDup = mirrCutSrf.DuplicateBrep();
                    mirrSrfDup.Transform(Transform.Mirror(mirPlane));

                    if (!mirrSrfDup.IsSolid) { mirrSrfDup.Flip(); }

                    mirrorCutSrfsNoFlipPureMirrDup.Add(mirrSrfDup);
                }

                // && binds tighter than ||, so this path runs when both distances are zero, or for
                // type 3 whatever the distances. With both zero the cut edge lies on the mirror
                // plane, so a piece and its mirror share that edge and need no bridge.
                if (offset == 0 && reach == 0 || type == 3)
                {
                    if (!join)
                    {
                        // All originals come first, then all mirrors, which is what lets the split
                        // index count/2 separate the halves.
                        mirrorCutSrfs.AddRange(mirrorCutSrfsNoFlipPureDup);
                        mirrorCutSrfs.AddRange(mirrorCutSrfsNoFlipPureMirrDup);
                    }
                    else
                    {
                        for (int i = 0; i < mirrorCutSrfsNoFlipPureDup.Count; i++)
                        {
                            List<Brep> srfsToJoin = new List<Brep>() { mirrorCutSrfsNoFlipPureDup[i], mirrorCutSrfsNoFlipPureMirrDup[i] };

                            // Piece i is joined only with its own mirror, so unconnected pieces
                            // stay separate results.
                            Brep[] joinedBrep = Brep.JoinBreps(srfsToJoin, DocumentTolerance());

                            mirrorCutSrfs.AddRange(joinedBrep);
                        }
                    }
                }
                else
                {
                    // Naked edges are sorted into cut edges lying on the offset plane (the reach
                    // lists) and all other edges (the rem lists). Each mirror list is filled in
                    // step with its source list.
                    List<Curve> reachCurves = new List<Curve>();
                    List<Curve> reachMirrCurves = new List<Curve>();
                    List<Curve> remCurves = new List<Curve>();
                    List<Curve> remMirrCurves = new List<Curve>();

                    for (int i = 0; i < mirrorCutSrfsNoFlip.Length; i++)
                    {
                        // One index j reads both arrays, so the pairing relies on the mirrored
                        // copy listing its naked edges in the same order as its source.
                        Curve[] mirrCutSrfNakedCrvs = mirrorCutSrfsNoFlipPureDup[i].DuplicateNakedEdgeCurves(true, true);
                        Curve[] mirrSrfMirrCutSrfDupNakedCrvs = mirrorCutSrfsNoFlipPureMirrDup[i].DuplicateNakedEdgeCurves(true, true);

                        for (int j = 0; j < mirrCutSrfNakedCrvs.Length; j++)
                        {
                            // An edge counts as a cut edge when its midpoint's signed distance to
                            // offsetPlane lies within plus or minus the document tolerance.
                            double crvDistToReach = offsetPlane.DistanceTo(mirrCutSrfNakedCrvs[j].PointAtNormalizedLength(0.5));

                            if (crvDistToReach <= DocumentTolerance() && crvDistToReach >= -DocumentTolerance())
                            {
                                reachCurves.Add(mirrCutSrfNakedCrvs[j]);
                                reachMirrCurves.Add(mirrSrfMirrCutSrfDupNakedCrvs[j]);
                            }
                            else
                            {
                                remCurves.Add(mirrCutSrfNakedCrvs[j]);
                                remMirrCurves.Add(mirrSrfMirrCutSrfDupNakedCrvs[j]);
                            }
                        }
                    }

                    List<Brep> connSrfs = new List<Brep>();

                    //Make the surfaces at the reach planes
                    if (type == 0) //Linear
                    {
                        //Create the reach surfaces
                        for (int i = 0; i < reachCurves.Count; i++)
                        {
                            // Reversed in place before lofting, since the loft follows each
                            // curve's direction; this also changes the curve held in
                            // reachMirrCurves.
                            reachMirrCurves[i].Reverse();
                            List<Curve> curvesToConn = new List<Curve>() { reachCurves[i], reachMirrCurves[i] };

                            Brep[] loftReachSrf = Brep.CreateFromLoft(curvesToConn, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                            // Only the first loft result of each pair is used.
                            connSrfs.Add(loftReachSrf[0]);
                        }

                        //Join everything together
                        List<Brep> joinReachBreps = new List<Brep>();
                        joinReachBreps.AddRange(mirrorCutSrfsNoFlipPureDup);
                        joinReachBreps.AddRange(mirrorCutSrfsNoFlipPureMirrDup);
                        joinReachBreps.AddRange(connSrfs);
                        // This linear path adds the joined result whatever the Join input is.
                        Brep[] joinedReachBreps = Brep.JoinBreps(joinReachBreps, DocumentTolerance());

                        mirrorCutSrfs.AddRange(joinedReachBreps);
                    }
                    else
                    {
                        //Create the reach surfaces
                        Curve[] remCurvesJoined = Curve.JoinCurves(remCurves);
                        // Joins the non-cut naked edges into chains on each side;
                        // remCurvesJoined[i] and remMirrCurvesJoined[i] are later used as a pair.
                        Curve[] remMirrCurvesJoined = Curve.JoinCurves(remMirrCurves);

                        List<Curve> circleReachCrvs = new List<Curve>();
                        List<Curve> circleReachMirrCrvs = new List<Curve>();

                        for (int i = 0; i < reachCurves.Count; i++)
                        {
                            if (reachCurves[i].IsClosed)
                            {
                                circleReachCrvs.Add(reachCurves[i]);
                                circleReachMirrCrvs.Add(reachMirrCurves[i]);

                                // Closed cut edges, such as holes through the surface, leave the
                                // reach lists. The index steps back after each removal so the
                                // element that shifts into position i is still checked.
                                reachCurves.RemoveAt(i);
                                reachMirrCurves.RemoveAt(i);
                                i--;
                            }
                        }

                        List<Brep> circleReachSrfs = new List<Brep>();
                        if (circleReachCrvs.Count > 0)
                        {
                            for (int i = 0; i < circleReachCrvs.Count; i++)
                            {
                                circleReachMirrCrvs[i].Reverse();
                                List<Curve> curvesToConn = new List<Curve>() { circleReachCrvs[i], circleReachMirrCrvs[i] };

                                Brep[] loftReachSrf = Brep.CreateFromLoft(curvesToConn, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                                circleReachSrfs.Add(loftReachSrf[0]);
                            }
                        }

                        if (reachCurves.Count > 0)
                        {
                            //Things that change based on bulge type
                            List<BlendContinuity> connTypes = new List<BlendContinuity>();
                            // The list index equals the connection type, so 1 picks Tangency and 2
                            // picks Curvature; types 0 and 3 never reach this point.
                            BlendContinuity connTypeLin = BlendContinuity.Position;
                            BlendContinuity connTypeTan = BlendContinuity.Tangency;
                            BlendContinuity connTypeCur = BlendContinuity.Curvature;
                            connTypes.Add(connTypeLin);
                            connTypes.Add(connTypeTan);
                            connTypes.Add(connTypeCur);
                            //...End Things that change based on bulge type

                            //Create the blend curves
                            List<Curve> midBlendCrvsNeg = new List<Curve>();
                            for (int i = 0; i < remCurvesJoined.Length; i++)
                            {
                                Curve crv1Neg = remCurvesJoined[i].DuplicateCurve();
                                Curve crv0Neg = remMirrCurvesJoined[i].DuplicateCurve();
                                // Two blends per chain pair, each with the same bulge at both
                                // ends: one from the end of the kept chain to the start of its
                                // mirror, and one the other way.
                                Curve midBlendCrvNeg = Curve.CreateBlendCurve(crv1Neg, crv0Neg, connTypes[type], bulge, bulge);
                                Curve midBlendCrvPos = Curve.CreateBlendCurve(crv0Neg, crv1Neg, connTypes[type], bulge, bulge);

                                midBlendCrvsNeg.Add(midBlendCrvNeg);
                                midBlendCrvsNeg.Add(midBlendCrvPos);
                            }

                            //Create the reach surfaces
                            List<Curve> edgeCrvsForConnSrfs = new List<Curve>();
                            edgeCrvsForConnSrfs.AddRange(reachCurves);
                            edgeCrvsForConnSrfs.AddRange(reachMirrCurves);
                            edgeCrvsForConnSrfs.AddRange(midBlendCrvsNeg);
                            // Cut edges, their mirrors and the blends are joined into boundaries.
                            // Each joined curve is split back into segments, and CreateEdgeSurface
                            // builds one patch from them, which takes two to four segments.
                            Curve[] edgeCrvsForConnSrfsJoin = Curve.JoinCurves(edgeCrvsForConnSrfs);

                            for (int i = 0; i < edgeCrvsForConnSrfsJoin.Length; i++)
                            {
                                Curve[] edgeCrvsForConnSrfsIndividual = edgeCrvsForConnSrfsJoin[i].DuplicateSegments();
                                Brep connSrf2 = Brep.CreateEdgeSurface(edgeCrvsForConnSrfsIndividual);
                                connSrfs.Add(connSrf2);
                            }
                        }

                        //Join everything together
                        List<Brep> joinReachBreps = new List<Brep>();
                        joinReachBreps.AddRange(mirrorCutSrfsNoFlipPureDup);
                        joinReachBreps.AddRange(mirrorCutSrfsNoFlipPureMirrDup);
                        if (connSrfs.Count > 0)
                        {
                            joinReachBreps.AddRange(connSrfs);
                        }
                        if (circleReachSrfs.Count > 0)
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "This cut creates holes in the surface which cannot be connected across the mirror with edge blending routines. Linear connection type was used to connect these holes. Also, try the Mirror Cut Polysurface component.");
                            joinReachBreps.AddRange(circleReachSrfs);
                        }

                        // Joins with a fixed tolerance of 1.0 model units, not the document
                        // tolerance used elsewhere.
                        Brep[] joinedReachBreps = Brep.JoinBreps(joinReachBreps, 1.0);

                        if (!join)
                        {
                            List<Brep> mirrorCutSrfsNoExist1 = new List<Brep>();
                            List<Brep> mirrorCutSrfsNoExist2 = new List<Brep>();
                            for (int i = 0; i < joinedReachBreps.Length; i++)
                            {
                                // With Join false, each joined result is cut at the mirror plane:
                                // trimming with mirPlane keeps one side and trimming with its
                                // flipped copy keeps the other. All first-side pieces are listed
                                // before all second-side pieces.
                                Plane mirNormPlaneFlipped = new Plane(mirPlane);
                                mirNormPlaneFlipped.Flip();

                                Brep[] tempSplits1 = joinedReachBreps[i].Trim(mirPlane, DocumentTolerance());
                                Brep[] tempSplits2 = joinedReachBreps[i].Trim(mirNormPlaneFlipped, DocumentTolerance());
                                mirrorCutSrfsNoExist1.AddRange(tempSplits1);
                                mirrorCutSrfsNoExist2.AddRange(tempSplits2);
                            }

                            mirrorCutSrfs.AddRange(mirrorCutSrfsNoExist1);
                            mirrorCutSrfs.AddRange(mirrorCutSrfsNoExist2);
                        }
                        else
                        {
                            mirrorCutSrfs.AddRange(joinedReachBreps);
                        }
                    }
                }
            }

            int? splitIndex = null;

            // Half the output count, rounded down by integer division; for example, 6 breps give 3
            // and a single null entry gives 0. It is replaced with null when Join is true.
            splitIndex = mirrorCutSrfs.Count / 2;

            if (join)
            {
                splitIndex = null;
            }

            DA.SetDataList(0, mirrorCutSrfs);
            DA.SetData(1, splitIndex);
            DA.SetData(2, reachPlane);
            DA.SetData(3, offsetPlane);
            DA.SetData(4, intersectCheck);
        }
        #endregion Processing

        #region (De)Serialization

        #endregion (De)Serialization

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMirCutSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the fourth group of its ribbon panel.
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e9b4add0-6ce4-4be5-a231-feb19209c9e8"); }
        }
    }
}
