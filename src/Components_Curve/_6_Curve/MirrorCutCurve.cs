/*
 * Builds a mirrored copy of a curve about a plane. The curve is cut where it crosses a reach
 * plane, which is the mirror plane moved along its normal by Reach. The pieces on the positive
 * side are joined, shifted by Offset, and mirrored across the mirror plane. If the kept half and
 * its mirror image do not already meet, their ends on the offset plane are either moved to a
 * shared point or bridged with blend curves, depending on the connection type. The results are
 * output either joined or as kept halves followed by mirrored halves, with a split index at the
 * boundary between them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class MirrorCutCurve : GH_Component
    {
        public MirrorCutCurve() : base("Mirror Cut Curve", "MirCutCrv", "Cut a curve with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.", "Braravel", "Curve") {}

        /// <summary>
        /// The registration order fixes the indices that SolveInstance reads: 0 curve, 1 mirror
        /// plane, 2 reach, 3 offset, 4 flip, 5 join, 6 keep, 7 connection type and 8 bulge.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the curve cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the curve within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the curve from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut curves", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Keep", "K", "Keep the curve and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            // Only 0 to 3 are described here, but validation also accepts 4, which makes the solve
            // skip any connection and join the halves as they are.
            pManager.AddIntegerParameter("Connection Type", "T", "Determines how the mirror cut curves are connected" + System.Environment.NewLine + System.Environment.NewLine +
                                                                                                            "0 = Linear" + System.Environment.NewLine +
                                                                                                            "1 = Tangency" + System.Environment.NewLine +
                                                                                                            "2 = Curvature" + System.Environment.NewLine +
                                                                                                            "3 = Meet Ends", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut curve connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// SolveInstance writes these five outputs by index at its very end, in this order.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Mirror Cut", "M", "Resulting mirror cut curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + System.Environment.NewLine + System.Environment.NewLine + 
                                                                                                      "To split the mirror cut curve set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the curve was intersected by the mirror cut, False if the curve was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            GH_Curve GH_crv = null;
            // With no curve or an invalid one, the solve returns before any output is set.
            if (!DA.GetData(0, ref GH_crv)) return;
            if (!GH_crv.IsValid) return;
            Curve curve = null;
            GH_crv.CastTo(out curve);

            DA.GetData(0, ref curve);

            Plane mirrorplane = new Plane();
            DA.GetData(1, ref mirrorplane);

            double reach = 0.0;
            DA.GetData(2, ref reach);

            double offset = 0.0;
            DA.GetData(3, ref offset);

            bool flip = false;
            DA.GetData(4, ref flip);

            bool join = false;
            DA.GetData(5, ref join);

            bool keep = false;
            DA.GetData(6, ref keep);

            int connection = 0;
            DA.GetData(7, ref connection);

            double bulge = 0.0;
            DA.GetData(8, ref bulge);

            //Verify Input
            if (connection < 0 || connection > 4)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid connection type values are 0,1,2,3,4. Linear connection type will be used because the current connection value is not in this range.");
                connection = 0;
            }

            List<Curve> mirrorcutcrvs = new List<Curve>();

            // Flipping reverses ZAxis before the derived planes are built, so it changes both
            // which side counts as kept (non-negative signed distance) and the direction in which
            // reach and offset move.
            if (flip)
            {
                mirrorplane.Flip();
            }

            // Example: reach 2 puts the reach plane 2 units along the mirror normal, and a
            // negative reach moves it the other way.
            Plane reachplane = new Plane(mirrorplane);
            if (reach != 0.0)
            {
                reachplane.Transform(Transform.Translation(mirrorplane.ZAxis * reach));
            }

            // The offset plane is measured from the reach plane, so reach 2 and offset 1 give a
            // plane 3 units from the mirror plane. Cut ends lie on the reach plane and are then
            // translated by the offset, so the offset plane is where the kept curve's cut ends
            // land.
            Plane offsetplane = new Plane(reachplane);
            if (offset != 0.0)
            {
                offsetplane.Transform(Transform.Translation(mirrorplane.ZAxis * offset));
            }

            bool intersected = false;

            // Crossings are found against the reach plane, not the mirror plane, so the band
            // within Reach of the mirror is discarded along with the far side.
            Rhino.Geometry.Intersect.CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurvePlane(curve, reachplane, DocumentTolerance());

            // No crossing means the whole curve lies on one side of the reach plane.
            if (intersections == null || intersections.Count == 0)
            {
                intersected = false;

                // Keep uses the whole curve, offset and mirrored, whichever side it lies on.
                if (keep)
                {
                    Curve crvcpy = curve.DuplicateCurve();
                    crvcpy.Transform(Transform.Translation(mirrorplane.ZAxis * offset));
                    mirrorcutcrvs.Add(crvcpy);
                    Curve crvmirrcpy = crvcpy.DuplicateCurve();
                    crvmirrcpy.Transform(Transform.Mirror(mirrorplane));
                    mirrorcutcrvs.Add(crvmirrcpy);
                }
                else
                {
                    // Because nothing crosses the reach plane, the signed distance of the start
                    // point decides the side of the whole curve.
                    Point3d curvestart = curve.PointAtStart;
                    double dist = reachplane.DistanceTo(curvestart);

                    if (dist >= 0.0)
                    {
                        Curve crvcpy = curve.DuplicateCurve();
                        crvcpy.Transform(Transform.Translation(mirrorplane.ZAxis * offset));
                        mirrorcutcrvs.Add(crvcpy);
                        Curve crvmirrcpy = crvcpy.DuplicateCurve();
                        crvmirrcpy.Transform(Transform.Mirror(mirrorplane));
                        mirrorcutcrvs.Add(crvmirrcpy);
                    }
                    else
                    {
                        // A curve wholly on the negative side yields a single null entry, so the
                        // output list has one empty item and the split index computes to 0.
                        mirrorcutcrvs.Add(null);
                    }
                }
            }
            else
            {
                intersected = true;
                List<Curve> offsetcurves = new List<Curve>();
                List<Curve> otherhalfcurves = new List<Curve>();

                List<double> splittinglocations = new List<double>();
                for (int i = 0; i < intersections.Count; i++)
                {
                    // ParameterA is the parameter on the input curve, which is what Split expects.
                    splittinglocations.Add(intersections[i].ParameterA);
                }

                // Splitting at every crossing gives pieces that lie alternately on the two sides
                // of the reach plane.
                Curve[] crvs = curve.Split(splittinglocations);

                List<Curve> existingcrvs = new List<Curve>();
                for (int i = 0; i < crvs.Length; i++)
                {
                    // The arc-length midpoint decides the side, so a piece that touches the plane
                    // only at its ends is judged by its interior.
                    Point3d midpoint = crvs[i].PointAtNormalizedLength(0.5);

                    // Test Vertical Mirror
                    if (reachplane.DistanceTo(midpoint) >= 0.0)
                    {
                        Curve crvcpy = crvs[i].DuplicateCurve();
                        existingcrvs.Add(crvcpy);
                    }
                }

                //Convert multiple curves to single curves (in case of dual split)
                Curve[] singlecurves = Curve.JoinCurves(existingcrvs);

                //Create offset and mirror curves.
                for (int i = 0; i < singlecurves.Length; i++)
                {
                    // Each kept piece is translated first and then mirrored from the translated
                    // copy, so offsetcurves[i] and otherhalfcurves[i] are always a mirror pair at
                    // the same index. Every later loop relies on that pairing.
                    Curve crvcpy = singlecurves[i].DuplicateCurve();
                    crvcpy.Transform(Transform.Translation(mirrorplane.ZAxis * offset));
                    offsetcurves.Add(crvcpy);
                    Curve mirrorcpy = crvcpy.DuplicateCurve();
                    mirrorcpy.Transform(Transform.Mirror(mirrorplane));
                    otherhalfcurves.Add(mirrorcpy);
                }

                //Test to see if we even need to blend the curves
                if ((reach == 0.0 && offset == 0.0) || connection == 4)
                {
                    // This branch runs when reach and offset are both zero, so the cut ends lie on
                    // the mirror plane and coincide with their mirror images, or when connection
                    // is 4, which leaves any gap unbridged.
                    if (!join)
                    {
                        mirrorcutcrvs.AddRange(offsetcurves);
                        mirrorcutcrvs.AddRange(otherhalfcurves);
                    }
                    else
                    {
                        //Loop to connect the curves with the use of closed curves
                        for (int i = 0; i < offsetcurves.Count; i++)
                        {
                            // JoinCurves returns one curve when the pair's ends touch; otherwise
                            // both pieces come back separately, and all of them are appended.
                            List<Curve> addingcrvs = new List<Curve>() { offsetcurves[i],otherhalfcurves[i] };

                            Curve[] constructedcurves = Curve.JoinCurves(addingcrvs);
                            mirrorcutcrvs.AddRange(constructedcurves);

                        }
                    }
                }
                else
                {
                    // Meet Ends moves each end lying on the offset plane, together with the
                    // matching end of its mirror, to their midpoint. Example: with reach 2 and
                    // offset 1, an end at distance 3 and its mirror at -3 both move to distance 0,
                    // on the mirror plane.
                    if (connection == 3)
                    {
                        for (int i = 0; i < offsetcurves.Count; i++)
                        {
                            double dist1 = offsetplane.DistanceTo(offsetcurves[i].PointAtStart);
                            double dist2 = offsetplane.DistanceTo(offsetcurves[i].PointAtEnd);

                            // The two-sided test is an absolute-distance check against document
                            // tolerance. Ends in the middle of the curve never pass it.
                            if (dist1 <= DocumentTolerance() && dist1 >= (-DocumentTolerance()))
                            {
                                Point3d overlappoint = offsetcurves[i].PointAtStart + (otherhalfcurves[i].PointAtStart - offsetcurves[i].PointAtStart) * 0.5;
                                // SetStartPoint edits the curves held in the lists, so the join
                                // below sees the moved ends.
                                offsetcurves[i].SetStartPoint(overlappoint);
                                otherhalfcurves[i].SetStartPoint(overlappoint);
                            }

                            if (dist2 <= DocumentTolerance() && dist2 >= (-DocumentTolerance()))
                            {
                                Point3d overlappoint = offsetcurves[i].PointAtEnd + (otherhalfcurves[i].PointAtEnd - offsetcurves[i].PointAtEnd) * 0.5;
                                offsetcurves[i].SetEndPoint(overlappoint);
                                otherhalfcurves[i].SetEndPoint(overlappoint);
                            }
                        }

                        //Loop to connect the curves with the use of closed curves
                        if (!join)
                        {
                            mirrorcutcrvs.AddRange(offsetcurves);
                            mirrorcutcrvs.AddRange(otherhalfcurves);
                        }
                        else
                        {
                            for (int i = 0; i < offsetcurves.Count; i++)
                            {
                                List<Curve> addingcrvs = new List<Curve>() { offsetcurves[i], otherhalfcurves[i] };

                                Curve[] constructedcurves = Curve.JoinCurves(addingcrvs);
                                mirrorcutcrvs.AddRange(constructedcurves);
                            }
                        }
                    }
                    else
                    {
                        // Only connection values 0, 1 and 2 reach this branch, and they index this
                        // list as Position, Tangency and Curvature.
                        List<Curve> blendcurves = new List<Curve>();
                        List<BlendContinuity> continuities = new List<BlendContinuity>();
                        BlendContinuity ptanval = BlendContinuity.Position;
                        BlendContinuity tanval = BlendContinuity.Tangency;
                        BlendContinuity curvatureval = BlendContinuity.Curvature;
                        continuities.Add(ptanval);
                        continuities.Add(tanval);
                        continuities.Add(curvatureval);

                        for (int i = 0; i < offsetcurves.Count; i++)
                        {
                            List<Curve> tojoin = new List<Curve>();
                            Curve offsetcrv = offsetcurves[i].DuplicateCurve();
                            tojoin.Add(offsetcrv);
                            Curve ohcrv = otherhalfcurves[i].DuplicateCurve();
                            tojoin.Add(ohcrv);
                            // CreateBlendCurve bridges the end of its first curve to the start of
                            // its second. Reversed copies let the start ends blend to each other
                            // (reversed offset curve to the mirror) and the end ends blend to each
                            // other (offset curve to the reversed mirror). The same bulge is
                            // applied on both sides.
                            Curve offsetcrv2 = offsetcurves[i].DuplicateCurve();
                            offsetcrv2.Reverse();
                            Curve ohcrv2 = otherhalfcurves[i].DuplicateCurve();
                            ohcrv2.Reverse();

                            double dist1 = offsetplane.DistanceTo(offsetcurves[i].PointAtStart);
                            double dist2 = offsetplane.DistanceTo(offsetcurves[i].PointAtEnd);

                            if (dist1 <= DocumentTolerance() && dist1 >= (-DocumentTolerance()))
                            {
                                Curve blendcrv = Curve.CreateBlendCurve(offsetcrv2, ohcrv, continuities[connection], bulge, bulge);
                                tojoin.Add(blendcrv);
                            }

                            if (dist2 <= DocumentTolerance() && dist2 >= (-DocumentTolerance()))
                            {
                                Curve blendcrv = Curve.CreateBlendCurve(offsetcrv, ohcrv2, continuities[connection], bulge, bulge);
                                tojoin.Add(blendcrv);
                            }

                            // The kept curve, its mirror and any blends are joined. When both ends
                            // were blended, the result is a closed loop.
                            Curve[] constructedcurves = Curve.JoinCurves(tojoin);
                            blendcurves.AddRange(constructedcurves);
                        }

                        //Loop to connect the curves with the use of closed curves
                        if (!join)
                        {
                            //Divide the curve at the mirror plane
                            for (int i = 0; i < blendcurves.Count; i++)
                            {
                                // When Join is off, each blended result is cut back at the mirror
                                // plane, so each half carries half of each blend.
                                List<double> crvsplitlocs = new List<double>();
                                Rhino.Geometry.Intersect.CurveIntersections plane2crv = Rhino.Geometry.Intersect.Intersection.CurvePlane(blendcurves[i], mirrorplane, DocumentTolerance());

                                for (int d = 0; d < plane2crv.Count; d++)
                                {
                                    crvsplitlocs.Add(plane2crv[d].ParameterA);
                                }

                                //Split the curve at the mirror plane
                                Curve[] splittedcurves = blendcurves[i].Split(crvsplitlocs);

                                List<Curve> selcrvs = new List<Curve>();
                                List<Curve> cleancrvs = new List<Curve>();

                                //Flip the kept part of the curve at the mirror to graph it left to right
                                for (int d = 0; d < splittedcurves.Length; d++)
                                {
                                    Point3d midpoint = splittedcurves[d].PointAtNormalizedLength(0.5);

                                    // Test Vertical Mirror
                                    if (mirrorplane.DistanceTo(midpoint) >= 0.0)
                                    {
                                        Curve crvrev = splittedcurves[d].DuplicateCurve();
                                        // Pieces on the positive side are reversed before joining,
                                        // so the kept half runs in the opposite direction from the
                                        // mirrored half.
                                        crvrev.Reverse();
                                        selcrvs.Add(crvrev);
                                    }

                                    if (mirrorplane.DistanceTo(midpoint) < 0.0)
                                    {
                                        Curve crvnorm = splittedcurves[d].DuplicateCurve();
                                        cleancrvs.Add(crvnorm);
                                    }
                                }

                                //Convert multiple curves to single curves (in case of dual split)
                                Curve[] flippedcurves = Curve.JoinCurves(selcrvs);
                                Curve[] cleancurves = Curve.JoinCurves(cleancrvs);

                                //Add the mirror cut curves
                                offsetcurves[i] = flippedcurves[0];
                                // Only the first joined curve from each side is stored,
                                // overwriting the entries at index i.
                                otherhalfcurves[i] = cleancurves[0];
                            }

                            // Kept halves come first and mirrored halves follow, so with equal
                            // counts the split index Count / 2 falls exactly between them.
                            mirrorcutcrvs.AddRange(offsetcurves);
                            mirrorcutcrvs.AddRange(otherhalfcurves);
                        }
                        else
                        {
                            // With Join on, the blended and joined curves are output as they are.
                            mirrorcutcrvs.AddRange(blendcurves);
                        }
                    }
                }
            }

            //Establish the split list

            int? index = new int?();
            // This uses integer division: 2 kept plus 2 mirrored curves give index 2, and a single
            // null entry gives 0.
            index = mirrorcutcrvs.Count / 2;

            if (join)
            {
                // A joined result has no halves to separate, so the split index output is null.
                index = null;
            }

            DA.SetDataList(0, mirrorcutcrvs);
            DA.SetData(1, index);
            DA.SetData(2, reachplane);
            DA.SetData(3, offsetplane);
            DA.SetData(4, intersected);
        }

        protected override Bitmap Icon { get { return Properties.Resources.PfMirCutCrvIcon; } }

        /// <summary>
        /// Places the component in the sixth exposure section of its tab panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        /// <summary>
        /// Grasshopper identifies saved component instances by this GUID, so changing it detaches
        /// existing definitions.
        /// </summary>
        public override Guid ComponentGuid {get {return new Guid("65F34325-A2FE-4FD6-8AC7-1CC9E6455BFB");}}
    }
}
