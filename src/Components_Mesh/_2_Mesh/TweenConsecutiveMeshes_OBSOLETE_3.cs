/*
 * Turns a list of meshes that share one vertex layout into in-between meshes: one for each factor
 * between each consecutive pair. It can also tween vertex colours. SolveInstance first validates
 * and normalises the inputs. For each pair and factor, it then either blends vertices straight
 * between the two meshes or, for curved interpolation with at least three meshes, runs each vertex
 * along a curve through all its positions and samples the piece between the pair. Colour lists
 * from the Fast or Accurate method are built vertex-major and read back into the tween meshes by
 * index. Several steps clamp factors in place in the shared list, so later steps see clamped
 * values.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenConsecutiveMeshes_OBSOLETE_3 : GH_Component
    {
        public TweenConsecutiveMeshes_OBSOLETE_3() : base("Tween Consecutive Meshes", "TwnConMshs", "Tween consecutively between a set" +
        " of meshes, meshes must have the same topology. Can also tween mesh vertex colors.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M, 1.0 = Mesh at M +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the" +
            " tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
            "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are tweened" + Environment.NewLine + Environment.NewLine +
            "0 = None" + Environment.NewLine + "1 = Fast" + Environment.NewLine + "2 = Accurate", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> Msh = new List<Mesh>();
            DA.GetDataList(0, Msh);

            List<double> fctrs = new List<double>();
            DA.GetDataList(1, fctrs);

            bool wtd = false;
            DA.GetData(2, ref wtd);

            int degree = 0;
            DA.GetData(3, ref degree);

            int itp = 0;
            DA.GetData(4, ref itp);

            int col = 0;
            DA.GetData(5, ref col);

            List<Mesh> twnMshs = new List<Mesh>();

            //Check Meshes Topology
            double vrtsDff = 0;
            for (int i = 0; i < Msh.Count; i++)
            {
                vrtsDff = vrtsDff + Math.Abs(Msh[i].Vertices.Count - Msh[0].Vertices.Count);
            }
            // The summed difference from the first mesh's count is zero only when every mesh has
            // the same vertex count.
            if (vrtsDff != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires meshes to have the same topology.");
                return;
            }

            // This check runs after the vertex count test, so a single mesh reports this error;
            // tweening needs at least one consecutive pair.
            if (Msh.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires atleast two meshes. Tweens will be null in"
                + " lists containing only one mesh.");
                return;
            }

            // Out-of-range selectors fall back to 0 with a warning rather than stopping the solve:
            // interpolation 0 is a straight path and colouring 0 adds no colours.
            if ((itp < 0) || (itp > 3))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used"
                + " because the current interpolation value is not in this range.");
                itp = 0;
            }
            if ((col < 0) || (col > 2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid coloring values are 0,1,2. None coloring will be used because the"
                + " current coloring value is not in this range.");
                col = 0;
            }

            //Fix Even Tween Path Degree
            degree = Math.Abs(degree);
            // After taking the absolute value, zero or even degrees are raised by one: 0 becomes
            // 1, 4 becomes 5, and -2 becomes 2 and then 3. Odd degrees pass unchanged.
            if ((degree <= 0) || (degree % 2 == 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next"
                + " highest positive odd number will be used.");
                degree = degree + 1;
            }
            // Weighting acts only on the curved path, so this warns under the same condition that
            // later selects the straight per-pair blend.
            if ((itp == 0 || Msh.Count < 3 || degree == 1) && wtd)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted"
                + " distribution requires a tween path with curvature.");

            #region Make Tween Meshes
            // Every path and path piece is reparameterised to this interval, so a factor reads
            // directly as a position along it.
            Interval dmn = new Interval(0, 1);
            NurbsCurve crv = null;
            List<CurveKnotStyle> knotStyl = new List<CurveKnotStyle>();

            // The list maps interpolation types 1, 2 and 3 to knot styles by index itp - 1. It is
            // read only on the curved path, which requires a degree other than 1, so it is always
            // filled there.
            if (!(itp == 0 && Msh.Count < 3) || degree != 1)
            {
                knotStyl.Add(CurveKnotStyle.Chord);
                knotStyl.Add(CurveKnotStyle.ChordSquareRoot);
                knotStyl.Add(CurveKnotStyle.Uniform);
            }

            // Output order is pair-major, factor-minor: tween i * fctrs.Count + j comes from pair
            // i and factor j. With 3 meshes and factors {0.25, 0.75} there are 4 tweens: pair 0 at
            // 0.25, pair 0 at 0.75, pair 1 at 0.25, pair 1 at 0.75.
            for (int i = 0; i < Msh.Count - 1; i++)
            {
                for (int j = 0; j < fctrs.Count; j++)
                {
                    Point3d[] bldVrts = new Point3d[Msh[0].Vertices.Count];

                    // Straight path: each vertex moves along the segment from mesh i to mesh i+1.
                    // Factors are unclamped here, so values outside 0..1 extrapolate.
                    if (itp == 0 || Msh.Count < 3 || degree == 1)
                    {
                        Point3d[] aVrts = Msh[i].Vertices.ToPoint3dArray(); //X
                        Point3d[] bVrts = Msh[i + 1].Vertices.ToPoint3dArray(); //X + 1

                        for (int k = 0; k < aVrts.Length; k++)
                        {
                            Vector3d tmpMove = (bVrts[k] - aVrts[k]) * fctrs[j];
                            bldVrts[k] = aVrts[k] + tmpMove;
                        }
                    }
                    else
                    {
                        for (int k = 0; k < bldVrts.Length; k++)
                        {
                            // Collects vertex k from every mesh, in list order, as the points this
                            // vertex's path must pass through.
                            List<Point3d> pnts = new List<Point3d>();
                            for (int m = 0; m < Msh.Count; m++)
                            {
                                Point3d tmpPoint3d = (Point3d)Msh[m].Vertices[k];
                                pnts.Add(tmpPoint3d);
                            }

                            if (itp == 0)
                            {
                                Polyline plinCrv = new Polyline(pnts);
                                crv = plinCrv.ToNurbsCurve();
                            }
                            else
                            {
                                // Builds a curve of the given degree through all positions of this
                                // vertex. If construction returns null, the vertex falls back to
                                // the straight blend for this pair.
                                Curve iCrv = Rhino.Geometry.Curve.CreateInterpolatedCurve(pnts, degree, knotStyl[itp - 1]);
                                if (iCrv == null)
                                {
                                    bldVrts[k] = pnts[i] + (pnts[i + 1] - pnts[i]) * fctrs[j];
                                    continue;
                                }
                                crv = iCrv.ToNurbsCurve();
                            }
                            crv.Domain = dmn;

                            List<double> prms = new List<double>();
                            // Only the interior points are used, so splitting yields one piece per
                            // consecutive pair: with 4 meshes, 2 split parameters give 3 pieces,
                            // and piece i spans mesh i to mesh i+1.
                            for (int m = 1; m < pnts.Count - 1; m++)
                            {
                                double tmpPrm = 0;
                                crv.ClosestPoint(pnts[m], out tmpPrm);
                                prms.Add(tmpPrm);
                            }

                            Curve[] spltCrvs = crv.Split(prms);
                            // If the split gives anything other than one piece per pair, piece i
                            // would not line up with meshes i and i+1, so the straight blend is
                            // used instead.
                            if (spltCrvs == null || spltCrvs.Length != pnts.Count - 1)
                            {
                                bldVrts[k] = pnts[i] + (pnts[i + 1] - pnts[i]) * fctrs[j];
                                continue;
                            }
                            spltCrvs[i].Domain = dmn;

                            // Weighted mode samples the raw curve parameter, so equal factor steps
                            // fall unevenly where the parameterisation is uneven. Unweighted mode
                            // samples a fraction of arc length, which gives equal spacing along
                            // the piece.
                            if (wtd)
                                bldVrts[k] = spltCrvs[i].PointAt(fctrs[j]);
                            else
                            {
                                // Clamping writes into the shared factor list, so every later
                                // vertex, every later pair and the colour methods all see the
                                // clamped value.
                                if (fctrs[j] < 0.0)
                                {
                                    fctrs[j] = 0.0;
                                }
                                if (fctrs[j] > 1.0)
                                {
                                    fctrs[j] = 1.0;
                                }
                                bldVrts[k] = spltCrvs[i].PointAtNormalizedLength(fctrs[j]);
                            }
                        }
                    }

                    Mesh tmpMsh = new Mesh();
                    tmpMsh.Vertices.AddVertices(bldVrts);
                    tmpMsh.Faces.AddFaces(Msh[i].Faces.ToArray()); //meshes must have the same topology
                    twnMshs.Add(tmpMsh);
                }
            }

            if (col != 0)
            {
                List<System.Drawing.Color> clrs = new List<System.Drawing.Color>();

                // The total colour count across meshes must equal vertex count times mesh count;
                // for example, 3 meshes of 100 vertices need 300 colours. Otherwise colouring is
                // skipped for every tween.
                double vrtClrs = 0;
                for (int i = 0; i < Msh.Count; i++)
                {
                    vrtClrs = vrtClrs + Msh[i].VertexColors.Count;
                }
                if (vrtClrs != (Msh[0].Vertices.Count * Msh.Count))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Meshes must all have vertex colors assigned to them to " +
                    "tween mesh colors. Tweens will be made without mesh colors.");
                }
                else
                {
                    if (col == 1)
                        clrs = TweenConsecutiveMeshColorsFast(Msh, fctrs);
                    else //(col == 2)
                        clrs = TweenConsecutiveMeshColorsAccurate(Msh, fctrs, wtd, degree, itp);

                    for (int i = 0; i < twnMshs.Count; i++)
                    {
                        for (int j = 0; j < Msh[0].Vertices.Count; j++)
                        {
                            // Colour lists are vertex-major: all tween colours of vertex 0 come
                            // first, then those of vertex 1, each in the same pair-major,
                            // factor-minor order as twnMshs. Tween i's colour for vertex j
                            // therefore sits at j * twnMshs.Count + i; with 4 tweens, vertex 1 of
                            // tween 2 reads index 6.
                            twnMshs[i].VertexColors.SetColor(j, clrs[(j * twnMshs.Count) + i]);
                        }
                    }
                }
            }

            //Compute Normals
            for (int i = 0; i < twnMshs.Count; i++)
            {
                // Tween meshes are assembled from vertices and faces only, so their normals are
                // rebuilt before compacting.
                twnMshs[i].Normals.ComputeNormals();
                twnMshs[i].FaceNormals.ComputeFaceNormals();
                twnMshs[i].Compact();
            }

            #endregion

            DA.SetDataList(0, twnMshs);
        }

        #region Methods (2)

        /// <summary>
        /// Blends each ARGB channel straight between each consecutive pair of colours at every
        /// vertex, with no curves. Factors are first clamped to 0..1 in the caller's list. Per
        /// vertex it appends (meshes - 1) × factors colours, matching the tween count, in
        /// pair-major, factor-minor order. Rounding uses Convert.ToInt32, so green 10 to 20 at 0.25
        /// gives 12.5, which becomes 12.
        /// </summary>
        private List<System.Drawing.Color> TweenConsecutiveMeshColorsFast(List<Mesh> meshes, List<double> factors)
        {
            List<System.Drawing.Color> tmpTwnClrs = new List<System.Drawing.Color>();

            for (int i = 0; i < factors.Count; i++)
            {
                if (factors[i] < 0.0)
                {
                    factors[i] = 0.0;
                }
                if (factors[i] > 1.0)
                {
                    factors[i] = 1.0;
                }
            }

            // Only the first mesh's colour count is iterated; the caller has already checked the
            // total colour count across all meshes.
            for (int k = 0; k < meshes[0].VertexColors.Count; k++)
            {
                List<double> tmpFctrs = new List<double>();
                tmpFctrs.AddRange(factors);

                List<System.Drawing.Color> tmpVrtClrs = new List<System.Drawing.Color>();

                for (int i = 0; i < meshes.Count; i++)
                {
                    tmpVrtClrs.Add(meshes[i].VertexColors[k]);
                }

                for (int i = 0; i < tmpVrtClrs.Count - 1; i++)
                {
                    for (int j = 0; j < tmpFctrs.Count; j++)
                    {
                        int aA = tmpVrtClrs[i].A;
                        int aR = tmpVrtClrs[i].R;
                        int aG = tmpVrtClrs[i].G;
                        int aB = tmpVrtClrs[i].B;

                        int bA = tmpVrtClrs[i + 1].A;
                        int bR = tmpVrtClrs[i + 1].R;
                        int bG = tmpVrtClrs[i + 1].G;
                        int bB = tmpVrtClrs[i + 1].B;

                        int a = Convert.ToInt32(aA + (tmpFctrs[j] * (bA - aA)));
                        int r = Convert.ToInt32(aR + (tmpFctrs[j] * (bR - aR)));
                        int g = Convert.ToInt32(aG + (tmpFctrs[j] * (bG - aG)));
                        int b = Convert.ToInt32(aB + (tmpFctrs[j] * (bB - aB)));

                        System.Drawing.Color tmpClr = System.Drawing.Color.FromArgb(a, r, g, b);
                        tmpTwnClrs.Add(tmpClr);
                    }
                }
            }

            return tmpTwnClrs;
        }

        //Tween methods involving polylines and curves

        private List<System.Drawing.Color> TweenConsecutiveMeshColorsAccurate(List<Mesh> meshes, List<double> factors, bool weighted, int degree, int interpolation)
        {
            // Treats each vertex's colours across the meshes as RGB points in space and, when a
            // curved path applies, reads tween colours off the piece of that path between each
            // pair. Alpha is always interpolated linearly from its factor. Otherwise it falls back
            // to the same straight blend as the Fast method. The output count and order per vertex
            // match the Fast method, which the caller's indexing relies on.
            List<System.Drawing.Color> tmpTwnClrs = new List<System.Drawing.Color>();

            for (int i = 0; i < factors.Count; i++)
            {
                if (factors[i] < 0.0)
                {
                    factors[i] = 0.0;
                }
                if (factors[i] > 1.0)
                {
                    factors[i] = 1.0;
                }
            }

            for (int k = 0; k < meshes[0].VertexColors.Count; k++)
            {
                List<double> tmpPrms = new List<double>();
                tmpPrms.AddRange(factors);

                List<System.Drawing.Color> tmpVrtClrs = new List<System.Drawing.Color>();
                for (int i = 0; i < meshes.Count; i++)
                {
                    tmpVrtClrs.Add(meshes[i].VertexColors[k]);
                }

                Point3d tmpVrtClrPnt3d = new Point3d();
                System.Drawing.Color tmpTwnClr = new System.Drawing.Color();

                Interval dmn = new Interval(0, 1);
                NurbsCurve crv = null;
                List<Point3d> tmpPnt3dLst = new List<Point3d>();

                // The empty branch builds no path and leaves crv null, which forces the straight
                // blend below.
                if (((interpolation == 0) && tmpVrtClrs.Count < 3) && degree == 1) //EvenlyDistributeOnLinearTweenPath
                {
                }
                else
                {
                    List<CurveKnotStyle> knotStyl = new List<CurveKnotStyle>();
                    knotStyl.Add(CurveKnotStyle.Chord);
                    knotStyl.Add(CurveKnotStyle.ChordSquareRoot);
                    knotStyl.Add(CurveKnotStyle.Uniform);

                    for (int i = 0; i < tmpVrtClrs.Count; i++)
                    {
                        int r = tmpVrtClrs[i].R;
                        int g = tmpVrtClrs[i].G;
                        int b = tmpVrtClrs[i].B;

                        // Alpha is left out of the point, so only red, green and blue follow the
                        // path.
                        Point3d tmpPnt3d = new Point3d(r, g, b);
                        tmpPnt3dLst.Add(tmpPnt3d);
                    }

                    if (interpolation == 0)
                    {
                        Polyline plinCrv = new Polyline(tmpPnt3dLst);
                        crv = plinCrv.ToNurbsCurve();
                    }
                    else
                    {
                        // A null interpolation result leaves crv null, and this vertex takes the
                        // straight blend.
                        Curve iCrv = Rhino.Geometry.Curve.CreateInterpolatedCurve(tmpPnt3dLst, degree, knotStyl[interpolation - 1]);
                        if (iCrv != null)
                            crv = iCrv.ToNurbsCurve();
                    }
                    if (crv != null)
                        crv.Domain = dmn;
                    // Equal consecutive colours leave fewer path pieces than colour pairs, so such
                    // a vertex blends straight.
                    for (int i = 1; i < tmpPnt3dLst.Count; i++)
                        if (tmpPnt3dLst[i] == tmpPnt3dLst[i - 1])
                            crv = null;
                }

                // With interpolation 0, fewer than three colours, or no usable path, each channel
                // is blended linearly for each pair and factor.
                if (((interpolation == 0) || tmpVrtClrs.Count < 3 || crv == null))
                {
                    for (int i = 0; i < tmpVrtClrs.Count - 1; i++)
                    {
                        for (int j = 0; j < tmpPrms.Count; j++)
                        {
                            int aA = tmpVrtClrs[i].A;
                            int aR = tmpVrtClrs[i].R;
                            int aG = tmpVrtClrs[i].G;
                            int aB = tmpVrtClrs[i].B;

                            int bA = tmpVrtClrs[i + 1].A;
                            int bR = tmpVrtClrs[i + 1].R;
                            int bG = tmpVrtClrs[i + 1].G;
                            int bB = tmpVrtClrs[i + 1].B;

                            int a = Convert.ToInt32(aA + (tmpPrms[j] * (bA - aA)));
                            int r = Convert.ToInt32(aR + (tmpPrms[j] * (bR - aR)));
                            int g = Convert.ToInt32(aG + (tmpPrms[j] * (bG - aG)));
                            int b = Convert.ToInt32(aB + (tmpPrms[j] * (bB - aB)));

                            tmpTwnClr = System.Drawing.Color.FromArgb(a, r, g, b);
                            tmpTwnClrs.Add(tmpTwnClr);
                        }
                    }
                }
                else
                {
                    List<double> crvPrms = new List<double>();
                    // Splits at the interior colour points, so piece i runs from the colour of
                    // mesh i to the colour of mesh i+1.
                    for (int j = 1; j < tmpVrtClrs.Count - 1; j++)
                    {
                        double tmpPrm = 0;
                        crv.ClosestPoint(tmpPnt3dLst[j], out tmpPrm);
                        crvPrms.Add(tmpPrm);
                    }

                    Curve[] spltCrvs = crv.Split(crvPrms);

                    for (int i = 0; i < tmpVrtClrs.Count - 1; i++)
                    {
                        // A fresh copy is made for each pair because the weighted branch
                        // overwrites entries.
                        tmpPrms = new List<double>(factors);
                        for (int j = 0; j < tmpPrms.Count; j++)
                        {
                            spltCrvs[i].Domain = dmn;

                            if (weighted)
                            {
                                tmpVrtClrPnt3d = spltCrvs[i].PointAt(tmpPrms[j]);

                                // With xMin and yMin at 0 and yMax at 1, the mapping reduces to
                                // the arc length up to parameter t divided by the piece's whole
                                // length. For a piece of length 10 with 3 units before t = 0.5,
                                // the alpha factor becomes 0.3, while RGB comes from the point at
                                // the parameter.
                                Interval prmDmn = new Interval(0, tmpPrms[j]);
                                double unWtdLen = spltCrvs[i].GetLength(prmDmn);
                                double xMin = 0; //UnweightedLenthMin
                                double xMax = spltCrvs[i].GetLength(); //UnweightedLenthMax
                                double yMin = 0; //WeightedLengthMin
                                double yMax = 1; //WeightedLengthMax
                                double prmPsn = yMin + ((unWtdLen - xMin) * (yMax - yMin) / (xMax - xMin));
                                // The rescaled value replaces the factor for this vertex and
                                // pair only, since tmpPrms is a fresh copy per pair.
                                tmpPrms[j] = prmPsn;
                            }
                            else
                            {
                                // In unweighted mode alpha keeps the factor itself, matching the
                                // arc-length fraction used for RGB.
                                tmpVrtClrPnt3d = spltCrvs[i].PointAtNormalizedLength(tmpPrms[j]);
                            }

                            int aA = tmpVrtClrs[i].A;
                            int aA1 = tmpVrtClrs[i + 1].A;
                            int a = Convert.ToInt32(aA + (tmpPrms[j] * (aA1 - aA)));

                            // Coordinates are rounded and then clamped to 0..255 because an
                            // interpolated curve can overshoot its points: 261.4 becomes 255 and
                            // -3.2 becomes 0.
                            int r = Convert.ToInt32(tmpVrtClrPnt3d.X);
                            int g = Convert.ToInt32(tmpVrtClrPnt3d.Y);
                            int b = Convert.ToInt32(tmpVrtClrPnt3d.Z);

                            r = r > 255 ? 255 : r;
                            r = r < 0 ? 0 : r;

                            g = g > 255 ? 255 : g;
                            g = g < 0 ? 0 : g;

                            b = b > 255 ? 255 : b;
                            b = b < 0 ? 0 : b;

                            tmpTwnClr = System.Drawing.Color.FromArgb(a, r, g, b);
                            tmpTwnClrs.Add(tmpTwnClr);
                        }
                    }

                }

            }

            return tmpTwnClrs;
        }

        #endregion
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConMshsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps this component off the toolbar; the fixed GUID below identifies it
        /// in saved definitions.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("E150693C-279B-4812-9662-9135975F3328"); }
        }
    }
}
