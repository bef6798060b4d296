/*
 * Builds in-between meshes for each consecutive pair in a list of meshes that share vertex order,
 * producing one mesh per pair per factor. SolveInstance reads the inputs, compares vertex counts,
 * and forces the interpolation type and degree into range. For each pair it then either blends
 * vertex positions in a straight line, or fits one curve per vertex index through that vertex's
 * position in every mesh and reads the piece of that curve lying between the pair. Each result
 * reuses the face list of the pair's first mesh and gets recomputed normals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenConsecutiveMeshes_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveMeshes_OBSOLETE_2()
            : base("Tween Consecutive Meshes", "TwnConMshs", "Tween consecutively between a set of meshes, meshes must have the same topology.", "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween between", GH_ParamAccess.list);

            // The factor list defaults to a single 0.5, and every factor is applied to every
            // consecutive pair, so the output holds (mesh count − 1) × factor count meshes.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M, 1.0 = Mesh at M +1)", GH_ParamAccess.list, 0.5);

            // Weighted evaluates at the curve parameter; unweighted evaluates at a fraction of arc
            // length. Either choice only has an effect when a curved path is used.
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the tween path curvature", GH_ParamAccess.item, false);

            // The degree is passed to CreateInterpolatedCurve after SolveInstance forces it to be
            // positive and odd.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Type 0 gives a straight blend; types 1 to 3 pick a knot style by index type − 1 from
            // the list built in SolveInstance.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            bool weighted = false;
            DA.GetData(2, ref weighted);

            int degree = 0;
            DA.GetData(3, ref degree);

            int type = 0;
            DA.GetData(4, ref type);

            List<Mesh> tweenList = new List<Mesh>();


            // The total is summed as a double so the average below keeps its fraction: counts 4, 4
            // and 5 average to 4.33, which is not 4, so the error is raised.
            double vertexCountTotal = 0;

            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCountTotal = vertexCountTotal + meshes[i].Vertices.Count;
            }


            if ((vertexCountTotal / meshes.Count) != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires meshes to have the same topology.");
            }
            else
            {
                // A single mesh forms no pair, so nothing is output.
                if (meshes.Count == 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                }
                else
                {
                    if ((type < 0) || (type > 3))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                        type = 0;
                    }

                    // The absolute value is taken first, then an even value is raised by one: −4
                    // becomes 4 and then 5, 0 becomes 1, and 3 stays 3.
                    degree = Math.Abs(degree);
                    if ((degree <= 0) || (degree % 2 == 0))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                        degree = degree + 1;
                    }

                    // This test matches the one that picks the straight-line branch below, where
                    // weighting has no effect, so the user only gets a warning.
                    if ((!(type != 0 && meshes.Count >= 3) || degree == 1) && weighted)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                    }


                    // Each fitted path and each of its pieces is reparameterized to 0..1, so a
                    // factor can be used directly as a curve parameter.
                    Interval domain = new Interval(0.0, 1.0);

                    Rhino.Geometry.NurbsCurve tweenPath = null;
                    Rhino.Geometry.CurveKnotStyle uniform = Rhino.Geometry.CurveKnotStyle.Uniform;
                    Rhino.Geometry.CurveKnotStyle chord = Rhino.Geometry.CurveKnotStyle.Chord;
                    Rhino.Geometry.CurveKnotStyle sqrRt = Rhino.Geometry.CurveKnotStyle.ChordSquareRoot;
                    List<Rhino.Geometry.CurveKnotStyle> interpolation = new List<Rhino.Geometry.CurveKnotStyle>();


                    // List order matters: interpolation[type − 1] maps type 1 to Chord, 2 to
                    // ChordSquareRoot and 3 to Uniform.
                    if (!(type == 0 && meshes.Count < 3 && degree == 1))
                    {
                        interpolation.Add(chord);
                        interpolation.Add(sqrRt);
                        interpolation.Add(uniform);
                    }



                    // Pairs form the outer loop and factors the inner loop, so output is grouped
                    // by pair. With 3 meshes and factors 0.25 and 0.75, the order is pair 0 at
                    // 0.25, pair 0 at 0.75, pair 1 at 0.25, pair 1 at 0.75.
                    for (int m = 0; m < (meshes.Count - 1); m++)
                    {
                        for (int k = 0; k < factors.Count; k++)
                        {
                            Rhino.Geometry.Point3d[] tweenArray = new Point3d[meshes[0].Vertices.Count];

                            // A straight blend is used for type 0, for fewer than three meshes, or
                            // for degree 1. Each vertex moves the factor's share of the way from
                            // mesh m to mesh m + 1, so (0,0,0) to (4,0,0) at 0.25 gives (1,0,0).
                            if (!(type != 0 && meshes.Count >= 3) || degree == 1)
                            {
                                Rhino.Geometry.Point3d[] p1 = meshes[m].Vertices.ToPoint3dArray();
                                Rhino.Geometry.Point3d[] p2 = meshes[m + 1].Vertices.ToPoint3dArray();

                                for (int i = 0; i < p1.Length; i++)
                                {
                                    Rhino.Geometry.Vector3d difference = (p2[i] - p1[i]) * factors[k];
                                    tweenArray[i] = p1[i] + difference;
                                }
                            }
                            else
                            {
                                // In the curved branch each vertex index is handled on its own.
                                // The curve runs through the vertex's position in all meshes, even
                                // though only pair m is output, so the neighbouring meshes bend
                                // the in-between motion.
                                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                                {
                                    List<Point3d> vertices = new List<Point3d>();

                                    for (int j = 0; j < meshes.Count; j++)
                                    {
                                        Rhino.Geometry.Point3d temp = (Rhino.Geometry.Point3d)meshes[j].Vertices[i];

                                        vertices.Add(temp);
                                    }

                                    if (type == 0)
                                    {
                                        Rhino.Geometry.Polyline tweenLine = new Polyline(vertices);
                                        tweenPath = tweenLine.ToNurbsCurve();
                                    }
                                    else
                                    {
                                        // CreateInterpolatedCurve can return null; the null check
                                        // below then falls back to a straight blend for this
                                        // vertex only.
                                        Rhino.Geometry.Curve tweenCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(vertices, degree, interpolation[type - 1]);
                                        tweenPath = tweenCurve == null ? null : tweenCurve.ToNurbsCurve();
                                    }
                                    if (tweenPath == null)
                                    {
                                        tweenArray[i] = vertices[m] + (vertices[m + 1] - vertices[m]) * factors[k];
                                        continue;
                                    }
                                    tweenPath.Domain = domain;

                                    List<double> splitParameters = new List<double>();
                                    // Only interior positions are used. The closest-point
                                    // parameter of position j marks where piece j − 1 ends and
                                    // piece j begins, so 4 meshes give 2 split parameters and 3
                                    // pieces.
                                    for (int j = 1; j < vertices.Count - 1; j++)
                                    {
                                        double temp = 0.0;
                                        tweenPath.ClosestPoint(vertices[j], out temp);

                                        splitParameters.Add(temp);
                                    }

                                    Rhino.Geometry.Curve[] segments = tweenPath.Split(splitParameters);

                                    // If Split fails or returns a different number of pieces than
                                    // there are pairs, segments[m] would not match this pair, so
                                    // the straight blend is used instead.
                                    if (segments == null || segments.Length != vertices.Count - 1)
                                    {
                                        tweenArray[i] = vertices[m] + (vertices[m + 1] - vertices[m]) * factors[k];
                                        continue;
                                    }
                                    // Resetting this piece's domain makes the factor a parameter
                                    // over just this pair's span.
                                    segments[m].Domain = domain;
                                    // Weighted spacing follows the curve's parameterization.
                                    // Unweighted treats the factor as a share of the piece's
                                    // length, so 0.5 is its length midpoint.
                                    if (weighted)
                                    {
                                        tweenArray[i] = segments[m].PointAt(factors[k]);
                                    }
                                    else
                                    {
                                        tweenArray[i] = segments[m].PointAtNormalizedLength(factors[k]);
                                    }
                                }
                            }

                            // The new mesh takes mesh m's faces unchanged, so vertex i must mean
                            // the same point in every input mesh for the faces to fit.
                            Rhino.Geometry.Mesh tweenMesh = new Rhino.Geometry.Mesh();

                            tweenMesh.Vertices.AddVertices(tweenArray);
                            tweenMesh.Faces.AddFaces(meshes[m].Faces.ToArray());

                            tweenMesh.Normals.ComputeNormals();
                            tweenMesh.FaceNormals.ComputeFaceNormals();
                            tweenMesh.Compact();

                            tweenList.Add(tweenMesh);
                        }
                    }
                    DA.SetDataList(0, tweenList);
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return (Properties.Resources.PfTwnConMshsIcon);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps the component off the toolbar; the fixed Guid below is what lets
                // existing definitions still find it.
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{47984E90-4E7B-47f7-834C-99109A138A10}"); }
        }
    }
}
