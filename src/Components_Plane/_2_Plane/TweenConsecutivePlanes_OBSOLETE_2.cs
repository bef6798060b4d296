/*
 * Produces in-between planes for each consecutive pair in a list of planes, one for every supplied
 * factor, as a Grasshopper component hidden from the toolbar. Origins come either from
 * straight-line interpolation between the two origins of a pair or from the matching segment of a
 * path through all origins. That path is a polyline or an interpolated curve, split at the
 * interior origins. Orientation comes either from a partial quaternion rotation from the first
 * plane toward the second or from blending the axes of the two planes. The output is one flat
 * list, ordered by pair and then by factor.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._2_Plane
{
    public class TweenConsecutivePlanes_OBSOLETE_2 : GH_Component
    {

        public TweenConsecutivePlanes_OBSOLETE_2() : base("Tween Consecutive Planes", "TwnConPlns", "Tween consecutively between a set of planes.", "Braravel", "Plane")
        {
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween between", GH_ParamAccess.list);
            // Every factor is applied to every consecutive pair. The default single factor of 0.5
            // gives the middle of each pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);


            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Codes 1 to 3 select a knot style from the list built later, using the index inType -
            // 1.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine +"3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> inPlanes = new List<Plane>();
            DA.GetDataList(0, inPlanes);

            List<double> inTs = new List<double>();
            DA.GetDataList(1, inTs);
            // givenTs keeps the factors as supplied, because the per-pair copy in inTs can be
            // overwritten by weighting or clamping.
            List<double> givenTs = new List<double>(inTs);

            bool weighted = false;
            DA.GetData(2, ref weighted);

            int D = 0;
            DA.GetData(3, ref D);

            int inType = 0;
            DA.GetData(4, ref inType);

            bool isQuaternion = false;
            DA.GetData(5, ref isQuaternion);

            List<Plane?> tweens = new List<Plane?>();




            if (inPlanes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                tweens.Add(null);
            }
            else
            {
                // Codes outside 0 to 3 fall back to 0, which selects straight-line origins.
                if (inType < 0 || inType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    inType = 0;
                }

                // The degree is made non-negative, and zero or even values are raised by one: -4
                // becomes 5, 0 becomes 1 and 2 becomes 3.
                D = Math.Abs(D);
                if (D <= 0 || D % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    D += 1;
                }

                // This is the same test used for each factor below. Curve origins are used only
                // when the type is not 0, there are at least three planes and the degree is not 1.
                // In every other case the Weighted input has no effect.
                if ((!(inType != 0 && inPlanes.Count >= 3) || D == 1) && weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                Interval paramDom = new Interval(0, 1);

                #region Get Original Points

                List<Point3d> inPoints = new List<Point3d>();
                for (int i = 0; i < inPlanes.Count; i++)
                {
                    Point3d movedOrigin = inPlanes[i].Origin;
                    inPoints.Add(movedOrigin);
                }
                #endregion

                #region Builds Polyline and Curve

                NurbsCurve tweenCurve = null;
                Curve[] tweenCrv = null;
                // Knot styles are stored in this order so that code 1 gives Chord, code 2 gives
                // ChordSquareRoot and code 3 gives Uniform.
                List<CurveKnotStyle> cKnot = new List<CurveKnotStyle>();
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqroot = CurveKnotStyle.ChordSquareRoot;
                cKnot.Add(chord);
                cKnot.Add(sqroot);
                cKnot.Add(uniform);
                // The path is built under a wider condition than the per-factor test, so it can
                // exist without being read. Whenever that test selects curve origins, the degree
                // is not 1, so this block has already run.
                if (!(inType == 0 && inPlanes.Count < 3) || !(D == 1))
                {
                    if (inType == 0)
                    {

                        // Type 0 keeps straight segments between the origins, so the path is the
                        // polyline through them.
                        Polyline tempPoly = new Polyline(inPoints);
                        tweenCurve = tempPoly.ToNurbsCurve();

                    }
                    else
                    {
                        Curve tweenC = Curve.CreateInterpolatedCurve(inPoints, D, cKnot[inType - 1]);
                        tweenCurve = tweenC.ToNurbsCurve();
                    }
                    // Setting the domain to 0..1 makes the closest-point parameters below
                    // fractions of the whole path.
                    tweenCurve.Domain = paramDom;
                    #endregion

                    #region Trim Curve
                    List<double> trimT = new List<double>();
                    for (int i = 1; i < inPlanes.Count - 1; i++) //Important! We do not need the first or last t parameters
                    {
                        double closePointT = 0;
                        // The parameter nearest each interior origin marks a break between pairs.
                        // Splitting at these parameters yields the segments that tweenCrv[i] reads
                        // for pair i.
                        tweenCurve.ClosestPoint(inPoints[i], out closePointT);
                        trimT.Add(closePointT);
                    }
                    tweenCrv = tweenCurve.Split(trimT);
                    #endregion

                }

                // The loop runs once per consecutive pair. So n planes give n - 1 pairs, and the
                // output holds (n - 1) times the factor count planes.
                for (int i = 0; i < inPlanes.Count - 1; i++)
                {
                    // Each pair starts from a fresh copy of the supplied factors, because the
                    // curve branches write back into inTs.
                    inTs = new List<double>(givenTs);
                    for (int j = 0; j < inTs.Count; j++)
                    {
                        Point3d origin = new Point3d();
                        if (!(inType != 0 && inPlanes.Count >= 3) || D == 1)
                        {
                            #region Get Origin on Polyline
                            Point3d thisPoint = inPoints[i];
                            Point3d nextPoint = inPoints[i + 1];
                            Vector3d pointLine = nextPoint - thisPoint;
                            Vector3d originVec = pointLine * inTs[j];
                            // Example: origins (0,0,0) and (2,0,0) with factor 0.25 give
                            // (0.5,0,0). Factors are not clamped here, so a factor of 1.5 lands
                            // past the second origin.
                            origin = thisPoint + originVec;
                            #endregion
                        }
                        else
                        {



                            #region Get Origin on Curve
                            // Reparameterising each segment to 0..1 lets the factor be used
                            // directly as a curve parameter.
                            tweenCrv[i].Domain = paramDom;
                            if (weighted)
                            {
                                // In weighted mode the origin is placed by curve parameter, so the
                                // spacing follows how the parameter is spread along the segment.
                                origin = tweenCrv[i].PointAt(inTs[j]);

                                double length1 = tweenCrv[i].GetLength(new Interval(0, inTs[j]));
                                double length0 = 0;
                                double lengthMax = tweenCrv[i].GetLength();
                                double valueMax = 1;
                                double valueMin = 0;
                                // With length0 and valueMin at 0 and valueMax at 1, this reduces
                                // to length1 / lengthMax, the fraction of the segment's length up
                                // to the point. Example: if parameter 0.25 covers 40 percent of
                                // the length, the factor becomes 0.4, and the rotation below uses
                                // 0.4.
                                double knewT = valueMin + (length1 - length0) * (valueMax - valueMin) / (lengthMax - length0);
                                // This overwrites this pair's copy of the factor list.
                                inTs[j] = knewT;






                            }
                            else
                            {
                                // Clamping keeps PointAtNormalizedLength on the segment; this also
                                // changes the factor used by the rotation.
                                if (inTs[j] < 0)
                                {
                                    inTs[j] = 0; //clamps to 0
                                }
                                else if (inTs[j] > 1)
                                {
                                    inTs[j] = 1; //clamps to 1
                                }
                                // Unweighted curve mode reads the factor as a fraction of arc
                                // length, which spaces the points evenly along the segment.
                                origin = tweenCrv[i].PointAtNormalizedLength(inTs[j]);
                            }

                            #endregion
                        }
                        if (isQuaternion) //quaternion based interpolation = expensive but smooth
                        {

                            #region Generate Quaternion Rotation
                            Plane thisPlaneS = new Plane(inPlanes[i]);
                            Plane nextPlaneS = new Plane(inPlanes[i + 1]);
                            Plane tweenPlaneR = new Plane(thisPlaneS);

                            double angle = 0.0; // Quaternion type rotation angle
                            Vector3d axis = new Vector3d(); //Quaternion type rotation axis
                            // The quaternion that takes the first plane onto the second is reduced
                            // to a single angle about a single axis.
                            Quaternion.Rotation(thisPlaneS, nextPlaneS).GetRotation(out angle, out axis);

                            // Angles above pi become the equivalent negative angle, so the
                            // rotation takes the shorter way. For example, 3π/2 becomes -π/2, and
                            // a factor of 0.5 then turns the plane by -π/4.
                            angle = (angle > Math.PI) ? angle - (Math.PI * 2) : angle;

                            // Rotating about the first plane's own origin changes only the
                            // orientation. The origin is replaced by the tween origin on the next
                            // line.
                            tweenPlaneR.Rotate(angle * inTs[j], axis, tweenPlaneR.Origin);

                            Plane tweenPlane = new Plane(origin, tweenPlaneR.XAxis, tweenPlaneR.YAxis);
                            tweens.Add(tweenPlane);
                            #endregion
                        }
                        else //averages rotations fast and rough
                        {
                            #region Xaxis Tween
                            Vector3d xaxis1 = inPlanes[i].XAxis;
                            Vector3d xaxis2 = inPlanes[i + 1].XAxis;
                            // The axes are blended linearly, so the blended vectors can be shorter
                            // than unit length and need not be perpendicular.
                            Vector3d xaxisPointLine = xaxis2 - xaxis1;
                            Vector3d xaxisVec = xaxisPointLine * inTs[j];
                            Vector3d tweenXaxis = xaxis1 + xaxisVec;
                            #endregion

                            #region Yaxis Tween
                            Vector3d yaxis1 = inPlanes[i].YAxis;
                            Vector3d yaxis2 = inPlanes[i + 1].YAxis;
                            Vector3d yaxisPointLine = yaxis2 - yaxis1;
                            Vector3d yaxisVec = yaxisPointLine * inTs[j];
                            Vector3d tweenYaxis = yaxis1 + yaxisVec;
                            #endregion

                            #region Global Rotation
                            // The constructor keeps the blended X direction and makes Y
                            // perpendicular to it. The half-way rotation below then turns the
                            // plane by half the angle between its Y axis and the blended Y,
                            // sharing the error between both axes.
                            Plane tweenPlane = new Plane(origin, tweenXaxis, tweenYaxis);

                            tweenYaxis.Unitize();
                            tweenPlane.YAxis.Unitize();
                            Vector3d halfAngleRotation;
                            halfAngleRotation = (tweenYaxis - tweenPlane.YAxis) * .5;
                            Vector3d rotationHandle = tweenPlane.YAxis + halfAngleRotation;
                            tweenPlane.Transform(Transform.Rotation(tweenPlane.YAxis, rotationHandle, origin));

                            tweens.Add(tweenPlane);
                            #endregion
                        }


                    }
                }
                DA.SetDataList(0, tweens);
            }


        }




        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTwnConPlnsIcon;

        /// <summary>
        /// Hidden exposure keeps this component off the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden; 

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("056e4f24-f714-4b71-a152-37e8646d2569");

    }
}
