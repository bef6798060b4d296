using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using System.Linq;

namespace Braravel.Components.Components_Curve._4_Curve
{

  /// <summary>
  /// Blends between a list of curves by mapping each curve's control points into the surface's unit
  /// {u,v} parameter space, lofting there, taking isocurves at the requested factors and mapping
  /// the results back onto the surface. Hidden from the ribbon, but the Guid keeps old definitions
  /// loading.
  /// </summary>
  public class TweenThroughCurvesOnSurface_OBSOLETE_2 : GH_Component
  {

      public TweenThroughCurvesOnSurface_OBSOLETE_2()
          : base("Tween Through Curves On Surface", "TwnThruCrvsSrf",
              "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.",
              "Braravel", "Curve")
      {
      }

      protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
      {
          pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
          pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
          // Factor is measured in curve indices, so with four curves the valid range is 0 to 3,
          // and 2.5 sits halfway between curves 2 and 3.
          pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last point = Curve at last index)"+ Environment.NewLine  + Environment.NewLine +
              "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine +
              "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
              "For instance:" + Environment.NewLine +
              "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.",
              GH_ParamAccess.list, 0.5);
          // The integer indexes the loft type list built in SolveInstance, so its order must match
          // 0 Straight, 1 Normal, 2 Tight, 3 Uniform.
          pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine +
              "1 = Normal" + Environment.NewLine +
              "2 = Tight" + Environment.NewLine +
              "3 = Uniform", GH_ParamAccess.item, 0);
          pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." +  Environment.NewLine + 
              "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + 
              "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
          pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine +
              "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
              "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
      }

      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
          pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.list);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
          // create empty input curve list 
          List<Curve> tempcurves = new List<Curve>();
          // add input curves to tempcurves list
          DA.GetDataList(0, tempcurves);

          // create empty surface variable
          GH_Surface insrf = null;
          // add input surface to inSrf
          if (!DA.GetData(1, ref insrf) || !insrf.IsValid) return;

          // cast input surface to Rhino.Geometry
          Surface surface = null;
          // Surface domains are overwritten further down, which is why the cast result is used
          // rather than the wrapped goo.
          insrf.CastTo(out surface);
          // add input surface to surface
          DA.GetData(1, ref surface);

          // create empty input tween factor list 
          List<double> values = new List<double>();
          // add input to values list
          DA.GetDataList("Factor", values);

          // create empty input interpolation type number
          int interptype = 0;
          // add input optional inetrpolation type to interptype int 
          DA.GetData("Interpolation Type", ref interptype);

          // create empty input refit degree number
          int refit = 0;
          // add input optional refit degree integer to refit int 
          DA.GetData("Refit", ref refit);

          // create empty input sample point count number
          int pointsample = 0;
          // add input optional sample point count integer to pointsample int 
          DA.GetData("Point Sample", ref pointsample);

          // create new tween list 
          List<NurbsCurve> tweens = new List<NurbsCurve>();

          // if there is only one curve inside the input list inform user that two are requierd to tween
          if (tempcurves.Count == 1)
          {
              // With one curve no tween list is produced and the output stays empty. With zero
              // curves the else branch still runs.
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
          }
          else
          {
          // if interplation is outside of valid bounds set to strait
          if (interptype < 0 || interptype > 3)
          {
              // Out of range values fall back to Straight, that is index 0 in the loft type list.
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
              interptype = 0;
          }

          // create list to hold span indexes on which tweens reside 
          List<int> spanindexes = new List<int>();
          // create list to hold proprtional tween factors based on values span factors 
          List<double> adjvalue = new List<double>();

          // for each value in value list
          for (int i = 0; i < values.Count; i++)
          {
              // create span number
              int spannum = 0;
              // create span factor
              double spanfactor = 0;

              // if value is less or equal to zero
              // still add tween result when values input exceeds legal domain because it still evaluates
              if (values[i] <= 0)
              {
                  // span number to 0
                  spannum = 0;
                  // span factor to 0
                  spanfactor = 0;
              }
              // otherwise if value is greater or equal to curve count minus 1
              else if (values[i] >= tempcurves.Count - 1)
              {
                  // span number to curve count minus 2
                  spannum = tempcurves.Count - 2;
                  // Clamped factors at or past the last index resolve to the end of the final
                  // span, for example 5.0 with four curves gives span 2 and factor 1.
                  spanfactor = 1;
              }
              // otherwise
              else
              {
                  // span number to value integer floor
                  spannum = (int)Math.Floor(values[i]);
                  // span factor to value fraction
                  spanfactor = values[i] % 1;
              }

              // add span index
              spanindexes.Add(spannum);
              // add proportional tween factor
              adjvalue.Add(spanfactor);
          }

          // create integer used to increment distance from curve start used
          // start and end of curves are bigger than the internal isotrim offset distance
          // the  while loops tries to find parameters higher or lower than node start / end parameters, until it finds a valid node offset
          // the loop stops after 1000 tries
          int counter = 1;

          // create list to add new inside curves 
          List<Curve> insidecrvs = new List<Curve>();

          // for each input curve
          for (int i = 0; i < tempcurves.Count; i++)
          {
              // if refit integer is greater than zero
              if (refit > 0)
              {
                  // refit input curve
                  tempcurves[i] = tempcurves[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? tempcurves[i];
              }

              // if sample point input is greater than zero
              if (pointsample > 0)
              {
                  // sample curve at input count
                  tempcurves[i] = tempcurves[i].Rebuild(pointsample, tempcurves[i].Degree, false) ?? tempcurves[i];
              }

              // create new curve to store cleaned one thats outdupl
              Curve edge;

                  // explode curve internal nodes
                  Curve[] outdupl = tempcurves[i].DuplicateSegments();

                  // if node count is bigger than 1 
                  if (outdupl.Length > 1)
                  {
                      // get curve start point 
                      Point3d strpt = tempcurves[i].PointAtStart;
                      // get curve domain
                      Interval ivl = tempcurves[i].Domain;
                      // for each
                      for (int j = 0; j < outdupl.Length; j++)
                      {
                          // if outdupl is degree 2
                          if (outdupl[j].Degree == 2)
                          {
                              // Degree 2 segments are refit at degree 4 before joining, so the
                              // joined curve is not a mix of degree 2 and higher spans.
                              outdupl[j] = outdupl[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                          }
                      }
                      // join nodes
                      Curve[] outjoin = Curve.JoinCurves(outdupl);
                      // get join parameter 
                      double param;
                      // The joined curve's seam is moved back to the original start point and its
                      // domain restored, so later parameter logic sees the same start and range as
                      // the input.
                      outjoin[0].ClosestPoint(strpt, out param);
                      // change seam
                      outjoin[0].ChangeClosedCurveSeam(param);
                      // change domain
                      outjoin[0].Domain = ivl;
                      // cast to edge
                      edge = outjoin[0];
                  }
                  else if (tempcurves[i].Degree == 2)
                  {
                      // A single degree 2 curve is refit at degree 4 for the same reason as the
                      // segments above.
                      edge = tempcurves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                  }
                  else
                  {
                      // Curves with more than one segment or degree 2 are replaced, other curves
                      // are kept as they came in.
                      edge = tempcurves[i];
                  }

                  //nodeoffsetdist
                  while (edge.IsClosed)
                  {
                      // get start parameter point 
                      Point3d startparamdist = edge.PointAtLength(DocumentTolerance() * counter);
                      // get end parameter point
                      Point3d endparamdist = edge.PointAtLength(edge.GetLength() - (DocumentTolerance() * counter));

                      // get start parameter
                      double startparam;
                      // Closed curves are trimmed a small length from each end, so the loft works
                      // on an open curve. The counter is shared across all input curves, so each
                      // further trim cuts a wider gap, one tolerance step more than the last.
                      edge.ClosestPoint(startparamdist, out startparam);
                      // get end parameter
                      double endparam;
                      edge.ClosestPoint(endparamdist, out endparam);

                      // create domain based on the parameters
                      Interval edgedomain = new Interval(startparam, endparam);
                      // Start and end parameters can come back in either order, so the interval is
                      // flipped to increasing before trimming.
                      edgedomain.MakeIncreasing();

                      // triim edge based on domain
                      edge = edge.Trim(edgedomain);

                      // increment counter
                      counter++;
                      // This caps the trim loop, and the reached counter also widens the closing
                      // tolerance applied to the tweens later.
                      if (counter == 1000)
                      {
                          break;
                      }
                  }
                  // add inside curve to list
                  insidecrvs.Add(edge);
              
          }

          // create new interval 0 and 1
          Interval interval = new Interval(0, 1);
          // set both domains to 0 to 1
          surface.SetDomain(0, interval);
          // With both domains at 0 to 1, surface closest point parameters become the unit square
          // coordinates that stand in for control points below.
          surface.SetDomain(1, interval);

          // create new list to hold smooth curves 
          List<NurbsCurve> smoothcrvs = new List<NurbsCurve>();

          // for each
          for (int i = 0; i < insidecrvs.Count; i++)
          {
              // smooth input curve to list
              NurbsCurve tempcrv = insidecrvs[i].ToNurbsCurve();
              // create list to hold cps
              List<Point3d> tempcps = new List<Point3d>();

              // create list for point weights
              List<double> weights = new List<double>();
              // create list for knots
              List<double> tempknots = new List<double>();
              // for each
              for (int j = 0; j < tempcrv.Points.Count; j++)
              {
                  // get point location
                  Point3d loc = tempcrv.Points[j].Location;
                  // create u and v number for points
                  double u = 0.0;
                  // Each control point becomes a point at (u, v, 0) in the surface parameter
                  // plane, so the loft and the tween happen in 2D parameter space and stay on the
                  // surface when mapped back.
                  double v = 0.0;

                  // run closest point
                  surface.ClosestPoint(loc, out u, out v);
                  // creat point 3d to add to temp cp list
                  Point3d temppt = new Point3d(u, v, 0);
                  // add temp point to temppoints list
                  tempcps.Add(temppt);

                  // get point weight
                  double wgt = tempcrv.Points[j].Weight;
                  // add point weight to weights list
                  weights.Add(wgt);
              }

              // for each
              for (int k = 0; k < tempcrv.Knots.Count; k++)
              {
                  // get knot value
                  double knots = tempcrv.Knots[k];
                  // add knot value to knots list
                  tempknots.Add(knots);
              }

              // create new nurbscurve
              NurbsCurve smoothcrv = NurbsCurve.Create(false, tempcrv.Degree, tempcps);

              // for each
              for (int x = 0; x < smoothcrv.Points.Count; x++)
              {
                  // set point weight based on location
                  smoothcrv.Points[x] = new ControlPoint(tempcps[x], weights[x]);
              }

              // for each
              for (int y = 0; y < smoothcrv.Knots.Count; y++)
              {
                  // set knot value 
                  smoothcrv.Knots[y] = tempknots[y];
              }
              // add new curves to smoothed curves list
              smoothcrvs.Add(smoothcrv);
          }

          // create new list if loft types
          List<LoftType> lftyp = new List<LoftType>();
          // add values to list
          lftyp.Add(LoftType.Straight);
          // This order must match the Interpolation Type input description, because interptype is
          // used as the index.
          lftyp.Add(LoftType.Normal);
          lftyp.Add(LoftType.Tight);
          lftyp.Add(LoftType.Uniform);

          // if interpolation input is greater than zero
          if (interptype > 0)
          {
              // create loft with input curves starts, ends, interpolation type, but not closed
              Brep[] loft = Brep.CreateFromLoft(smoothcrvs, Point3d.Unset, Point3d.Unset, lftyp[interptype], false);
              // get loft surl
              Surface loftsrf = loft[0].Surfaces[0];

              // create new interval 0 and 1
              Interval interval1 = new Interval(0, 1);
              // set both domains to 0 to 1
              loftsrf.SetDomain(0, interval1);
              // The loft is set to a unit domain so the isoparameters found below lie between 0
              // and 1.
              loftsrf.SetDomain(1, interval1);

              // create new double list to hold isocurve parameters
              List<double> isoparams = new List<double>();

              // for each loft 
              for (int i = 0; i < smoothcrvs.Count; i++)
              {
                  // for first
                  if (i == 0)
                  {
                      // add 0 for iso parameter
                      isoparams.Add(0);
                  }
                  // for last
                  else if (i == smoothcrvs.Count - 1)
                  {
                      // add 1
                      isoparams.Add(1);
                  }
                  else
                  {
                      // create new double list to hold isocurve u domain parameters
                      List<double> udomain = new List<double>();

                      // create subdivisions count
                      int num = 100;

                      // create new point 3d list to hold subdiv points
                      Point3d[] temppts = new Point3d[num];

                      // subdivide curve
                      double[] templen = smoothcrvs[i].DivideByCount(num - 1, true, out temppts);

                      // for each subdivided point
                      for (int z = 0; z < temppts.Length; z++)
                      {
                          // set empty double for div pt u
                          double divptu = 0.0;
                          // set empty double for div pt v
                          double divptv = 0.0;

                          // get div pt u value
                          loftsrf.ClosestPoint(temppts[z], out divptu, out divptv);
                          // add div pt u value to list
                          udomain.Add(divptu);
                      }

                      // create value and count lists
                      List<double> list = new List<double>();
                      // This is a frequency count of sampled u parameters. Exact double equality
                      // is used, so only repeated identical values are counted together.
                      List<int> counts = new List<int>();

                      // for each value
                      for (int a = 0; a < udomain.Count; a++)
                      {
                          // set existing bool to false
                          bool existing = false;
                          // for each value
                          for (int b = 0; b < list.Count; b++)
                          {
                              // if list at index b
                              if (list[b] == udomain[a])
                              {
                                  // increment count at index b 
                                  counts[b]++;

                                  // set existing to true
                                  existing = true;
                                  // break
                                  break;
                              }
                          }

                          // if not existing
                          if (!existing)
                          {
                              // add value to list
                              list.Add(udomain[a]);

                              // add 1 to counts
                              counts.Add(1);
                          }
                      }

                      // cast list and counts to arrays
                      double[] valueList = list.ToArray();
                      // Array.Sort orders the values by their counts, so the last entry is the
                      // most frequent u, taken as the loft parameter that the inner curve follows.
                      int[] countList = counts.ToArray();

                      // sort value (double) array accendingly based on count (int) array
                      Array.Sort(countList, valueList);

                      // take last value from array which is where most of the curve u parameters live
                      // add that value to double list
                      isoparams.Add(valueList[valueList.Length - 1]);
                  }
              }

              // for each input value
              for (int c = 0; c < values.Count; c++)
              {
                  // create subinterval of two isocurve parameters that the tween falls between
                  double subintu0 = spanindexes[c];
                  // This maps span [n, n+1] in index space onto [isoparams[n], isoparams[n+1]] on
                  // the loft. For example, factor 1.5 with isoparams 0, 0.4, 1 gives 0.4 + 0.5 ×
                  // 0.6 = 0.7.
                  double subintu1 = spanindexes[c] + 1;
                  // Factors below 0 or above the last index use their clamped span factor, so
                  // they stay at the span ends.
                  double subintv0 = isoparams[spanindexes[c]];
                  double subintv1 = isoparams[spanindexes[c] + 1];

                  // remap input value into new  subinterval
                  values[c] = subintv0 + adjvalue[c] * (subintv1 - subintv0) / (subintu1 - subintu0);

                  // get parameter from 0 to 1
                  double uvparam = loftsrf.Domain(0).ParameterAt(values[c]);

                  // get isotrim curve at directed parameter
                  Curve isocrv = loftsrf.IsoCurve(1, uvparam);

                  // cast resulting curves to nurbs
                  NurbsCurve prjcrv = isocrv.ToNurbsCurve();

                  // add tween to nurbscurve list
                  tweens.Add(prjcrv);
              }
          }

          // if interpolation input count is equal to zero
          if (interptype == 0)
          {
              // create new empty surface list
              List<Surface> nonloftsrf = new List<Surface>();

              // for each output curve
              for (int f = 0; f < smoothcrvs.Count - 1; f++)
              {
                  // create temp loft curve list
                  List<Curve> temploftcrvs = new List<Curve>();

                  // add curves to list
                  temploftcrvs.Add(smoothcrvs[f]);
                  // Straight mode lofts each neighbouring pair on its own, so every span is linear
                  // and indexed by spannum, with adjvalue as the fraction inside that span.
                  temploftcrvs.Add(smoothcrvs[f + 1]);

                  // loft curves
                  Brep[] temploft = Brep.CreateFromLoft(temploftcrvs, Point3d.Unset, Point3d.Unset, lftyp[interptype], false);
                  // get loft surface
                  Surface tempsrf = temploft[0].Surfaces[0];

                  // add surface to surface list
                  nonloftsrf.Add(tempsrf);
              }

              // for each input value
              for (int h = 0; h < values.Count; h++)
              {
                  // get iso parameter float based on surface list pairs index and adjusted value
                  double uvparam = nonloftsrf[spanindexes[h]].Domain(0).ParameterAt(adjvalue[h]);

                  // get isotrim curve at directed parameter
                  Curve isocrv = nonloftsrf[spanindexes[h]].IsoCurve(1, uvparam);

                  // cast resulting curves to nurbs
                  NurbsCurve prjcrv = isocrv.ToNurbsCurve();
                  // add tween to nurbscurve list
                  tweens.Add(prjcrv);
              }
          }

              // for each tween
              for (int l = 0; l < values.Count; l++)
              {
                  // if closable
                  if (tweens[l].IsClosable(DocumentTolerance() * (counter * 2)))
                  {
                      // set end point to start 
                      tweens[l].SetEndPoint(tweens[l].PointAtLength(0));
                  }
              }


              // Each tween is rebuilt from parameter space onto the surface. A control point's X
              // and Y are read as u and v on the 0 to 1 surface domain.
              List<NurbsCurve> outtweens = new List<NurbsCurve>();

              for (int p = 0; p < tweens.Count; p++)
              {
                  // create list to hold cps
                  List<Point3d> tempcps = new List<Point3d>();

                  // create list for point weights
                  List<double> weights = new List<double>();
                  // create list for knots
                  List<double> tempknots = new List<double>();

                  // for each
                  for (int n = 0; n < tweens[p].Points.Count; n++)
                  {
                      // get point location
                      Point3d loc = tweens[p].Points[n].Location;
                      // Only control points are mapped, so the result follows the surface at those
                      // points, not along the whole span.
                      Point3d temppt1 = surface.PointAt(loc.X, loc.Y);
                      // add temp point to temppoints list
                      tempcps.Add(temppt1);

                      // get point weight
                      double wgt = tweens[p].Points[n].Weight;
                      // add point weight to weights list
                      weights.Add(wgt);
                  }

                      // for each
                      for (int m = 0; m < tweens[p].Knots.Count; m++)
                      {
                          // get knot value
                          double knots = tweens[p].Knots[m];
                          // add knot value to knots list
                          tempknots.Add(knots);
                      }

                  // The degree is recovered from the knot count, since Rhino stores control point
                  // count plus degree minus 1 knots, for example 7 knots and 5 points give degree
                  // 3.
                  int newdegree = tempknots.Count - tempcps.Count + 1;
                  // create new nurbscurve
                  NurbsCurve smoothcrv = NurbsCurve.Create(false, newdegree, tempcps);

                  // for each
                  for (int x = 0; x < smoothcrv.Points.Count; x++)
                  {
                      // set point weight based on location
                      smoothcrv.Points[x] = new ControlPoint(tempcps[x], weights[x]);
                  }

                  // for each
                  for (int y = 0; y < smoothcrv.Knots.Count; y++)
                  {
                      // set knot value 
                      smoothcrv.Knots[y] = tempknots[y];
                  }
                  // add new curves to smoothed curves list
                  outtweens.Add(smoothcrv);
              }

                  // set data to output parameters
                  DA.SetDataList(0, outtweens);
          }
      }

      /// <summary>
      /// Icon shown on the component in the canvas.
      /// </summary>
      protected override System.Drawing.Bitmap Icon
      {
          get
          {
              return Properties.Resources.PfTwnThruCrvsSrfIcon;
          }
      }

      /// <summary>
      /// Exposure override for what ribbon panel this component should be visible in.
      /// </summary>
      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.hidden;
          }
      }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
        get { return new Guid("f7faea7e-9d94-4fd7-a77e-8a99f69010bb"); }
    }
  }
}
