/*
 * Grasshopper component that outputs one curve lying between two curves, at a factor along one or
 * two guide curves. SolveInstance optionally rebuilds and refits both input curves the same way,
 * then refits their degree-2 parts to degree 4. It then sweeps both curves as shapes along the
 * guide or guides to make one surface. The factor is mapped into that surface's first parameter
 * domain, and the isocurve there is the output. As in the sliding component, a closed guide paired
 * with an open one is trimmed open before the two-rail sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
	public class TweenTwoCurvesAlongCurve_OBSOLETE_2 : GH_Component
	{
		public TweenTwoCurvesAlongCurve_OBSOLETE_2()
		  : base("Tween Two Curves Along Curve", "Twn2CrvsCrv", "Tween between two curves along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
		{
		}


		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddCurveParameter("Curve A", "A", "Curve along guide curve to tween from", GH_ParamAccess.item);
			pManager.AddCurveParameter("Curve B", "B", "Curve along guide curve to tween to", GH_ParamAccess.item);
			pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from Curve A to Curve B)", GH_ParamAccess.item);

			pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);

			// Item access, so each solve returns a single tween. The default 0.5 asks for the
			// curve midway between the two inputs.
			pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5);
			pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine +
				 "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine + System.Environment.NewLine +
				 "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
				 GH_ParamAccess.item, 0);
			pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine +
				 "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine +
				 "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
				 GH_ParamAccess.item, 0);

			// Only the second guide may be left empty; without it crv2 stays null and the one-rail
			// sweep is used.
			pManager[3].Optional = true;
		}


		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.item);
		}


		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Curve gh_cvA = null;
			if (!DA.GetData(0, ref gh_cvA) || !gh_cvA.IsValid) { return; }
			Curve cvA = null;
			gh_cvA.CastTo(out cvA);
			DA.GetData(0, ref cvA);


			GH_Curve gh_cvB = null;
			if (!DA.GetData(1, ref gh_cvB) || !gh_cvB.IsValid) { return; }
			Curve cvB = null;
			gh_cvB.CastTo(out cvB);
			DA.GetData(1, ref cvB);


			GH_Curve gh_crv = null;
			if (!DA.GetData(2, ref gh_crv) || !gh_crv.IsValid) { return; }
			Curve crv = null;
			gh_crv.CastTo(out crv);
			DA.GetData(2, ref crv);


			GH_Curve gh_crv2 = null;
			Curve crv2 = null;
			// When the optional guide is supplied but invalid, the solve ends; when it is absent,
			// crv2 stays null.
			bool isCrv2Added = (DA.GetData(3, ref gh_crv2));
			if (isCrv2Added)
			{
				if (!DA.GetData(3, ref gh_crv2) || !gh_crv2.IsValid) { return; }
				gh_crv2.CastTo(out crv2);
				DA.GetData(3, ref crv2);
			}


			double amount = 0.0;
			DA.GetData(4, ref amount);
			int refitDegree = 0;
			DA.GetData(5, ref refitDegree);
			int pointSampleCount = 0;
			DA.GetData(6, ref pointSampleCount);


			// Curve A comes first and Curve B second; the sweep takes its shapes in this order,
			// which sets which end of the factor range each curve sits at.
			List<Curve> cvs = new List<Curve> { cvA, cvB };

			for (int i = 0; i < cvs.Count; i++)
			{
				// nurbsification
				if (pointSampleCount > 0)
				{
					// Unlike the sliding component, a failed rebuild does not raise an error here;
					// the unrebuilt curve is kept instead.
					cvs[i] = (Curve)cvs[i].Rebuild(pointSampleCount, cvs[i].Degree, false) ?? cvs[i];
				}
				if (refitDegree > 0)
				{
					// Refitting runs after point sampling, and a failed fit keeps the previous
					// curve.
					cvs[i] = cvs[i].Fit(refitDegree, DocumentTolerance(), DocumentAngleTolerance()) ?? cvs[i];
				}
			}

			List<Curve> cvsfit = new List<Curve>();
			for (int k = 0; k < cvs.Count; k++)
			{
				Curve cvfit;
				// Each curve with several segments is split so that only its degree-2 pieces are
				// refit to degree 4 before rejoining.
				Curve[] segscv = cvs[k].DuplicateSegments();
				if (segscv.Length > 1)
				{
					Point3d stpt = cvs[k].PointAtStart;
					Interval nurdomm = cvs[k].Domain;

					for (int j = 0; j < segscv.Length; j++)
					{
						if (segscv[j].Degree == 2)
						{
							segscv[j] = (segscv[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance()));
						}
					}
					// Only the first joined curve is kept. Its seam is moved back near the
					// original start point, and the original domain is restored so the parameters
					// still match the input.
					Curve[] joinscv = Curve.JoinCurves(segscv);

					double scvR;
					joinscv[0].ClosestPoint(stpt, out scvR);
					joinscv[0].ChangeClosedCurveSeam(scvR);
					joinscv[0].Domain = nurdomm;

					cvfit = joinscv[0];

				}
				else if (cvs[k].Degree == 2)
				{
					// A single degree-2 curve is fit to degree 4 directly; a null result here is
					// added to cvsfit unchanged.
					cvfit = cvs[k].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
				}
				else
				{
					cvfit = cvs[k];
				}
				cvsfit.Add(cvfit);

			}

			Surface tweenSurface = null;

			// tween between two curves along a path

			if (crv2 != null)
			{
				// Some convenience temporary fixes to test things out -------------------- Since RH can't handle curvature continuity when leaving the start/end of closed curves ...
				if (crv.IsClosed == true && crv2.IsClosed == false)
				{
					// Trims the closed guide by tolerance × t of length at both ends on each pass.
					// Cuts grow 1×, 2×, 3× tolerance on the already-trimmed curve until it reads
					// as open.
					int t = 1;
					while (crv.IsClosed == true)
					{
						Point3d closedCrvStartPt = crv.PointAtLength(DocumentTolerance() * t);
						Point3d closedCrvEndPt = crv.PointAtLength(crv.GetLength() - (DocumentTolerance() * t));
						double closedCrvStartPtT;
						double closedCrvEndPtT;
						crv.ClosestPoint(closedCrvStartPt, out closedCrvStartPtT);
						crv.ClosestPoint(closedCrvEndPt, out closedCrvEndPtT);
						Interval closedCrvDomain = new Interval(closedCrvStartPtT, closedCrvEndPtT);
						closedCrvDomain.MakeIncreasing();
						crv = (crv.Trim(closedCrvDomain));
						t++;
						// Stops after 999 passes even if the guide is still closed.
						if (t == 1000)
						{
							break;
						}
					}
				}
				// This is the same trim for the second guide when only it is closed.
				if (crv2.IsClosed == true && crv.IsClosed == false)
				{
					int t = 1;
					while (crv2.IsClosed == true)
					{
						Point3d closedCrvStartPt = crv2.PointAtLength(DocumentTolerance() * t);
						Point3d closedCrvEndPt = crv2.PointAtLength(crv2.GetLength() - (DocumentTolerance() * t));
						double closedCrvStartPtT;
						double closedCrvEndPtT;
						crv2.ClosestPoint(closedCrvStartPt, out closedCrvStartPtT);
						crv2.ClosestPoint(closedCrvEndPt, out closedCrvEndPtT);
						Interval closedCrvDomain = new Interval(closedCrvStartPtT, closedCrvEndPtT);
						closedCrvDomain.MakeIncreasing();
						crv2 = (crv2.Trim(closedCrvDomain));
						t++;
						if (t == 1000)
						{
							break;
						}
					}
				}
				// Two-rail sweep through both fitted shapes, with Curve A first and Curve B
				// second.
				Brep[] tweenbrep = Brep.CreateFromSweep(crv, crv2, cvsfit, true, DocumentTolerance());
				if (tweenbrep == null || tweenbrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

				// Only the first face of the first brep is used. An empty sweep result ends the
				// solve above.
				tweenSurface = tweenbrep[0].Surfaces[0];
			}
			// tween between two curves along a single guide

			else
			{
				// One-rail sweep of both fitted shapes along the single guide; as above, only the
				// first surface of the first brep is used.
				Brep[] tweenbrep = Brep.CreateFromSweep(crv, cvsfit, true, DocumentTolerance());
				if (tweenbrep == null || tweenbrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

				tweenSurface = tweenbrep[0].Surfaces[0];
			}

			// get tween = iso curve of two curves sweep

			double tweenSurfaceV = ((tweenSurface.Domain(0))).ParameterAt(amount);
			// Direction 1 fixes the first parameter and returns the curve along the second
			// direction at that value.
			Curve crvTween = tweenSurface.IsoCurve(1, tweenSurfaceV);

			DA.SetData(0, crvTween);
		}


		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.PfTwn2CrvsCrvIcon;
			}
		}


		public override GH_Exposure Exposure
		{
			// Hidden exposure removes the component from the toolbar, while saved definitions that
			// use it can still load.
			get { return GH_Exposure.hidden; }
		}


		public override Guid ComponentGuid
		{
			// This fixed id is how saved definitions find the component, so it must not change.
			get { return new Guid("5882bfe4-cb24-4d06-9bdd-65cb65da8890"); }
		}

	}
}
