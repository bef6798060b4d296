/*
 * Builds layers of twisted boxes between a list of meshes that share the same vertex numbering and
 * face layout. For each neighbouring pair of input meshes, it makes one in-between mesh for each
 * {w} parameter. That mesh comes either from straight blending of matching vertices or from
 * sampling a curve interpolated through the matching vertex of every mesh. The in-between meshes
 * are stored pair by pair, and each face of two neighbouring layers within one pair becomes one
 * eight-point box. Inputs are read by index in the order they are registered, so registration
 * order and the GetData indices must stay in step.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;
using SquishyXMorphs;
namespace Braravel.Components
{
    namespace Components_TwistedBox
    {
        namespace _3_TwistedBox
        {
            /// <summary>
            /// Grasshopper component that turns matching faces of successive mesh layers into
            /// twisted boxes; all of the work happens in SolveInstance.
            /// </summary>
            public class TwistedBoxConsecutiveMeshes_OBSOLETE : GH_Component
            {//Base Constructor
                /// <summary>
                /// Passes name, nickname, description, category and subcategory to the base
                /// component.
                /// </summary>
                public TwistedBoxConsecutiveMeshes_OBSOLETE()
                  : base("Twisted Box Consecutive Meshes", "TBoxConMshs",
                    "Create a layered array of connected twisted boxes consecutively between a set of meshes from the faces, works on quad and triangle faces. Meshes must have the same topology.",
                    "Braravel", "Twisted Box")
                {
                }
                //Creates Input Parameters
                protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
                {
                    // Input 0, read as a list; every mesh is indexed with the vertex and face
                    // numbering of the first one.
                    pManager.AddMeshParameter("Meshes", "M", "Set of meshes to create twisted box array between", GH_ParamAccess.list);
                    // Input 1; with the default 0, 0.5, 1 each pair of meshes gets three layers,
                    // the first at mesh i and the last at mesh i + 1.
                    pManager.AddNumberParameter("Parameters W", "w", "Division parameters between each meshes {w} domain (" +
                                                "{w}0.0 = Mesh at M, {w}1.0 = Mesh at M +1)" + Environment.NewLine + Environment.NewLine +
                                                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.5, 1 });
                    // Input 2, only used when the curved path is taken; it switches between
                    // sampling by curve parameter and sampling by normalised arc length.
                    pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input mesh set and the interpolation path curvature", GH_ParamAccess.item, false);
                    // Input 3, passed to Curve.CreateInterpolatedCurve after SolveInstance makes
                    // it positive and odd.
                    pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
                    // Input 4; values 1 to 3 index the knot style list built in SolveInstance, and
                    // 0 leads to straight blending.
                    pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine +
                                                                          "0 = Linear" + Environment.NewLine +
                                                                          "1 = Chord" + Environment.NewLine +
                                                                          "2 = Square Root" + Environment.NewLine +
                                                                          "3 = Uniform", GH_ParamAccess.item, 0);
                }
                //Create Output Parameters
                protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
                {
                    // The output uses the plugin's twisted box parameter type so the list of
                    // GH_TwistedBox values can be passed downstream.
                    Parameter_TwistedBox param = new Parameter_TwistedBox();
                    pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array consecutively between meshes", GH_ParamAccess.list);
                }//Solve Instance

                //PARAMETER DISTRIBUTION = 0 linerar, 1 chord, 2 square root, 3 uniform
                protected override void SolveInstance(IGH_DataAccess DA)
                {
                    //Input Variables
                    List<Mesh> M_meshes = new List<Mesh>();
                    List<double> W_params = new List<double>();
                    bool H_weight = new bool();
                    int D_deg = new int();
                    int I_intType = new int();

                    // Indices 0 to 4 match the registration order of the inputs.
                    DA.GetDataList<Mesh>(0, M_meshes);
                    DA.GetDataList<double>(1, W_params);
                    DA.GetData<bool>(2, ref H_weight);
                    DA.GetData<int>(3, ref D_deg);
                    DA.GetData<int>(4, ref I_intType);

                    //Output Variable
                    List<GH_TwistedBox> TB_boxes = new List<GH_TwistedBox>();
                    // Held as a double so the mean vertex count below is not rounded down by
                    // integer division.
                    double verticeCount = 0;

                    for (int i = 0; i < M_meshes.Count; i++)
                    {
                        verticeCount += M_meshes[i].Vertices.Count;
                    }

                    // Compares the mean vertex count with the first mesh's count; counts 4 and 4
                    // give a mean of 4 and pass, counts 3 and 5 give 4, which differs from 3, so
                    // the error is raised and no output is set.
                    if (verticeCount / M_meshes.Count != M_meshes[0].Vertices.Count)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Meshes requires meshes to have the same topology.");
                    }
                    else if (M_meshes.Count == 1)
                    {
                        // A single mesh has no pair to fill between, so no boxes are made.
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Meshes requires atleast two meshes.");
                    }
                    else
                    {
                        // Out-of-range types fall back to 0 instead of failing, which keeps
                        // distributions[I_intType - 1] inside indices 0 to 2.
                        if (I_intType > 3 || I_intType < 0)
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                            I_intType = 0;
                        }

                        D_deg = Math.Abs(D_deg); //ensures positive number

                        // After Math.Abs only even values, 0 included, reach this branch, and
                        // adding one makes them odd: 4 becomes 5, -2 becomes 3, 0 becomes 1.
                        if (D_deg <= 0 || D_deg % 2 == 0)
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                            D_deg += 1;
                        }

                        // This is the same test as the branch choice further down (type 0, fewer
                        // than three meshes, or degree 1), so the warning appears exactly when
                        // Weighted is set but straight blending will be used.
                        if ((!(I_intType != 0 && M_meshes.Count >= 3) || D_deg == 1) && H_weight == true)
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires" +
                                                                                 " a {w} interpolation path with curvature.");
                        }

                        //Inserts zero if theres only one parameter
                        //W_params should always have atleast two parameters
                        if (W_params.Count == 1)
                        {
                            // A lone value such as 0.5 becomes 0, 0.5, so each pair yields at
                            // least two layers and therefore at least one layer of boxes.
                            W_params.Insert(0, 0);
                        }

                        // Holds every in-between mesh in pair-major order: the mesh for pair i and
                        // parameter j sits at index i * W_params.Count + j, which the box loop
                        // relies on.
                        List<Mesh> meshes = new List<Mesh>();
                        Interval baseDomain = new Interval(0.0, 1.0);
                        NurbsCurve interpolation = null;
                        List<CurveKnotStyle> distributions = new List<CurveKnotStyle>();
                        // The list maps interpolation type 1 to Chord, 2 to ChordSquareRoot and 3
                        // to Uniform; the curved branch only runs for types 1 to 3 with at least
                        // three meshes and a degree other than 1, and this test is always true in
                        // that case.
                        if (!(I_intType == 0 && M_meshes.Count < 3) || D_deg != 1)
                        {
                            CurveKnotStyle chord = CurveKnotStyle.Chord;
                            CurveKnotStyle squRoot = CurveKnotStyle.ChordSquareRoot;
                            CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                            distributions.Add(chord);
                            distributions.Add(squRoot);
                            distributions.Add(uniform);
                        }

                        //Generates Additionally Weighted Meshes between all input meshes 
                        for (int i = 0; i < M_meshes.Count - 1; i++)
                        {
                            // Every parameter, including 0 and 1, makes its own mesh, so when both
                            // are given the last layer of pair i and the first layer of pair i + 1
                            // are separate meshes in the same place.
                            for (int j = 0; j < W_params.Count; j++)
                            {
                                // One point per vertex of the first mesh; every branch below sets
                                // slot k before moving to the next vertex.
                                Point3d[] nPts = new Point3d[M_meshes[0].Vertices.Count];
                                // Straight blending covers type 0, fewer than three meshes and
                                // degree 1; otherwise each vertex follows a curve through its
                                // positions on all meshes.
                                if (!(I_intType != 0 && M_meshes.Count >= 3) || D_deg == 1)
                                {
                                    Point3d[] v0 = M_meshes[i].Vertices.ToPoint3dArray();
                                    Point3d[] v1 = M_meshes[i + 1].Vertices.ToPoint3dArray();

                                    for (int k = 0; k < v0.Length; k++)
                                    {
                                        // w is not clamped here, so w = 1.5 lands beyond mesh i +
                                        // 1; for v0 (0,0,0), v1 (2,0,0) and w 0.5 the result is
                                        // (1,0,0).
                                        Vector3d vect = v1[k] - v0[k];
                                        vect *= W_params[j];
                                        nPts[k] = v0[k] + vect;
                                    }
                                }
                                else
                                {
                                    for (int k = 0; k < M_meshes[0].Vertices.Count; k++)
                                    {
                                        // Collects vertex k of every mesh in order, so verts[i]
                                        // and verts[i + 1] are this vertex on the current pair.
                                        List<Point3d> verts = new List<Point3d>();

                                        for (int l = 0; l < M_meshes.Count; l++)
                                        {
                                            Point3d pt = (Point3d)M_meshes[l].Vertices[k];
                                            verts.Add(pt);
                                        }

                                        if (I_intType == 0)
                                        {
                                            Polyline poly = new Polyline(verts);
                                            interpolation = poly.ToNurbsCurve();
                                        }
                                        else
                                        {
                                            // Only types 1 to 3 reach here, so I_intType - 1 is
                                            // always 0 to 2.
                                            Curve temp = Curve.CreateInterpolatedCurve(verts, D_deg, distributions[I_intType - 1]);
                                            // Repeated points can leave no path; this vertex is then
                                            // blended straight from mesh i to mesh i + 1.
                                            if (temp == null)
                                            {
                                                nPts[k] = verts[i] + (verts[i + 1] - verts[i]) * W_params[j];
                                                continue;
                                            }
                                            interpolation = temp.ToNurbsCurve();
                                        }
                                        // The path is normalised to 0-1 before ClosestPoint and
                                        // Trim, so the trim parameters are on a known scale.
                                        interpolation.Domain = baseDomain;

                                        // Records where each interior mesh position sits on the
                                        // 0-1 path; entry l - 1 belongs to verts[l], while the two
                                        // end positions are taken as 0 and 1.
                                        List<double> interpolationParams = new List<double>();
                                        for (int l = 1; l < verts.Count - 1; l++)
                                        {
                                            double param = 0;
                                            interpolation.ClosestPoint(verts[l], out param);
                                            interpolationParams.Add(param);
                                        }

                                        Curve[] splitInt = new Curve[verts.Count - 1];
                                        // The span for pair i runs from verts[i] to verts[i + 1];
                                        // with three meshes and interior parameter p, pair 0 uses
                                        // 0 to p and pair 1 uses p to 1.
                                        double t0 = i == 0 ? baseDomain.Min : interpolationParams[i - 1];
                                        double t1 = i == verts.Count - 2 ? baseDomain.Max : interpolationParams[i];
                                        // Only slot i of the array is filled; a span whose t1 is
                                        // not above t0, or a failed trim, leaves null and the
                                        // vertex is placed at verts[i].
                                        splitInt[i] = t1 > t0 ? interpolation.Trim(t0, t1) : null;
                                        if (splitInt[i] == null)
                                        {
                                            nPts[k] = verts[i];
                                            continue;
                                        }
                                        splitInt[i].Domain = baseDomain; //always want a parameter between it
                                        // Weighted samples by curve parameter, so spacing follows
                                        // how the interpolated curve is parametrised; unweighted
                                        // samples by length, so w 0.5 is the point halfway along
                                        // the span.
                                        if (H_weight == true)
                                        {
                                            nPts[k] = splitInt[i].PointAt(W_params[j]);
                                        }
                                        else
                                        {
                                            // The clamped value is written back into W_params, so
                                            // later vertices and later pairs also use the clamped
                                            // value.
                                            if (W_params[j] < 0)
                                            {
                                                W_params[j] = 0;
                                            }
                                            else if (W_params[j] > 1)
                                            {
                                                W_params[j] = 1;
                                            }

                                            nPts[k] = splitInt[i].PointAtNormalizedLength(W_params[j]);
                                        }
                                    }
                                }

                                // Faces are copied from mesh i, so every layer keeps the input
                                // face order that the box loop matches by index k.
                                Mesh nMesh = new Mesh();
                                nMesh.Vertices.AddVertices(nPts);
                                nMesh.Faces.AddFaces(M_meshes[i].Faces.ToArray());
                                nMesh.Normals.ComputeNormals();
                                nMesh.FaceNormals.ComputeFaceNormals();
                                // Compact runs after the faces are added, so it only drops
                                // vertices no face uses; box corners are read through each layer's
                                // own face indices, which refer to its own vertex list.
                                nMesh.Compact();

                                meshes.Add(nMesh);
                            }
                        }

                        //Removes the addition of interpolation meshes only for between M_meshes
                        for (int i = 0; i < M_meshes.Count - 1; i++)
                        {
                            // Walks neighbouring layers inside pair i only; with three parameters,
                            // pair 0 joins meshes 0-1 and 1-2, pair 1 joins 3-4 and 4-5, and no
                            // box joins index 2 to index 3.
                            for (int j = (W_params.Count * i); j < (W_params.Count * i) + (W_params.Count - 1); j++)
                            {
                                Point3d[] fPts = meshes[j].Vertices.ToPoint3dArray();        //FIRST SET OF MESH VERTS
                                Point3d[] sPts = meshes[j + 1].Vertices.ToPoint3dArray();    //SECOND SET OF MESH VERTS

                                // Face k is judged quad or triangle from the first input mesh,
                                // since all layers share that face list.
                                for (int k = 0; k < M_meshes[0].Faces.Count; k++)
                                {
                                    if (M_meshes[0].Faces[k].IsQuad)
                                    {
                                        List<Point3d> vertices = new List<Point3d>();

                                        // Corners A to D of the lower layer come first, then the
                                        // same corners of the upper layer, giving the eight points
                                        // the box is built from.
                                        vertices.Add(fPts[meshes[j].Faces[k].A]);
                                        vertices.Add(fPts[meshes[j].Faces[k].B]);
                                        vertices.Add(fPts[meshes[j].Faces[k].C]);
                                        vertices.Add(fPts[meshes[j].Faces[k].D]);

                                        vertices.Add(sPts[meshes[j + 1].Faces[k].A]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].B]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].C]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].D]);

                                        GH_TwistedBox box = new GH_TwistedBox(vertices);
                                        // One box per face for each neighbouring layer pair, so 10
                                        // faces, 3 parameters and 3 meshes give 10 × 2 × 2 = 40
                                        // boxes.
                                        TB_boxes.Add(box);
                                    }
                                    else
                                    {
                                        List<Point3d> vertices = new List<Point3d>();

                                        // A triangle repeats corner A as its fourth point on each
                                        // layer so the box still receives eight points.
                                        vertices.Add(fPts[meshes[j].Faces[k].A]);
                                        vertices.Add(fPts[meshes[j].Faces[k].B]);
                                        vertices.Add(fPts[meshes[j].Faces[k].C]);
                                        vertices.Add(fPts[meshes[j].Faces[k].A]);

                                        vertices.Add(sPts[meshes[j + 1].Faces[k].A]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].B]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].C]);
                                        vertices.Add(sPts[meshes[j + 1].Faces[k].A]);

                                        GH_TwistedBox box = new GH_TwistedBox(vertices);
                                        TB_boxes.Add(box);
                                    }
                                }
                            }
                        }

                        //Setting Output Parameters
                        DA.SetDataList(0, TB_boxes);
                    }
                }

                //Icon Generation
                protected override System.Drawing.Bitmap Icon
                {
                    get
                    {
                        // The icon is read from the plugin's embedded resources.
                        return Braravel.Properties.Resources.PfTBoxConMshsIcon;
                    }
                }
                //Set Exposure
                public override GH_Exposure Exposure
                {
                    get
                    {
                        // Hidden keeps the component off the ribbon panels.
                        return GH_Exposure.hidden;
                    }
                }

                //Assign Component Guid
                public override Guid ComponentGuid
                {
                    // Grasshopper matches saved components to this class by this value, so it must
                    // stay unchanged.
                    get { return new Guid("ced3d2bf-2c36-48a0-b651-8eb3cdc2484c"); }
                }
            }
        }
    }
}
