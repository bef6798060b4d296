/*
 * Builds a layered array of twisted boxes that fill the space between a sequence of meshes sharing
 * one vertex and face layout. Each vertex index is traced through the meshes as a path, either
 * straight segments or an interpolated curve. Intermediate meshes are then sampled along those
 * paths at the {w} parameters. Every pair of consecutive sampled layers is joined face by face,
 * and the matching face corners below and above form the eight points of one GH_TwistedBox.
 * Grasshopper calls the registration methods once and SolveInstance on each solve, which reads
 * inputs by their registration index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
	public class TwistedBoxThroughMeshes : GH_Component 
	{
		/// <summary>
		/// Passes the display name, nickname and description, plus the tab and panel ("Braravel",
		/// "Twisted Box") the component appears under.
		/// </summary>
		public TwistedBoxThroughMeshes() 
			: base("Twisted Box Through Meshes", "TBoxThruMshs", 
				"Create a layered array of connected twisted boxes through a set of meshes from the faces, works on quad and triangle faces. " +
				"Meshes must have the same topology.", 
				"Braravel", "Twisted Box") { } 
		
		/// <summary>
		/// Registration order fixes the indices 0 to 7 that SolveInstance reads with DA.GetData, so
		/// reordering here means changing those indices too.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddMeshParameter("Meshes", "M", "Set of meshes to create twisted box array through", GH_ParamAccess.list);
			// The default gives three layers at start, middle and end, and therefore two rows of
			// boxes.
			pManager.AddNumberParameter("Parameters W", "w",
				"Division parameters through meshes {w} domain ({w}0.0 = Mesh at M start, {w}1.0 = Mesh at M end), unless Normalized is False" + Environment.NewLine + Environment.NewLine +
				"For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
				GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
			pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {w} parameters are ({w}0.0 = Mesh at index 0, {w}Index number of last mesh = Mesh at last index)" + Environment.NewLine + Environment.NewLine +
				"For best results {w} parameters should be between 0 and the index of the last mesh, in numerical order, and non duplicate",
				GH_ParamAccess.item, true);
			pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {w} distribution is evaluated along the interpolation path without considering the locations of the input mesh set", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input mesh set and the interpolation path curvature", GH_ParamAccess.item, false);
			pManager.AddBooleanParameter("Loopback", "L", "If True, allow the parameters {w} interpolation path to continue from the end back to the start as a closed loop" + Environment.NewLine +
				"(if Normalized is False, increase the division parameters {w} range maximum by 1)", GH_ParamAccess.item, false);
			pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
			// Type 0 builds straight polylines, while types 1 to 3 pick entries 0 to 2 of the knot
			// style list built in SolveInstance.
			pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine +
				"0 = Linear" + Environment.NewLine +
				"1 = Chord" + Environment.NewLine +
				"2 = Square Root" + Environment.NewLine + 
				"3 = Uniform", GH_ParamAccess.item, 0);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			Parameter_TwistedBox param = new Parameter_TwistedBox();
			// This is output index 0, filled by DA.SetDataList at the end of SolveInstance.
			pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array through meshes", GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			List<Mesh> Meshes = new List<Mesh>();
			DA.GetDataList(0, Meshes);

			List<double> W = new List<double>();
			DA.GetDataList(1, W);

			bool Normalized = false;
			DA.GetData(2, ref Normalized);

			bool Equalized = false;
			DA.GetData(3, ref Equalized);

			bool Weighted = false;
			DA.GetData(4, ref Weighted);

			bool Loopback = false;
			DA.GetData(5, ref Loopback);

			int Degree = 0;
			DA.GetData(6, ref Degree);

			int interpolationtype = 0;
			DA.GetData(7, ref interpolationtype);

			List<GH_TwistedBox> Miu = new List<GH_TwistedBox>();

			// The topology test compares the mean vertex count with the first mesh's count, and
			// face layouts are not compared. Counts 8, 8, 8 average 8 and pass, while 8, 8, 6
			// average about 7.33 and fail.
			double countvcheck = 0;
			for (int i = 0; i < Meshes.Count; i++)
			{
				countvcheck += Meshes[i].Vertices.Count;
			}

			if ((countvcheck / Meshes.Count) != Meshes[0].Vertices.Count)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires meshes to have the same topology.");
			}
			else
			{
				if (Meshes.Count == 1)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires atleast two meshes.");
				}
				else
				{
					if (interpolationtype < 0 || interpolationtype > 3)
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
						interpolationtype = 0;
					}

					// Negative degrees are made positive first, then zero or even values go up by
					// one: 0 becomes 1, 4 becomes 5, and -2 becomes 2 and then 3.
					Degree = Math.Abs(Degree);
					if (Degree <= 0 || Degree % 2 == 0)
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
						Degree += 1;
					}

					// This is only a warning, since these settings lead to the straight-blend
					// branch below, which ignores Weighted. The exception is Loopback, where the
					// appended mesh can raise the count to three.
					if (Weighted == true && Equalized == false)
					{
						if (interpolationtype == 0 || Meshes.Count < 3 || Degree == 1)
						{
							AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
						}
					}

					if (Loopback == true)
					{
						// Appending the first mesh makes every vertex path end where it started.
						// All later counts include this extra mesh, so 3 meshes with Loopback
						// normalize W 1.0 to index 3.
						Meshes.Add(Meshes[0]);
					}

					// A single parameter gets 0 inserted before it so there are at least two
					// layers and one row of boxes; {0.5} becomes {0, 0.5}.
					if (W.Count == 1)
					{
						W.Insert(0, 0);
					}

					List<Mesh> OwO = new List<Mesh>();
					Interval intv = new Interval(0, 1);
					NurbsCurve nurb = null;

					List<NurbsCurve> nurbs = new List<NurbsCurve>();
					List<Rhino.Geometry.CurveKnotStyle> interpolation =
						new List<Rhino.Geometry.CurveKnotStyle>();

					// With these settings and Equalized off, no vertex curves are built. The linear
					// branch below is always taken in this case, and it does not read nurbs.
					if (interpolationtype == 0 && Meshes.Count < 3 && Degree == 1 && Equalized == false)
					{

					}
					else
					{
						// Index interpolationtype - 1 picks from this list: 1 is Chord, 2 is
						// ChordSquareRoot and 3 is Uniform. With Loopback the periodic styles are
						// used, so each path closes as a periodic curve.
						if (Loopback == false)
						{
							Rhino.Geometry.CurveKnotStyle cnuno =
								Rhino.Geometry.CurveKnotStyle.Chord;
							Rhino.Geometry.CurveKnotStyle cndos =
								Rhino.Geometry.CurveKnotStyle.ChordSquareRoot;
							Rhino.Geometry.CurveKnotStyle cntres =
								Rhino.Geometry.CurveKnotStyle.Uniform;

							interpolation.Add(cnuno);
							interpolation.Add(cndos);
							interpolation.Add(cntres);
						}
						else
						{
							Rhino.Geometry.CurveKnotStyle cnuno =
								Rhino.Geometry.CurveKnotStyle.ChordPeriodic;
							Rhino.Geometry.CurveKnotStyle cndos =
								Rhino.Geometry.CurveKnotStyle.ChordSquareRootPeriodic;
							Rhino.Geometry.CurveKnotStyle cntres =
								Rhino.Geometry.CurveKnotStyle.UniformPeriodic;

							interpolation.Add(cnuno);
							interpolation.Add(cndos);
							interpolation.Add(cntres);
						}

						// One path is built per vertex index, and point j is that vertex in mesh
						// j, so nurbs[i] runs through every mesh's copy of vertex i in list order.
						for (int i = 0; i < Meshes[0].Vertices.Count; i++)
						{
							List<Point3d> lp = new List<Point3d>();
							for (int j = 0; j < Meshes.Count; j++)
							{
								Point3d jpts = Meshes[j].Vertices[i];
								lp.Add(jpts);
							}

							if (interpolationtype == 0)
							{
								Polyline poli = new Polyline(lp);
								nurb = poli.ToNurbsCurve();
							}
							else
							{
								Curve cinterp =
									Curve.CreateInterpolatedCurve(lp, Degree,
									interpolation[interpolationtype - 1]);
								// Points that leave no interpolated path (too few distinct ones) get the straight
								// path through them instead.
								nurb = cinterp == null ? new Polyline(lp).ToNurbsCurve() : cinterp.ToNurbsCurve();
							}
							// Reparameterizing to 0..1 lets Equalized mode evaluate every path
							// with the same W value.
							nurb.Domain = intv;
							nurbs.Add(nurb);
						}
					}

					if (Equalized == false)
					{
						// Maps W from 0..1 onto mesh index space 0..Count-1, so with 3 meshes 0.5
						// becomes 1.0, the middle mesh.
						if (Normalized == true)
						{
							double nmrmin = 0;
							double nmrmax = 1;
							double wmin = 0;
							double wmax = (Meshes.Count - 1);

							for (int i = 0; i < W.Count; i++)
							{
								W[i] = wmin + ((W[i] - nmrmin) * (wmax - wmin)) /
									(nmrmax - nmrmin);
							}
						}

						List<int> iw = new List<int>();
						List<double> nw = new List<double>();

						// Each W splits into a segment index iw (blend from mesh iw to iw+1) and a
						// fraction nw. At or below 0 it clamps to (0, 0), and at or above Count-1
						// to (Count-2, 1). With 3 meshes, 1.25 gives (1, 0.25) and exactly 1.0
						// gives (1, 0).
						for (int i = 0; i < W.Count; i++)
						{
							int tempiw = 0;
							double tempnw = 0;

							if (W[i] <= 0)
							{
								tempiw = 0;
								tempnw = 0;
							}
							else if (W[i] >= Meshes.Count - 1)
							{
								tempiw = Meshes.Count - 2;
								tempnw = 1;
							}
							else
							{
								tempiw = (int)Math.Floor(W[i]);
								tempnw = W[i] % 1;
							}
							iw.Add(tempiw);
							nw.Add(tempnw);
						}

						// Straight blending is used when the paths have no curvature: linear type,
						// fewer than three meshes, or degree 1.
						if (interpolationtype == 0 || Meshes.Count < 3 || Degree == 1)
						{
							// linear interpolation between adjacent meshes
							for (int i = 0; i < W.Count; i++)
							{
								Mesh interpmesh = new Mesh();
								Point3d[] interppts = new Point3d[Meshes[0].Vertices.Count];
								Point3d[] pt_i = Meshes[iw[i]].Vertices.ToPoint3dArray();
								Point3d[] pt_j = Meshes[iw[i] + 1].Vertices.ToPoint3dArray();

								for (int j = 0; j < pt_i.Length; j++)
								{
									// Each vertex moves the fraction nw from its place in mesh iw
									// toward mesh iw+1; nw 0.25 from (0,0,0) to (4,0,0) gives
									// (1,0,0).
									Vector3d v = (pt_j[j] - pt_i[j]) * nw[i];
									interppts[j] = pt_i[j] + v;
								}

								// Fractions within 0.0001 of a segment end reuse that input mesh
								// instead of the blended points.
								if (nw[i] < 0.0001)
								{
									interpmesh = Meshes[iw[i]];
								}
								else if (nw[i] > 0.9999)
								{
									interpmesh = Meshes[iw[i] + 1];
								}
								else
								{
									interpmesh.Vertices.AddVertices(interppts);
									// Faces are copied from the source mesh, which fits the new
									// vertices because all meshes share one vertex order.
									interpmesh.Faces.AddFaces(Meshes[iw[i]].Faces.ToArray());
								}
								// When an input mesh was reused above, normals and compaction run
								// on that same mesh object.
								interpmesh.Normals.ComputeNormals();
								interpmesh.FaceNormals.ComputeFaceNormals();
								interpmesh.Compact();

								OwO.Add(interpmesh);
							}
						}
						else
						{
							List<Curve> crvw = new List<Curve>();

							// Each vertex path is cut at the parameters closest to the interior
							// meshes' copies of that vertex, so piece k runs from mesh k to mesh
							// k+1. The leading 0 is the domain start.
							for (int i = 0; i < Meshes[0].Vertices.Count; i++)
							{
								List<double> ts = new List<double> { 0 };
								for (int j = 1; j < Meshes.Count - 1; j++)
								{
									double p = 0;
									nurbs[i].ClosestPoint(Meshes[j].Vertices[i], out p);
									ts.Add(p);
								}
								Curve[] splitcrv = nurbs[i].Split(ts);
								// A path through repeated points splits into fewer pieces; its pieces are left
								// empty and blended straight below.
								if (splitcrv == null || splitcrv.Length != Meshes.Count - 1)
								{
									splitcrv = new Curve[Meshes.Count - 1];
								}

								// Pieces are stored flat, Count-1 per vertex, and vertex step,
								// segment iw sits at step*(Count-1)+iw. With 4 meshes, vertex 2,
								// segment 1 is index 7.
								crvw.AddRange(splitcrv);
							}

							for (int i = 0; i < W.Count; i++)
							{
								Mesh interpmesh = new Mesh();
								Point3d[] interppts = new Point3d[Meshes[0].Vertices.Count];

								for (int step = 0; step < Meshes[0].Vertices.Count; step++)
								{
									// An empty slot marks a path that failed to split, so this
									// vertex is blended straight between the two meshes.
									if (crvw[(step * (Meshes.Count - 1)) + iw[i]] == null)
									{
										Point3d pa = Meshes[iw[i]].Vertices[step];
										Point3d pb = Meshes[iw[i] + 1].Vertices[step];
										interppts[step] = pa + (pb - pa) * nw[i];
										continue;
									}
									// Each piece is reset to 0..1 so that nw can serve directly as
									// its parameter.
									crvw[(step * (Meshes.Count - 1)) + iw[i]].Domain = intv;
									// Weighted evaluates by parameter, so spacing follows the
									// curve's parameterization. Otherwise nw is a fraction of arc
									// length, which spaces points evenly along the piece.
									if (Weighted == true)
									{
										interppts[step] = crvw[(step * (Meshes.Count - 1)) + iw[i]].PointAt(nw[i]);
									}
									else
									{
										interppts[step] = crvw[(step * (Meshes.Count - 1)) + iw[i]].PointAtNormalizedLength(nw[i]);
									}
								}

								// Here only exact ends reuse input meshes, unlike the 0.0001
								// tolerance of the straight branch.
								if (nw[i] <= 0)
								{
									interpmesh = Meshes[iw[i]];
								}
								else if (nw[i] >= 1)
								{
									interpmesh = Meshes[iw[i] + 1];
								}
								else
								{
									interpmesh.Vertices.AddVertices(interppts);
									interpmesh.Faces.AddFaces(Meshes[iw[i]].Faces.ToArray());
								}

								interpmesh.Normals.ComputeNormals();
								interpmesh.FaceNormals.ComputeFaceNormals();
								interpmesh.Compact();

								OwO.Add(interpmesh);
							}
						}
					}
					else
					{
						// Equalized evaluates whole paths with 0..1 values, so unnormalized W is
						// scaled down from index space; with 3 meshes, 1 becomes 0.5.
						if (Normalized == false)
						{
							double nmrmin = 0;
							double nmrmax = (Meshes.Count - 1);
							double wmin = 0;
							double wmax = 1;

							for (int i = 0; i < W.Count; i++)
							{
								W[i] = wmin + ((W[i] - nmrmin) * (wmax - wmin)) /
									(nmrmax - nmrmin);
							}
						}

						for (int i = 0; i < W.Count; i++)
						{
							Mesh interpmesh = new Mesh();
							Point3d[] interppts = new Point3d[Meshes[0].Vertices.Count];

							for (int j = 0; j < Meshes[0].Vertices.Count; j++)
							{
								// The same W is applied to every whole vertex path, regardless of
								// where the middle meshes lie along it.
								if (Weighted == true)
								{
									interppts[j] = nurbs[j].PointAt(W[i]);
								}
								else
								{
									interppts[j] = nurbs[j].PointAtNormalizedLength(W[i]);
								}
							}

							// End values reuse the first and last input meshes directly.
							if (W[i] <= 0)
							{
								interpmesh = Meshes[0];
							}
							else if (W[i] >= 1)
							{
								interpmesh = Meshes[Meshes.Count - 1];
							}
							else
							{
								interpmesh.Vertices.AddVertices(interppts);
								interpmesh.Faces.AddFaces(Meshes[0].Faces.ToArray());
							}
							interpmesh.Normals.ComputeNormals();
							interpmesh.FaceNormals.ComputeFaceNormals();
							interpmesh.Compact();

							OwO.Add(interpmesh);
						}
					}

					// Consecutive layers are joined face by face, so L layers and F faces yield
					// (L-1)*F boxes; 3 layers and 10 faces give 20. Face index j from Meshes[0]
					// indexes each layer's faces, relying on every layer keeping that face order.
					for (int i = 0; i < OwO.Count - 1; i++)
					{
						Point3d[] ptsm1 = OwO[i].Vertices.ToPoint3dArray();
						Point3d[] ptsp1 = OwO[i + 1].Vertices.ToPoint3dArray();

						for (int j = 0; j < Meshes[0].Faces.Count; j++)
						{
							// Quad corners go A to D on the lower layer, then A to D on the upper
							// layer.
							if (Meshes[0].Faces[j].IsQuad == true)
							{
								List<Point3d> pts = new List<Point3d>();
								pts.Add(ptsm1[OwO[i].Faces[j].A]);
								pts.Add(ptsm1[OwO[i].Faces[j].B]);
								pts.Add(ptsm1[OwO[i].Faces[j].C]);
								pts.Add(ptsm1[OwO[i].Faces[j].D]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].A]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].B]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].C]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].D]);

								GH_TwistedBox gh_pupfish = new GH_TwistedBox(pts);
								Miu.Add(gh_pupfish);
							}
							else
							{
								// Triangles repeat corner A as the fourth point on each layer so
								// the box still gets eight points.
								List<Point3d> pts = new List<Point3d>();
								pts.Add(ptsm1[OwO[i].Faces[j].A]);
								pts.Add(ptsm1[OwO[i].Faces[j].B]);
								pts.Add(ptsm1[OwO[i].Faces[j].C]);
								pts.Add(ptsm1[OwO[i].Faces[j].A]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].A]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].B]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].C]);
								pts.Add(ptsp1[OwO[i + 1].Faces[j].A]);

								GH_TwistedBox gh_pupfish = new GH_TwistedBox(pts);
								Miu.Add(gh_pupfish);
							}
						}
					}
					DA.SetDataList(0, Miu);
				}
			}
		}

		protected override System.Drawing.Bitmap Icon
		{
			// The icon image comes from the assembly's resources.
			get { return Braravel.Properties.Resources.PfTBoxThruMshsIcon; }
		}

		/// <summary>
		/// Places the component in the third group of its panel.
		/// </summary>
		public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

		public override Guid ComponentGuid
		{
			// Grasshopper uses this fixed identifier to match the component in saved definitions,
			// so changing it breaks documents that contain it.
			get { return new Guid("d6f1dc0b-ecbe-490b-8050-0295ba1fa4e9"); }
		}
	}
}
