/*
 * Grasshopper component that slides one curve along one or two guide curves and outputs one slid
 * curve per factor. SolveInstance reads the inputs, optionally rebuilds and refits the slide
 * curve, and then refits its degree-2 parts to degree 4. From these it builds one NURBS surface: a
 * two-rail sweep, a sum surface when Align is set with one guide, or a one-rail sweep. Each factor
 * is then mapped into the surface's first parameter domain, and the isocurve at that parameter is
 * output. When two guides differ in being closed, the closed one is first trimmed open before
 * sweeping.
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
	public class SlideCurveAlongCurve_OBSOLETE_3 : GH_Component
	{
		public SlideCurveAlongCurve_OBSOLETE_3()
		  : base("Slide Curve Along Curve", "SlideCrvCrv", "Slide a curve along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
		{
		}


		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddCurveParameter("Curve", "C", "Curve to slide along guide curve", GH_ParamAccess.item);
			pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to slide along", GH_ParamAccess.item);

			pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to slide along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);

			// List access with a default of 0.5, so one solve can return several slid curves, one
			// per factor and in input order.
			pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Slide start, 1.0 = Slide end)", GH_ParamAccess.list, 0.5);
			pManager.AddBooleanParameter("Align", "A", "Align the slide curve to the input curve, when using one guide curve", GH_ParamAccess.item, false);
			pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine +
				 "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine + System.Environment.NewLine +
				 "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped slides, with curvature based control point distribution.",
				 GH_ParamAccess.item, 0);
			pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine +
				 "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine +
				 "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped slides, with uniform control point distribution.",
				 GH_ParamAccess.item, 0);

			// Only the second guide may be left empty; without it crv3C stays null and the
			// one-guide branches are used.
			pManager[2].Optional = true;
		}


		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddCurveParameter("Slid", "S", "Resulting curve slid along curve", GH_ParamAccess.list);
		}


		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Curve gh_crvA = null;
			// A missing or invalid slide curve ends the solve with no output.
			if (!DA.GetData(0, ref gh_crvA) || !gh_crvA.IsValid) { return; }
			Curve crvA = null;
			gh_crvA.CastTo(out crvA);
			DA.GetData(0, ref crvA);


			GH_Curve gh_crvB = null;
			if (!DA.GetData(1, ref gh_crvB) || !gh_crvB.IsValid) { return; }
			Curve crvB = null;
			gh_crvB.CastTo(out crvB);
			DA.GetData(1, ref crvB);


			GH_Curve gh_crv3C = null;
			Curve crv3C = null;
			// When the optional guide is supplied but invalid, the solve ends; when it is absent,
			// crv3C stays null.
			bool iscrv3CAdded = (DA.GetData(2, ref gh_crv3C));
			if (iscrv3CAdded)
			{
				if (!DA.GetData(2, ref gh_crv3C) || !gh_crv3C.IsValid) { return; }
				gh_crv3C.CastTo(out crv3C);
				DA.GetData(2, ref crv3C);
			}

			List<double> amt = new List<double>();
			DA.GetDataList(3, amt);
			bool align = false;
			DA.GetData(4, ref align);
			int refitDegree = 0;
			DA.GetData(5, ref refitDegree);
			int pointSampleCount = 0;
			DA.GetData(6, ref pointSampleCount);


			List<Curve> trail = new List<Curve>();

			// Rebuild or/and fit the input curve
			if (pointSampleCount > 0)
			{
				// Point sampling runs before refitting, so with both options set the refit works
				// on the rebuilt curve. The rebuild keeps the input degree.
				Curve rebuiltA = crvA.Rebuild(pointSampleCount, crvA.Degree, false);
				if (rebuiltA == null)
				{
					// A null rebuild is reported as an error and ends the solve.
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point Sample must be greater than the curve degree.");
					return;
				}
				crvA = rebuiltA;
			}
			if (refitDegree > 0)
			{
				// The fit is kept only if it succeeds; on a null result the curve from the
				// previous step is used.
				crvA = crvA.Fit(refitDegree, DocumentTolerance(), DocumentAngleTolerance()) ?? crvA;
			}

			Curve cvAfit;
			// A curve made of several segments is refit piece by piece, so that only its degree-2
			// parts become degree 4.
			Curve[] segscvA = crvA.DuplicateSegments();
			if (segscvA.Length > 1)
			{
				Point3d stptA = crvA.PointAtStart;
				Interval nurdommA = crvA.Domain;

				for (int i = 0; i < segscvA.Length; i++)
				{
					if (segscvA[i].Degree == 2)
					{
						segscvA[i] = (segscvA[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance()));
					}
				}
				// Only the first joined curve is used, so segments that fail to rejoin into one
				// curve are dropped.
				Curve[] joinscvA = Curve.JoinCurves(segscvA);

				double scvAR;
				// Joining can move the seam and domain of a closed curve. The seam is moved back
				// to the point nearest the original start, and the original domain is restored.
				joinscvA[0].ClosestPoint(stptA, out scvAR);
				joinscvA[0].ChangeClosedCurveSeam(scvAR);
				joinscvA[0].Domain = nurdommA;

				cvAfit = joinscvA[0];

			}
			else if (crvA.Degree == 2)
			{
				// Unlike the mandatory fit above, a null result here leaves cvAfit null.
				cvAfit = crvA.Fit(4, DocumentTolerance(), DocumentAngleTolerance());
			}
			else
			{
				cvAfit = crvA;
			}

			crvA = cvAfit;

			// slide / sweep one or between two curves

			NurbsSurface slideSurf = null;

			if (crv3C != null)
			{
				// Some convenience temporary fixes to test things out -------------------- Since RH can't handle curvature continuity when leaving the start/end of closed curves ...
				if (crvB.IsClosed == true && crv3C.IsClosed == false)
				{
					// Each pass trims tolerance × k of length from both ends of the
					// already-trimmed guide. With a tolerance of 0.01, passes cut 0.01, then 0.02,
					// and so on, until the guide reads as open.
					int k = 1;
					while (crvB.IsClosed == true)
					{
						Point3d CrvStartPt = crvB.PointAtLength(DocumentTolerance() * k);
						Point3d CrvEndPt = crvB.PointAtLength(crvB.GetLength() - (DocumentTolerance() * k));
						double CrvStartPtT;
						double CrvEndPtT;
						crvB.ClosestPoint(CrvStartPt, out CrvStartPtT);
						crvB.ClosestPoint(CrvEndPt, out CrvEndPtT);
						Interval CrvDomain = new Interval(CrvStartPtT, CrvEndPtT);
						CrvDomain.MakeIncreasing();
						crvB = (crvB.Trim(CrvDomain));
						k++;
						// Caps the loop at 999 passes if the guide still reads as closed.
						if (k == 1000)
						{
							break;
						}
					}
				}
				// This is the same trim as above, applied to the second guide when it is the only
				// closed one.
				if (crv3C.IsClosed == true && crvB.IsClosed == false)
				{
					int k = 1;
					while (crv3C.IsClosed == true)
					{
						Point3d CrvStartPt = crv3C.PointAtLength(DocumentTolerance() * k);
						Point3d CrvEndPt = crv3C.PointAtLength(crv3C.GetLength() - (DocumentTolerance() * k));
						double CrvStartPtT;
						double CrvEndPtT;
						crv3C.ClosestPoint(CrvStartPt, out CrvStartPtT);
						crv3C.ClosestPoint(CrvEndPt, out CrvEndPtT);
						Interval CrvDomain = new Interval(CrvStartPtT, CrvEndPtT);
						CrvDomain.MakeIncreasing();
						crv3C = (crv3C.Trim(CrvDomain));
						k++;
						if (k == 1000)
						{
							break;
						}
					}
				}
				// Two-rail sweep with the slide curve as the single shape. Only the first face of
				// the first brep becomes the slide surface.
				Brep[] slidebrep = Brep.CreateFromSweep(crvB, crv3C, crvA, true, DocumentTolerance());
				if (slidebrep == null || slidebrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

				slideSurf = slidebrep[0].Surfaces[0].ToNurbsSurface();
			}
			else if (align == true)
			{
				// Transpose swaps the two parameter directions. The loop below reads each factor
				// in the first direction and takes the isocurve along the second, so this swap
				// decides which curve the factor moves along.
				SumSurface slideSurf3 = SumSurface.Create(crvA, crvB);
				slideSurf = slideSurf3.Transpose().ToNurbsSurface();
			}
			else
			{
				Brep[] slidebrep = Brep.CreateFromSweep(crvB, crvA, true, DocumentTolerance());
				if (slidebrep == null || slidebrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

				slideSurf = slidebrep[0].Surfaces[0].ToNurbsSurface();
			}

			for (int i = 0; i < amt.Count; i++)
			{
				// get curve trail = iso curves of sweep

				double slideSurfV = ((slideSurf.Domain(0))).ParameterAt(amt[i]);
				// Direction 1 holds the first parameter fixed, giving the curve that runs along
				// the second direction at that parameter.
				Curve crvTrail = slideSurf.IsoCurve(1, slideSurfV);
				trail.Add(crvTrail);
			}

			DA.SetDataList(0, trail);
		}

		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.PfSlideCrvCrvIcon;
			}
		}


		public override GH_Exposure Exposure
		{
			// Hidden exposure keeps the component off the toolbar, while existing definitions that
			// use it can still load.
			get { return GH_Exposure.hidden; }
		}


		public override Guid ComponentGuid
		{
			// This fixed id identifies the component in saved definitions, so it must not change.
			get { return new Guid("33fd05c9-89fe-4b09-8f17-2978674bab15"); }
		}

	}
}
