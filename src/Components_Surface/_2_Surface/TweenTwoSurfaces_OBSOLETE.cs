/*
 * Builds one surface between surface A and surface B at a single factor, using only the ruled
 * strip and loft method. Both inputs are transposed and can be resampled or refit; they are then
 * given unit domains and rebuilt to degree 3 where a degree is 2 or less. Matching u isocurves are
 * joined by ruled strips, and the profile at the factor on each strip is lofted, with a closed
 * loft for closed inputs. The result is transposed back before output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._2_Surface
{
  public class TweenTwoSurfaces_OBSOLETE : GH_Component
  {
    public TweenTwoSurfaces_OBSOLETE()
      : base("Tween Two Surfaces", "Twn2Srfs", "Tween between two surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Surface A", "A", "Surface to tween from", GH_ParamAccess.item);
      pManager.AddSurfaceParameter("Surface B", "B", "Surface to tween to", GH_ParamAccess.item);

      pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface A, 1.0 = Surface B)", GH_ParamAccess.item, 0.5);
      pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine + "If true, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points per direction) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Sample Point match method is used. When input surfaces are sampled their control points are recreated by equally dividing each direction by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.item);
    }


    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Surface ghsrf_a = null;
      // Missing or invalid input ends the solve with no output.
      if (!DA.GetData(0, ref ghsrf_a)) { return; }
      if (!ghsrf_a.IsValid) { return; }

      Surface srf_a = null;
      ghsrf_a.CastTo(out srf_a);
      // After the cast, the input is read again directly as a Surface, which replaces the cast
      // result.
      DA.GetData(0, ref srf_a);

      GH_Surface ghsrf_b = null;
      if (!DA.GetData(1, ref ghsrf_b)) { return; }
      if (!ghsrf_b.IsValid) { return; }

      Surface srf_b = null;
      ghsrf_b.CastTo(out srf_b);
      DA.GetData(1, ref srf_b);

      double t = 0;
      DA.GetData(2, ref t);

      bool refit = false;
      DA.GetData(3, ref refit);

      int samplePt = 0;
      DA.GetData(4, ref samplePt);
      /////////////////
      // Surface Functions

      Surface out_srf = null;

      srf_a = srf_a.Transpose();
      srf_b = srf_b.Transpose();

      if (samplePt > 0)
      {
        // Sampling keeps each surface's degrees with samplePt × samplePt control points, and the
        // ?? keeps the unchanged surface when Rebuild returns null.
        srf_a = srf_a.Rebuild(srf_a.Degree(0), srf_a.Degree(1), samplePt, samplePt) ?? srf_a;
        srf_b = srf_b.Rebuild(srf_b.Degree(0), srf_b.Degree(1), samplePt, samplePt) ?? srf_b;
      }
      if (refit == true)
      {
        // use built-in fit functionality and use the degree of surface A as the target degree
        Surface baseA = srf_a.Fit(srf_a.Degree(0), srf_a.Degree(1), GH_Component.DocumentTolerance());
        if (baseA != null)
        {
          srf_a = baseA;
        }

        // Surface B is fitted with A's degree in direction 0 and its own degree in direction 1,
        // and a null fit leaves either surface unchanged.
        Surface baseB = srf_b.Fit(srf_a.Degree(0), srf_b.Degree(1), GH_Component.DocumentTolerance());
        if (baseB != null)
        {
          srf_b = baseB;
        }
      }
      /////////////////
      // Domain Remap
      Interval unit = new Interval(0.0, 1.0);
      // Domains are set here before the low-degree rebuild, whereas the consecutive component sets
      // them on the rebuilt surfaces.
      srf_a.SetDomain(0, unit);
      srf_a.SetDomain(1, unit);
      srf_b.SetDomain(0, unit);
      srf_b.SetDomain(1, unit);
      /////////////////
      // Rebuild surfaces if control point count low
      NurbsSurface ns1;
      // A degree of 2 or less in either direction rebuilds to degree 3 with three times the
      // control points in each direction.
      if (srf_a.Degree(0) <= 2 || srf_a.Degree(1) <= 2)
      {
        ns1 = srf_a.Rebuild(3, 3, srf_a.ToNurbsSurface().Points.CountU * 3, srf_a.ToNurbsSurface().Points.CountV * 3);
      }
      else
      {
        ns1 = srf_a.ToNurbsSurface();
      }

      NurbsSurface ns2;
      if (srf_b.Degree(0) <= 2 || srf_b.Degree(1) <= 2)
      {
        ns2 = srf_b.Rebuild(3, 3, srf_b.ToNurbsSurface().Points.CountU * 3, srf_b.ToNurbsSurface().Points.CountV * 3);
      }
      else
      {
        ns2 = srf_b.ToNurbsSurface();
      }
      /////////////////
      // Point Count Matching
      //(Rebuilding surfaces and increasing control points to that of the higher count so that tween functions properly)
      int inputAPtCount = ns1.Points.CountU - 1;
      int inputBPtCount = ns2.Points.CountU - 1;

      // The larger span count goes through the 2n − 1 rule. For example, 5 and 3 spans give 9, so
      // 10 isocurve pairs are sampled.
      int finalPtCount = inputAPtCount > inputBPtCount ? inputAPtCount : inputBPtCount;
      finalPtCount = (finalPtCount * 2) - 1;
      /////////////////
      // Ruled Surface
      List<Curve> ruleSrfCurves = new List<Curve>();
      double spacing = 1.0 / (double)finalPtCount;

      for (int i = 0; i < finalPtCount + 1; i++)
      {
        double param1 = ns1.Domain(0).ParameterAt(i * spacing);
        double param2 = ns2.Domain(0).ParameterAt(i * spacing);

        Curve curve1 = ns1.IsoCurve(1, param1);
        Curve curve2 = ns2.IsoCurve(1, param2);

        Surface ruleSrf = NurbsSurface.CreateRuledSurface(curve1, curve2);

        // Each ruled strip is evaluated at t straight away, so only the profile curves are kept.
        double ruleSrfParam = ruleSrf.Domain(1).ParameterAt(t);
        Curve resultCrv = ruleSrf.IsoCurve(0, ruleSrfParam);

        ruleSrfCurves.Add(resultCrv);
      }
      /////////////////
      // Loft
      if (t == 0)
      {
        // An exact 0 or 1 returns the prepared input surface itself, which is transposed back
        // below like every other result.
        out_srf = srf_a;
      }
      else if (t == 1)
      {
        out_srf = srf_b;
      }
      else if (ns1.IsClosed(0) && ns2.IsClosed(0))
      {
        Brep[] loftSrf = new Brep[1];

        // Closed in u means the u = 1.0 profile repeats the first one, so it is removed and the
        // loft is closed.
        ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

        loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

        out_srf = loftSrf[0].Surfaces[0];
      }
      else if (ns1.IsClosed(0) && t < 0.001)
      {
        Brep[] loftSrf = new Brep[1];

        // With only one input closed, the loft closes only when t is within 0.001 of that input.
        ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

        loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

        out_srf = loftSrf[0].Surfaces[0];
      }
      else if (ns2.IsClosed(0) && t > 0.999)
      {
        Brep[] loftSrf = new Brep[1];

        ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

        loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

        out_srf = loftSrf[0].Surfaces[0];
      }
      else
      {
        Brep[] loftSrf = new Brep[1];

        // Straight open loft through all profiles, and the first face surface is taken as the
        // result.
        loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: false);

        out_srf = loftSrf[0].Surfaces[0];
      }
      /////////////////

      out_srf = out_srf.Transpose();

      DA.SetData(0, out_srf);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.PfTwn2SrfsIcon;
      }
    }

    public override GH_Exposure Exposure
    {
      // Hidden exposure keeps the component off the toolbar panels.
      get { return GH_Exposure.hidden; }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // This GUID identifies the component in saved definitions.
      get { return new Guid("8ff45024-d05b-4011-b6ab-f3d6e24a2bfd"); }
    }
  }
}
