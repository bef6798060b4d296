/*
 * Five Grasshopper components for surface editing, all hidden from the toolbar. They are a mirror
 * cut, which trims a surface at a plane, shifts and mirrors the kept pieces and ties the two
 * halves together; a plane trim for Breps; a face shrink that reports which faces changed; and a
 * direction swap. Each class declares its inputs and outputs in its Register methods and does all
 * of its work in SolveInstance. SolveInstance reads and writes parameters by position, so the
 * order of the Register calls must match the indices used there. The classes share no state, and
 * every solve starts from fresh local variables.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface            
{
    /// <summary>
    /// Trims a surface at a plane set off from the mirror plane by Reach, moves the kept pieces by
    /// Offset, and mirrors them across the mirror plane. The halves are then joined directly or
    /// bridged with lofts, blend curves and edge surfaces. Because Exposure is hidden, the
    /// component stays out of the toolbar, while its GUID still lets saved definitions load it.
    /// </summary>
    public class MirrorCutSurface_OBSOLETE : GH_Component
    {
        public MirrorCutSurface_OBSOLETE()
            : base("Mirror Cut Surface", "MirCutSrf", "Cut a surface with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.", "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the surface cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the surface within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the surface from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut surfaces", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Keep", "K", "Keep the surface and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            // Values outside 0 to 3 are replaced by 0 in SolveInstance, with a warning. Value 3
            // skips the bridging step entirely, the same as when Reach and Offset are both zero.
            pManager.AddIntegerParameter("Connection Type", "T", "Determines how the mirror cut surfaces are connected" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Tangency" + Environment.NewLine + "2 = Curvature" + Environment.NewLine + "3 = None", GH_ParamAccess.item, 0);
            // Only the blend curves used by connection types 1 and 2 read the bulge. A bulge of
            // zero is replaced by the document tolerance before use.
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut surface connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Mirror Cut", "M", "Resulting mirror cut surfaces", GH_ParamAccess.list);
            // Set to half the length of the Mirror Cut list, or null when Join is true. When not
            // joined, the list holds all pieces on the kept side first and all mirrored pieces
            // second, so this index splits the list at the mirror.
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut surface set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the surface was intersected by the mirror cut, False if the surface was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        /// <summary>
        /// Flow: read inputs, orient the mirror plane, derive the reach and offset planes, and trim
        /// at the reach plane. If nothing is cut, the surface is kept and mirrored whole or
        /// dropped. Otherwise each piece is offset, mirrored and, unless bridging is skipped,
        /// connected across the gap before the outputs are written.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //initialize variables
            GH_Surface inputGhSrf = null;
            // A missing or invalid surface ends the solve with no outputs set.
            if (!DA.GetData(0, ref inputGhSrf) || !inputGhSrf.IsValid) return;
            Surface surface = null;
            // The surface is first cast from the wrapped goo, then read again directly from input
            // 0 into the same variable.
            inputGhSrf.CastTo<Surface>(out surface);
            DA.GetData(0, ref surface);
            Plane mirrorPlane = new Plane();
            DA.GetData(1, ref mirrorPlane);
            double inputReach = 0;
            DA.GetData(2, ref inputReach);
            double inputOffset = 0;
            DA.GetData(3, ref inputOffset);
            bool flip = false;
            DA.GetData(4, ref flip);
            bool join = false;
            DA.GetData(5, ref join);
            bool keep = false;
            DA.GetData(6, ref keep);
            int inputConnectionsType = 0;
            DA.GetData(7, ref inputConnectionsType);
            double inputConnectionBulge = 0;
            DA.GetData(8, ref inputConnectionBulge);

            bool intersected = false;
            if (inputConnectionsType < 0 || inputConnectionsType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid connection type values are 0,1,2,3. Linear connection type will be used because the current connection value is not in this range.");
                inputConnectionsType = 0;
            }
            // Keeps the bulge passed to Curve.CreateBlendCurve non-zero. For example, a user bulge
            // of 0 becomes the document tolerance, such as 0.001.
            if (inputConnectionBulge == 0)
            {
                inputConnectionBulge = GH_Component.DocumentTolerance();
            }

            // Work is done on a Brep, because Trim, JoinBreps and naked-edge extraction are Brep
            // operations.
            Brep surfaceToBrep = surface.ToBrep();
            List<Brep> mirrorCutSurfaces = new List<Brep>();
            // Both distances are negated, so the planes and pieces move against the oriented
            // mirror normal as the inputs grow.
            inputReach = -inputReach;
            inputOffset = -inputOffset;

            // The mirror plane is always flipped once, and Flip reverses it back. Because Trim
            // discards one side of an oriented plane, the flip state decides which side of the cut
            // survives. The reach and offset planes copy this orientation.
            mirrorPlane.Flip();
            if (flip)
            {
                mirrorPlane.Flip();
            }

            // With Reach 2, Offset 1 and the negations above, the reach plane lies at signed
            // distance -2 along the oriented mirror normal. The offset plane lies at -3, and each
            // kept piece moves by -1, so its cut edges land on the offset plane.
            Plane reachPlane = new Plane(mirrorPlane);
            if (inputReach != 0)
                reachPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * inputReach));

            Plane offsetPlane = new Plane(reachPlane);
            if (inputOffset != 0)
                offsetPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * inputOffset));

            // An empty result means the reach plane did not cut the surface. The code then treats
            // the surface as lying wholly on one side.
            Brep[] surfaceToBreps = surfaceToBrep.Trim(reachPlane, GH_Component.DocumentTolerance());
            if (surfaceToBreps.Length == 0)                
            {
                // When Keep is true, the whole surface is offset and mirrored, whichever side of
                // the plane it lies on.
                intersected = false;
                if (keep)
                {
                    Brep keepB = surfaceToBrep.DuplicateBrep();
                    keepB.Transform(Transform.Translation(mirrorPlane.ZAxis * inputOffset));
                    mirrorCutSurfaces.Add(keepB);

                    Brep keepC = keepB.DuplicateBrep();
                    keepC.Transform(Transform.Mirror(mirrorPlane));
                    // Mirroring is a reflection and reverses orientation. Open results are flipped
                    // so their face direction is re-oriented, while closed solids are left as they
                    // are.
                    if (!keepC.IsSolid) { keepC.Flip(); }
                    mirrorCutSurfaces.Add(keepC);
                }
                else
                {
                    // One vertex stands for the whole uncut surface: a signed distance of zero or
                    // less puts it on the kept side of the reach plane. For example, a vertex at
                    // distance -0.5 keeps and mirrors the surface, while +0.5 drops it.
                    Point3d x = surfaceToBrep.Vertices[0].Location;
                    double distToPlane = reachPlane.DistanceTo(x);
                    if (distToPlane <= 0)
                    {
                        Brep keepB = surfaceToBrep.DuplicateBrep();
                        keepB.Transform(Transform.Translation(mirrorPlane.ZAxis * inputOffset));
                        mirrorCutSurfaces.Add(keepB);

                        Brep keepC = keepB.DuplicateBrep();
                        keepC.Transform(Transform.Mirror(mirrorPlane));
                        if (!keepC.IsSolid) { keepC.Flip(); }
                        mirrorCutSurfaces.Add(keepC);
                    }
                    else
                    {
                        // A dropped surface still yields one list entry, a null. The split index
                        // then comes out as 1 / 2 = 0.
                        mirrorCutSurfaces.Add(null);
                    }
                }
            }
            else
            {
                intersected = true;

                //Join and adapt mirrors
                List<Brep> mirrorCutSurfacesA = new List<Brep>();
                List<Brep> mirrorCutSurfacesARev = new List<Brep>();
                // Each trimmed piece and its mirror share an index in the two lists. The bridging
                // code below relies on this pairing.
                for (int b = 0; b < surfaceToBreps.Length; b++)
                {
                    Brep srfOffsetB = surfaceToBreps[b].DuplicateBrep();
                    srfOffsetB.Transform(Transform.Translation(mirrorPlane.ZAxis * inputOffset));
                    mirrorCutSurfacesA.Add(srfOffsetB);

                    Brep srfC = srfOffsetB.DuplicateBrep();
                    srfC.Transform(Transform.Mirror(mirrorPlane));
                    if (!srfC.IsSolid) { srfC.Flip(); }
                    mirrorCutSurfacesARev.Add(srfC);
                }

                // With no reach and no offset, each piece's cut edge lies on the mirror plane, so
                // a piece and its mirror meet without a gap. Type 3 skips bridging and returns the
                // pieces as they are.
                if ((inputReach == 0 && inputOffset == 0) || inputConnectionsType == 3)
                {
                    if (!join)
                    {
                        // The kept pieces are added first and the mirrored pieces second, which
                        // keeps Split Index valid.
                        mirrorCutSurfaces.AddRange(mirrorCutSurfacesA);
                        mirrorCutSurfaces.AddRange(mirrorCutSurfacesARev);
                    }
                    else
                    {
                        // Each piece is joined only with its own mirror, so each pair gives one or
                        // more joined Breps.
                        for (int b = 0; b < mirrorCutSurfacesA.Count; b++)
                        {
                            System.Collections.Generic.List<Brep> mirrorCutSurfacesJoin = new System.Collections.Generic.List<Brep>();
                            mirrorCutSurfacesJoin.Add(mirrorCutSurfacesA[b]);
                            mirrorCutSurfacesJoin.Add(mirrorCutSurfacesARev[b]);
                            Brep[] joinedSurfaces = Brep.JoinBreps(mirrorCutSurfacesJoin, GH_Component.DocumentTolerance());
                            mirrorCutSurfaces.AddRange(joinedSurfaces);
                        }
                    }
                }
                else
                {
                    // Naked edges are sorted by whether their midpoint lies on the offset plane
                    // within tolerance. AA holds the cut edges that the bridge must span, and AB
                    // holds the rest of the outer boundary. The mirrored edge at the same index
                    // goes into the matching Rev list.
                    List<Curve> curvesAA = new List<Curve>();
                    List<Curve> curvesARevA = new List<Curve>();
                    List<Curve> curvesAB = new List<Curve>();
                    List<Curve> curvesARevB = new List<Curve>();
                    for (int b = 0; b < surfaceToBreps.Length; b++)
                    {
                        // Edges of a piece and of its mirror are paired purely by their position
                        // in the returned arrays.
                        Curve[] srfNC = mirrorCutSurfacesA[b].DuplicateNakedEdgeCurves(true, true);
                        Curve[] srfRevNC = mirrorCutSurfacesARev[b].DuplicateNakedEdgeCurves(true, true);
                        for (int i = 0; i < srfNC.Length; i++)
                        {
                            // DistanceTo is signed, so the test accepts both sides of the plane,
                            // from minus tolerance to plus tolerance.
                            double dist = offsetPlane.DistanceTo(srfNC[i].PointAtNormalizedLength(0.5));
                            if (dist <= GH_Component.DocumentTolerance() && dist >= -GH_Component.DocumentTolerance())
                            {
                                curvesAA.Add(srfNC[i]);
                                curvesARevA.Add(srfRevNC[i]);
                            }
                            else
                            {
                                curvesAB.Add(srfNC[i]);
                                curvesARevB.Add(srfRevNC[i]);
                            }
                        }
                    }

                    List<Brep> mirrorTieSurfaces = new System.Collections.Generic.List<Brep>();
                    // Linear type: each cut edge is lofted straight to its mirrored counterpart,
                    // and everything is joined at document tolerance. The Join input is not
                    // consulted on this path.
                    if (inputConnectionsType == 0)
                    {
                        for (int b = 0; b < curvesAA.Count; b++)
                        {
                            // Reverse changes the curve stored in the Rev list itself, not a copy.
                            curvesARevA[b].Reverse();
                            List<Curve> crvLoft = new System.Collections.Generic.List<Curve>();
                            crvLoft.Add(curvesAA[b]);
                            crvLoft.Add(curvesARevA[b]);
                            Brep[] loftB = Brep.CreateFromLoft(crvLoft, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                            // Only the first Brep returned by the loft is used for each edge pair.
                            mirrorTieSurfaces.Add(loftB[0]);
                        }

                        List<Brep> mirrorCutSurfacesJoin = new System.Collections.Generic.List<Brep>();
                        mirrorCutSurfacesJoin.AddRange(mirrorCutSurfacesA);
                        mirrorCutSurfacesJoin.AddRange(mirrorCutSurfacesARev);
                        mirrorCutSurfacesJoin.AddRange(mirrorTieSurfaces);
                        Brep[] joinedSurfaces = Brep.JoinBreps(mirrorCutSurfacesJoin, GH_Component.DocumentTolerance());
                        mirrorCutSurfaces.AddRange(joinedSurfaces);
                    }
                    else
                    {
                        // The non-cut boundary edges on each side are chained into longer curves.
                        // Blends are built between these chains, not between the single edges.
                        Curve[] crvsAJoined = Curve.JoinCurves(curvesAB);
                        Curve[] crvsARevJoined = Curve.JoinCurves(curvesARevB);

                        List<Curve> singularCurvesCut = new System.Collections.Generic.List<Curve>();
                        List<Curve> singularCurvesCutRev = new System.Collections.Generic.List<Curve>();
                        for (int b = 0; b < curvesAA.Count; b++)
                        {
                            // Closed cut edges are holes, which an edge surface bounded by blends
                            // cannot close. They move to separate lists and are lofted linearly.
                            // Decrementing b after RemoveAt makes the loop test the element that
                            // shifted into the freed slot.
                            if (curvesAA[b].IsClosed)
                            {
                                singularCurvesCut.Add(curvesAA[b]);
                                singularCurvesCutRev.Add(curvesARevA[b]);
                                curvesAA.RemoveAt(b);
                                curvesARevA.RemoveAt(b);
                                b--;
                            }
                        }

                        List<Brep> mirrorTieSingularSurfaces = new List<Brep>();
                        if (singularCurvesCut.Count > 0)
                        {
                            for (int k = 0; k < singularCurvesCut.Count; k++)
                            {
                                // The hole loops get the same reverse-then-loft treatment as the
                                // linear type.
                                singularCurvesCutRev[k].Reverse();
                                List<Curve> crvLoft = new System.Collections.Generic.List<Curve>();
                                crvLoft.Add(singularCurvesCut[k]);
                                crvLoft.Add(singularCurvesCutRev[k]);
                                Brep[] loftB = Brep.CreateFromLoft(crvLoft, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                                mirrorTieSingularSurfaces.Add(loftB[0]);
                            }
                        }

                        if (curvesAA.Count > 0)
                        {
                            // The list is indexed by connection type: 0 is Position, 1 is Tangency
                            // and 2 is Curvature. Only 1 or 2 reach this line, so 3 can never be
                            // used as an index here.
                            List<BlendContinuity> bcs = new System.Collections.Generic.List<BlendContinuity>();
                            BlendContinuity bcp = BlendContinuity.Position;
                            BlendContinuity bct = BlendContinuity.Tangency;
                            BlendContinuity bcc = BlendContinuity.Curvature;
                            bcs.Add(bcp);
                            bcs.Add(bct);
                            bcs.Add(bcc);

                            List<Curve> edgeBlendCrvs = new System.Collections.Generic.List<Curve>();
                            // Joined chains on the two sides are paired by index. For each pair,
                            // one blend is built from the kept chain to the mirrored chain and one
                            // the other way, giving two bridging curves per chain.
                            for (int i = 0; i < crvsAJoined.Length; i++)
                            {
                                Curve c1 = crvsAJoined[i].DuplicateCurve();
                                Curve c2 = crvsARevJoined[i].DuplicateCurve();
                                // The same bulge is used at both ends of every blend.
                                Curve crvBlend1 = Curve.CreateBlendCurve(c1, c2, bcs[inputConnectionsType], inputConnectionBulge, inputConnectionBulge);
                                Curve crvBlend2 = Curve.CreateBlendCurve(c2, c1, bcs[inputConnectionsType], inputConnectionBulge, inputConnectionBulge);
                                edgeBlendCrvs.Add(crvBlend1);
                                edgeBlendCrvs.Add(crvBlend2);
                            }

                            List<Curve> singleCurvesCutJoin = new System.Collections.Generic.List<Curve>();
                            singleCurvesCutJoin.AddRange(curvesAA);
                            singleCurvesCutJoin.AddRange(curvesARevA);
                            singleCurvesCutJoin.AddRange(edgeBlendCrvs);
                            // Cut edges, their mirrors and the blends are joined into closed
                            // outlines around each gap. Each outline is then split back into
                            // segments to bound one edge surface.
                            Curve[] crvEdgeSrfBlend = Curve.JoinCurves(singleCurvesCutJoin);
                            for (int e = 0; e < crvEdgeSrfBlend.Length; e++)
                            {
                                Curve[] esb = crvEdgeSrfBlend[e].DuplicateSegments();
                                // CreateEdgeSurface takes two to four boundary curves, so each
                                // outline must consist of that many segments.
                                Brep esbReloft = Rhino.Geometry.Brep.CreateEdgeSurface(esb);
                                mirrorTieSurfaces.Add(esbReloft);
                            }

                        }

                        List<Brep> mirrorCutSurfacesJoin = new System.Collections.Generic.List<Brep>();
                        mirrorCutSurfacesJoin.AddRange(mirrorCutSurfacesA);
                        mirrorCutSurfacesJoin.AddRange(mirrorCutSurfacesARev);
                        if (mirrorTieSurfaces.Count > 0)
                        {
                            mirrorCutSurfacesJoin.AddRange(mirrorTieSurfaces);
                        }

                        if (mirrorTieSingularSurfaces.Count > 0)
                        {
                            // Holes found on this path trigger a warning even though they were
                            // connected by linear lofts.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "This cut creates holes in the surface which cannot be connected across the mirror with edge blending routines. Linear connection type was used to connect these holes. Also, try the Mirror Cut Polysurface component.");
                            mirrorCutSurfacesJoin.AddRange(mirrorTieSingularSurfaces);
                        }

                        // This join uses a fixed tolerance of 1 model unit, not the document
                        // tolerance.
                        Brep[] joinedSurfaces = Rhino.Geometry.Brep.JoinBreps(mirrorCutSurfacesJoin, 1);
                        // Without Join, every joined Brep is cut back at the mirror plane.
                        // Trimming with the plane and with its flipped copy gives the two sides
                        // separately, and all first-side parts come before all second-side parts.
                        if (!join)
                        {
                            List<Brep> joinedSurfacesA = new System.Collections.Generic.List<Brep>();
                            List<Brep> joinedSurfacesARev = new System.Collections.Generic.List<Brep>();
                            for (int j = 0; j < joinedSurfaces.Length; j++)
                            {
                                Plane mirrorPlaneColl = new Plane(mirrorPlane);
                                mirrorPlaneColl.Flip();
                                Brep[] kept = joinedSurfaces[j].Trim(mirrorPlane, GH_Component.DocumentTolerance());
                                Brep[] keptRev = joinedSurfaces[j].Trim(mirrorPlaneColl, GH_Component.DocumentTolerance());
                                joinedSurfacesA.AddRange(kept);
                                joinedSurfacesARev.AddRange(keptRev);
                            }

                            mirrorCutSurfaces.AddRange(joinedSurfacesA);
                            mirrorCutSurfaces.AddRange(joinedSurfacesARev);
                        }
                        else
                        {
                            mirrorCutSurfaces.AddRange(joinedSurfaces);
                        }
                    }

                }
            }

            // Integer division: five entries give index 2. Join clears the index, so the output is
            // null.
            int? cutIndex = new int?(mirrorCutSurfaces.Count / 2);
            if (join) cutIndex = null;

            DA.SetDataList(0, mirrorCutSurfaces);
            DA.SetData(1, cutIndex);
            // Both planes are output with the oriented, usually flipped, normal used for trimming.
            DA.SetData(2, reachPlane);
            DA.SetData(3, offsetPlane);
            DA.SetData(4, intersected);
        }

        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfMirCutSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override System.Guid ComponentGuid { get { return new System.Guid("571b6cd1-965e-4fb4-bd39-321d181e778c"); } }
    }

    /// <summary>
    /// Removes the part of a Brep on one side of a plane. If the plane does not cut it, the
    /// component returns the Brep unchanged together with a false flag. Hidden from the toolbar
    /// like the other components here.
    /// </summary>
    public class TrimSurfaceWithPlane_OBSOLETE : GH_Component
    {
        public TrimSurfaceWithPlane_OBSOLETE()
            : base("Trim Surface With Plane", "TrimSrfPln", "Trim (remove) the parts of a surface on one side of a plane, can also trim polysurfaces (Breps).", "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface (or polysurface (Brep)) to trim", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Trimmed", "T", "Resulting trimmed surface (or polysurface (Brep))", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the plane trimmed the surface (or polysurface (Brep)), False if the plane did not trim the surface (or polysurface (Brep))", GH_ParamAccess.item);
        }

        /// <summary>
        /// The Brep input has no default. If it is missing, the Brep created here stays in use.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep inputBrep = new Brep();
            DA.GetData(0, ref inputBrep);
            Plane inputPlane = new Plane();
            DA.GetData(1, ref inputPlane);
            bool flip = false;
            DA.GetData(2, ref flip);

            // Initialize variables
            List<Brep> brepList = new List<Brep>();
            // As in the mirror cut, the plane is always flipped once, and Flip reverses it back.
            // Which side survives Trim therefore depends on this orientation.
            inputPlane.Flip();
            if (flip)
            {
                inputPlane.Flip();
            }

            bool resultBoolean = false;
            Brep[] trimmedBrep = inputBrep.Trim(inputPlane, GH_Component.DocumentTolerance());
            // An empty trim is treated as no intersection: the warning is raised and the untrimmed
            // input becomes the single output.
            if (trimmedBrep.Length == 0)
            {
                resultBoolean = false;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the surface.");
                brepList.Add(inputBrep);
            }
            else
            {
                resultBoolean = true;
                // A single cut can give several pieces, and all of them are output.
                brepList.AddRange(trimmedBrep);
            }

            DA.SetDataList(0, brepList);
            DA.SetData(1, resultBoolean);
        }

        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfTrimSrfPlnIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override System.Guid ComponentGuid { get { return new System.Guid("ba85d0f3-8a55-428a-9f2b-f8d70ce15b71"); } }
    }

    /// <summary>
    /// Shrinks the untrimmed surfaces under a Brep's faces. It reports for each face whether the
    /// surface size changed. The edited Brep and its surfaces are output. Hidden from the toolbar.
    /// </summary>
    public class ShrinkTrimmedSurface_OBSOLETE : GH_Component
    {
        public ShrinkTrimmedSurface_OBSOLETE()
            : base("Shrink Trimmed Surface", "ShrinkTrimSrf", "Shrinks the underlying untrimmed surface of a trimmed surface to be as close as possible to the trimmed surface edges, can also shrink trimmed polysurface (Brep) faces.", "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Trimmed surface (or polysurface (Brep)) to shrink underlying untrimmed surface of", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Shrunken", "S", "Resulting trimmed surface (or polysurface (Brep)) with shrunken underlying untrimmed surface", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Underlying", "U", "The shrunken underlying untrimmed surface of the trimmed surface (or polysurface (Brep))", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the trimmed surface's underlying untrimmed surface shrank" + Environment.NewLine + "False if the trimmed surface's underlying untrimmed surface was already shrunk or the input surface was untrimmed", GH_ParamAccess.list);
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep inputBrep = new Brep();
            DA.GetData(0, ref inputBrep);

            // Sizes are recorded before ShrinkFaces because the shrink changes the Brep in place.
            // Afterwards only the new sizes can be read.
            int brepFaceCount = inputBrep.Faces.Count;
            List<Surface> surfaceList = new List<Surface>();
            List<bool> resultBooleanList = new List<bool>();
            List<double> uSizes = new List<double>();
            List<double> vSizes = new List<double>();
            for (int i = 0; i < brepFaceCount; i++)
            {
                double uBefore = 0.0;
                double vBefore = 0.0;
                // Surfaces are read by face index, in the same order before and after the shrink.
                inputBrep.Surfaces[i].GetSurfaceSize(out uBefore, out vBefore);
                uSizes.Add(uBefore);
                vSizes.Add(vBefore);
            }
            // One call shrinks every face of the Brep at once.
            inputBrep.Faces.ShrinkFaces();
            for (int i = 0; i < brepFaceCount; i++)
            {
                double uSize = uSizes[i];
                double vSize = vSizes[i];
                // The output surface is the Brep's own surface at this index after shrinking.
                Surface bShrunkenSrf = inputBrep.Surfaces[i];
                surfaceList.Add(bShrunkenSrf);

                double uShrunkenSize = 0.0;
                double vShrunkenSize = 0.0;
                inputBrep.Surfaces[i].GetSurfaceSize(out uShrunkenSize, out vShrunkenSize);
                // Exact equality on both sizes marks a face as unchanged. Any difference in u or
                // v, however small, counts as a shrink. For example, sizes 10 × 5 becoming 10 ×
                // 4.9 give true.
                if (uSize == uShrunkenSize && vSize == vShrunkenSize)
                {
                    resultBooleanList.Add(false);
                    continue;
                }
                resultBooleanList.Add(true);
            }

            // The input Brep itself, now shrunk, is returned as the first output.
            DA.SetData(0, inputBrep);
            DA.SetDataList(1, surfaceList);
            DA.SetDataList(2, resultBooleanList);
        }

        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfShrinkTrimSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override System.Guid ComponentGuid { get { return new System.Guid("49b14468-2ac7-4410-800d-2c7496a1cd1e"); } }
    }

    /// <summary>
    /// Reverses the u and v directions of a surface and swaps the two directions, in any
    /// combination. Swap defaults to true. Hidden from the toolbar.
    /// </summary>
    public class SwapSurfaceDirections_OBSOLETE : GH_Component
    {
        public SwapSurfaceDirections_OBSOLETE() : base("Swap Surface Directions", "SwapSrfDir", "Swap or reverse the {u} and {v} directions of a surface.", "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to change directions of", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Reverse U", "U", "Reverse the surface {u} direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Reverse V", "V", "Reverse the surface {v} direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Swap UV", "UV", "Swap the surface {u} and {v} directions", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Swapped", "S", "Resulting swapped direction surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputGhSrf = null;
            // A missing or invalid surface ends the solve with no output set.
            if (!DA.GetData(0, ref inputGhSrf) || !inputGhSrf.IsValid) return;
            Surface inputSrf = null;
            inputGhSrf.CastTo<Surface>(out inputSrf);
            DA.GetData(0, ref inputSrf);
            bool reU = false;
            DA.GetData(1, ref reU);
            bool reV = false;
            DA.GetData(2, ref reV);
            bool swap = false;
            DA.GetData(3, ref swap);

            // Each operation is applied to the result of the earlier ones, in the order U, V,
            // swap. With all three inputs false, the input surface is returned as it
            // is.
            Surface swappedSrf = null;
            // Direction index 0 is u, and index 1 is v.
            if (reU)
                swappedSrf = inputSrf.Reverse(0);
            if (reV)
                swappedSrf = (swappedSrf ?? inputSrf).Reverse(1);
            // Transpose exchanges the u and v directions of whatever surface the earlier steps
            // produced.
            if (swap)
                swappedSrf = (swappedSrf ?? inputSrf).Transpose();
            if (!reU && !reV && !swap)
                swappedSrf = inputSrf;

            DA.SetData(0, swappedSrf);
        }

        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfSwapSrfDirIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override System.Guid ComponentGuid { get { return new System.Guid("d63f61c1-1efe-4737-a13d-c4b01ec07c4f"); } }
    }
}
