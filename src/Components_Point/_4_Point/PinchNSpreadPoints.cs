/*
 * Grasshopper component that moves each point toward (pinch) or away from (spread) a set of
 * location points. Each location has its own radius, strength, falloff, exponent and two Bezier
 * weights. SolveInstance clamps and remaps these values, pads shorter lists by repeating their
 * last item, builds an optional weight curve per location, and reorders everything by descending
 * radius. Each point is then moved by the first location in that order whose radius contains it.
 * Points equal to an anchor are finally put back. The output keeps the input point order and
 * count.
 */
using Grasshopper.Kernel;
using GrasshopperParams = Grasshopper.Kernel.Parameters;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._4_Point 
{
  public class PinchNSpreadPoints : GH_Component
  {
    public PinchNSpreadPoints() : base("Pinch'n'Spread Points", "P'n'S", 
      "Pinch & Spread a set of points by radius, strength, and falloff values at each location point." + 
      System.Environment.NewLine + "Positive strengths Pinch, Negative strengths Spread.",
      "Braravel", "Point"){}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    { 
      pManager.AddPointParameter("Points", "P", "Set of points to pinch & spread", GH_ParamAccess.list);

      pManager.AddPointParameter("Locations", "L", 
        "Set of points that define the locations to pinch & spread at", GH_ParamAccess.list);
      pManager.AddNumberParameter("Radii", "R",
        "Set of radii that determine how far the pinch & spread reaches from the location points, " +
        "one radius for each location point", GH_ParamAccess.list);
      pManager.AddNumberParameter("Strengths", "S", 
        "Set of strengths that determine how much to pinch & spread within each radius, " + 
        "one strength for each radius" + 
        Environment.NewLine + Environment.NewLine + 
        "Pinch (0.0 = Weakest, 1.0 = Strongest)" +
        Environment.NewLine + 
        "Spread (0.0 = Weakest, -1.0 = Strongest)", GH_ParamAccess.list);
      pManager.AddNumberParameter("Falloffs", "F", 
        "Set of falloffs that determine how the strengths pull gradually falls off, " + 
        "one falloff for each strength" + 
        Environment.NewLine + Environment.NewLine + 
        "Falloff (0.0 = Sharpest, 1.0 = Smoothest)", GH_ParamAccess.list, 1);
      pManager.AddNumberParameter("Exponents", "E", 
        "Set of exponents that determine the exponential pulling power of the falloffs, " + 
        "one exponent for each falloff", GH_ParamAccess.list, 1);
      pManager.AddNumberParameter("Weights 1", "W¹", 
        "Set of weights that pulls the falloffs smoothly towards the pinch & spread direction, " +
        "one weight 1 for each falloff" + 
        Environment.NewLine + Environment.NewLine + 
        "Weight 1 (0.0 = Lightest, 1.0 = Heaviest)", GH_ParamAccess.list, 1);
      pManager.AddNumberParameter("Weights 2", "W²", 
        "Set of weights that pulls the falloffs sharply towards the pinch & spread direction, " + 
        "one weight 2 for each falloff"+ 
        Environment.NewLine + Environment.NewLine + 
        "Weight 2 (0.0 = Lightest, 1.0 = Heaviest)", GH_ParamAccess.list, 0);

      pManager.AddPointParameter("Anchors", "A", 
        "Optional anchor points from the set of points to pinch & spread which will not be moved by the pinch & spread", 
        GH_ParamAccess.list); 
      pManager[8].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Pinched & Spread", "PS", "Resulting pinched & spread points", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Input
      List<Point3d> points = new List<Point3d>();
      DA.GetDataList(0, points);

      List<Point3d> locations = new List<Point3d>();
      DA.GetDataList(1, locations);

      List<double> radius = new List<double>();
      DA.GetDataList(2, radius);

      List<double> strength = new List<double>();
      DA.GetDataList(3, strength);

      List<double> falloff = new List<double>();
      DA.GetDataList(4, falloff);

      List<double> exponent = new List<double>();
      DA.GetDataList(5, exponent);

      List<double> falloffWeight1 = new List<double>();
      DA.GetDataList(6, falloffWeight1);

      List<double> falloffWeight2 = new List<double>();
      DA.GetDataList(7, falloffWeight2);

      List<Point3d> anchors = new List<Point3d>();
      DA.GetDataList(8, anchors);

      // Output
      Point3d[] crumple = new Point3d[points.Count];

      // Input Clamping

      for (int i = 0; i < radius.Count; i++)
      {
        // Negative radii are used by their magnitude, so -5 acts as 5.
        radius[i] = Math.Abs(radius[i]);
      }

      // Strengths are limited to -1..0.999999. Anything at or above 1 becomes 0.999999, so a pinch
      // fraction never reaches exactly 1. Values between -1 and 1 are kept.
      for (int i = 0; i < strength.Count; i++)
      {
        if (strength[i] > 1.0)
          strength[i] = 0.999999;
        else if (strength[i] == 1.0)
          strength[i] = 0.999999;
        else if (strength[i] < -1.0)
          strength[i] = -1.0;
      }

      // Exponents below 1 are raised to 1.
      for (int i = 0; i < exponent.Count; i++)
      {
        if (exponent[i] < 1.0)
          exponent[i] = 1.0;
      }

      // Remap Falloffs

      double a = 0;
      // With a=0, b=1, c=1 and d=0, each remap below turns the clamped value x into 1 - x. Falloff
      // 0 becomes 1 and falloff 1 becomes 0, and both weights are flipped the same way.
      double b = 1;
      double c = 1;
      double d = 0;

      for (int i = 0; i < falloff.Count; i++)
      {
        if (falloff[i] < 0.0)
          falloff[i] = 0.0;
        if (falloff[i] > 1.0)
          falloff[i] = 1.0;

        falloff[i] = c + (falloff[i] - a) * (d - c) / (b - a);
      }

      for (int i = 0; i < falloffWeight1.Count; i++)
      {
        if (falloffWeight1[i] < 0.0)
          falloffWeight1[i] = 0.0;
        if (falloffWeight1[i] > 1.0)
          falloffWeight1[i] = 1.0;

        falloffWeight1[i] = c + (falloffWeight1[i] - a) * (d - c) / (b - a);
      }

      for (int i = 0; i < falloffWeight2.Count; i++)
      {
        if (falloffWeight2[i] < 0.0)
          falloffWeight2[i] = 0.0;
        if (falloffWeight2[i] > 1.0)
          falloffWeight2[i] = 1.0;

        falloffWeight2[i] = c + (falloffWeight2[i] - a) * (d - c) / (b - a);
      }

      // List Matching and Extending

      int maxPtLoc = 0;
      // Only locations, radii, strengths and falloffs set the target length. Exponents and weights
      // are padded up to it, but longer lists of them keep their extra items. Example: 3 locations
      // and 1 radius r give radii r, r, r.
      List<int> list = new List<int> { locations.Count, radius.Count, strength.Count, falloff.Count };
      maxPtLoc = list.Max();

      for (int i = locations.Count; i < maxPtLoc; i++)
      {
        locations.Add(locations[i - 1]);
      }

      for (int i = radius.Count; i < maxPtLoc; i++)
      {
        radius.Add(radius[i - 1]);
      }

      for (int i = strength.Count; i < maxPtLoc; i++)
      {
        strength.Add(strength[i - 1]);
      }

      for (int i = falloff.Count; i < maxPtLoc; i++)
      {
        falloff.Add(falloff[i - 1]);
      }

      for (int i = exponent.Count; i < maxPtLoc; i++)
      {
        exponent.Add(exponent[i - 1]);
      }

      for (int i = falloffWeight1.Count; i < maxPtLoc; i++)
      {
        falloffWeight1.Add(falloffWeight1[i - 1]);
      }

      for (int i = falloffWeight2.Count; i < maxPtLoc; i++)
      {
        falloffWeight2.Add(falloffWeight2[i - 1]);
      }

      // Generate Weight Curves

      Curve[] weightCurve = new Curve[radius.Count];

      for (int i = 0; i < radius.Count; i++)
      {
        // The default weights (1 and 0 before the flip) arrive here as 0 and 1. For that pair no
        // curve is built, and the fraction is used unchanged later.
        if (falloffWeight1[i] == 0.0 && falloffWeight2[i] == 1.0)
        {
          weightCurve[i] = null;
        }
        else
        {
          // Cubic Bezier from (0,0) to (1,1) whose inner control points take their x from the two
          // weights. A fraction in 0..1 is mapped to a new fraction read off its Y.
          weightCurve[i] = new BezierCurve(new List<Point3d>
          {
            new Point3d(0, 0, 0),
            new Point3d(falloffWeight1[i], 0, 0),
            new Point3d(falloffWeight2[i], 1, 0),
            new Point3d(1, 1, 0)
          }).ToNurbsCurve();
        }
      }

      // Sort Parameters

      double[] radArray = radius.ToArray();
      int[] indexArray = new int[radius.Count];

      for (int i = 0; i < radius.Count; i++)
      {
        indexArray[i] = i;
      }

      // Array.Sort orders the radii ascending and carries the indices with them, so reversing the
      // indices gives descending radius. Example: radii 2, 5, 3 give indices 1, 2, 0, so n becomes
      // 5, 3, 2.
      Array.Sort(radArray, indexArray);
      Array.Reverse(indexArray);

      double[] n = new double[radius.Count];
      Point3d[] loc = new Point3d[radius.Count];
      double[] st = new double[radius.Count];
      double[] fo = new double[radius.Count];
      double[] ex = new double[radius.Count];
      Curve[] wt = new Curve[radius.Count];

      // Every per-location value is copied into that order, so index j refers to the same location
      // in each array.
      for (int i = 0; i < radius.Count; i++)
      {
        n[i] = radius[indexArray[i]];
        loc[i] = locations[indexArray[i]];
        st[i] = strength[indexArray[i]];
        fo[i] = falloff[indexArray[i]];
        ex[i] = exponent[indexArray[i]];
        wt[i] = weightCurve[indexArray[i]];
      }

      // Crumple Algorithm

      bool[] crumpleCheck = new bool[points.Count];

      // Each point takes only the first location, in descending-radius order, whose radius reaches
      // it. Once crumpleCheck is set, the remaining locations are skipped. A point outside every
      // radius is written back unchanged, and with no locations its slot keeps the default
      // Point3d.
      for (int i = 0; i < points.Count; i++)
      {
        Line distLine = new Line();
        double distPercent = 0;

        for (int j = 0; j < locations.Count; j++)
        {
          if (crumpleCheck[i] == false)
          {
            crumpleCheck[i] = loc[j].DistanceTo(points[i]) <= n[j];

            if (crumpleCheck[i])
            {
              // Pinch runs the line from the point to the location. Spread runs it from the point
              // out to the sphere of radius n around the location, along the ray from the location
              // through the point.
              if (st[j] >= 0)
                distLine = new Line(points[i], loc[j]);
              else
              {
                Vector3d lineVectorDiameter = points[i] - loc[j];
                lineVectorDiameter.Unitize();
                lineVectorDiameter *= n[j];
                Point3d endPointDiameter = new Point3d(loc[j]);
                endPointDiameter.Transform(Transform.Translation(lineVectorDiameter));
                distLine = new Line(points[i], endPointDiameter);
              }
              
              // The line length raised to the exponent is mapped from 0..n^ex onto 1..fo, then
              // scaled by |strength|, giving a fraction of the line in 0..1. Example: pinch with
              // radius 10, exponent 1, falloff input 1 (fo 0) and strength 0.5, for a point 4
              // away: 1 - 4/10 = 0.6, times 0.5 = 0.3, so the point moves 1.2 toward the location.
              distPercent = Math.Pow(distLine.Length, ex[j]);

              double x0 = 0;
              double x1 = Math.Pow(n[j], ex[j]);
              double y0 = 1;
              double y1 = fo[j];

              distPercent = y0 + (distPercent - x0) * (y1 - y0) / (x1 - x0);
              distPercent = Math.Abs(st[j]) * distPercent;

              if (wt[j] != null)
              {
                // The plane x = distPercent cuts the weight curve, and the Y of the first hit
                // becomes the new fraction. Because distPercent stays within 0..1, the plane falls
                // inside the curve's x span.
                Plane weightPlane = Plane.WorldYZ;
                weightPlane.Origin = new Point3d(distPercent, 0, 0);
                CurveIntersections xsect = Intersection.CurvePlane(wt[j], weightPlane, DocumentTolerance());
                distPercent = xsect[0].PointA.Y;
              }
              
              // Line.PointAt takes a fraction of the line from points[i], so 0 leaves the point
              // where it is.
              crumple[i] = distLine.PointAt(distPercent);
            }
            else
              crumple[i] = points[i];
          }
        }
      }

      // Anchors

      if (anchors.Count != 0)
      {
        for (int i = 0; i < points.Count; i++)
        {
          for (int j = 0; j < anchors.Count; j++)
          {
            // Point3d.Equals compares coordinates exactly, with no tolerance, so an anchor only
            // holds a point whose coordinates match it exactly.
            bool pointCheck = points[i].Equals(anchors[j]);

            if (pointCheck)
              crumple[i] = points[i];
          }
        }
      }

      // Output
      DA.SetDataList(0, crumple);
    }
    protected override Bitmap Icon
    {get{return Resources.PfPnSIcon;}}
    public override GH_Exposure Exposure
    {get{return GH_Exposure.quarternary;}}
    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this Guid.
    /// </summary>
    public override Guid ComponentGuid
    {get{return new Guid("5530ae81-a3a4-430a-b82b-f648a9aa1765");}}
  }
}
