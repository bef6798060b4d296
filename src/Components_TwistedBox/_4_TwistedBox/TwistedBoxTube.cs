/*
 * Builds a layered tube of eight-point twisted boxes along a curve and outputs them as a list.
 * Each {u} value picks a station on the curve, measured either by arc length or by raw curve
 * parameter, and a perpendicular frame is taken there. In each frame an outer circle and an inner
 * circle, the inner one smaller by the thickness, are sampled at the {v} values into polylines.
 * Neighbouring stations are joined into quads, once on the outer rings and once on the inner
 * rings. Each {w} value blends between the two into a shell layer, and each pair of neighbouring
 * layers gives one box per quad.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
  public class TwistedBoxTube : GH_Component
  {
    /// <summary>
    /// Registers the component under the "Braravel" tab and the "Twisted Box" subcategory.
    /// </summary>
    public TwistedBoxTube() : base("Twisted Box Tube", "TBoxTube", "Create a layered tube array of connected twisted boxes along a curve from domain dividing parameters.", "Braravel", "Twisted Box") { }

    /// <summary>
    /// SolveInstance reads these inputs by index, so the registration order here must match the
    /// indices 0 to 9 used there.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to create twisted box tube array along", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Outer radius of the twisted box tube array", GH_ParamAccess.item, 2.00);
      pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box tube array, offset inward from the outer radius corners", GH_ParamAccess.item, 2.00);
      // The 31 default values give 30 steps along the curve.
      pManager.AddNumberParameter("Parameters U", "u", "Division parameters along curve {u} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate",
        GH_ParamAccess.list, new List<double>() { 0.000000, 0.033333, 0.066667, 0.1, 0.133333, 0.166667, 0.2, 0.233333, 0.266667, 0.3, 0.333333, 0.366667,
        0.4, 0.433333, 0.466667, 0.5f, 0.533333, 0.566667, 0.6, 0.633333, 0.666667, 0.7, 0.733333, 0.766667, 0.8, 0.833333, 0.866667, 0.9, 0.933333, 0.966667, 1});
      // With the default seven values, 0 and 1 land on the same point of the closed circle, so
      // each ring gets six segments.
      pManager.AddNumberParameter("Parameters V", "v", "Division parameters around curve {v} domain (0.0 = Revolve min, 1.0 = Revolve max)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate",
        GH_ParamAccess.list, new List<double>() { 0d, 0.166667, 0.333333, 0.5, 0.666667, 0.833333, 1 });
      pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain (0.0 = Radius, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
        GH_ParamAccess.list, new List<double>() { 0d, 0.5, 1 });
      pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
      // T0 and T1 are used as the local x and y of the circle centre in each perpendicular frame,
      // not as a curve domain.
      pManager.AddIntervalParameter("Offset", "O", "Domain defined offset center location of the twisted box tube array in relation to the curve" + Environment.NewLine + "(0.0 to 0.0 = centered on curve)", GH_ParamAccess.item, new Interval(0, 0));
      pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box tube array around the radius centers, in degrees", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box tube array around the curve, in degrees" + Environment.NewLine + "(if the twisted box tube array is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      // Output uses the custom twisted box parameter type, so downstream components receive
      // GH_TwistedBox goos.
      Parameter_TwistedBox param = new Parameter_TwistedBox();
      pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box tube array along curve", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve gh_CurveIn = null;
      // A missing or invalid curve ends the solve without setting any output.
      if (!DA.GetData(0, ref gh_CurveIn) || !gh_CurveIn.IsValid) { return; }
      Curve curveIn = null;
      gh_CurveIn.CastTo(out curveIn);
      _ = DA.GetData(0, ref curveIn);
      double radius = 0.00;
      _ = DA.GetData(1, ref radius);
      double thickness = 0.00;
      _ = DA.GetData(2, ref thickness);
      List<double> paramsU = new List<double>();
      _ = DA.GetDataList(3, paramsU);
      List<double> paramsV = new List<double>();
      _ = DA.GetDataList(4, paramsV);
      List<double> paramsW = new List<double>();
      _ = DA.GetDataList(5, paramsW);
      bool weighted = false;
      _ = DA.GetData(6, ref weighted);
      Interval localRadiusCenters = default(Interval);
      _ = DA.GetData(7, ref localRadiusCenters);
      double rot1 = 0.00;
      _ = DA.GetData(8, ref rot1);
      double rot2 = 0.00;
      _ = DA.GetData(9, ref rot2);
      List<GH_TwistedBox> GHTwistedBoxTube = new List<GH_TwistedBox>();
      // Only an exact zero is rejected; negative values pass this check and are made positive just
      // below. On either error no output is set.
      if (radius == 0.00) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius cannot be zero."); }
      else if (thickness == 0.00) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thickness cannot be zero."); }
      else
      {
        radius = Math.Abs(radius);
        thickness = Math.Abs(thickness);
        //makes sure {u} parameter list has a start and end value other wise you lose first and last layer
        if (paramsU.Count == 1)
        {
          // A single value gets a 0 placed before it, so [0.5] becomes [0, 0.5]. The later loops
          // run over Count - 1 pairs, and one value alone would produce no boxes.
          paramsU.Insert(0, 0);
        }
        if (paramsV.Count == 1)
        {
          paramsV.Insert(0, 0);
        }
        if (paramsW.Count == 1)
        {
          paramsW.Insert(0, 0);
        }
        Interval localDomain = new Interval(0, 1);
        // With the domain set to 0..1, the {u} values map onto it directly, and PointAt on the
        // curve treats them as fractions of the parameter range.
        curveIn.Domain = localDomain; //reset curve domain
        List<double> adjustedParamsU = new List<double>();
        for (int i = 0; i < paramsU.Count; i++)
        {
          // Weighted mode uses the value as a raw curve parameter, so spacing follows the curve's
          // parameterization instead of its length.
          if (weighted) { adjustedParamsU.Add(paramsU[i]); }
          else
          {
            double tParam = 0;
            List<double> dom = new List<double>();
            // NormalizedLengthParameters is given a two-value array, and the wanted value is taken
            // from it. A value of 0 is paired with 1 and read from index 0; any other value is
            // paired with 0 and read from index 1.
            if (paramsU[i] == 0)
            {
              dom.Add(paramsU[i]);
              dom.Add(1);
              double[] tParams = curveIn.NormalizedLengthParameters(dom.ToArray(), GH_Component.DocumentTolerance());
              tParam = tParams[0];
            }
            else
            {
              dom.Add(0);
              dom.Add(paramsU[i]);
              double[] tParams = curveIn.NormalizedLengthParameters(dom.ToArray(), GH_Component.DocumentTolerance());
              tParam = tParams[1];
            }
            adjustedParamsU.Add(tParam);
          }
        }

        List<Plane> origins = new List<Plane>();
        for (int i = 0; i < adjustedParamsU.Count; i++)
        {
          List<double> dom = new List<double>();
          Plane pl = new Plane();
          // Same pairing as above, so each station's frame is computed in its own call from a
          // two-parameter list, not from one call over every station.
          if (adjustedParamsU[i] == 0)
          {
            dom.Add(adjustedParamsU[i]);
            dom.Add(1);
            Plane[] pls = curveIn.GetPerpendicularFrames(dom);
            pl = pls[0];
          }
          else
          {
            dom.Add(0);
            dom.Add(adjustedParamsU[i]);
            Plane[] pls = curveIn.GetPerpendicularFrames(dom);
            pl = pls[1];
          }
          origins.Add(pl);
        }
        //adding localtionCenter interval parameter
        List<Polyline> planarTubesUkeepPolylines = new List<Polyline>();
        List<Polyline> planarTubesUskinPolylines = new List<Polyline>();
        for (int i = 0; i < origins.Count; i++)
        {
          //create outer base circle
          Circle circleBase = new Circle(origins[i], origins[i].PointAt(localRadiusCenters.T0, localRadiusCenters.T1), radius);
          NurbsCurve nurbsCircle = circleBase.ToNurbsCurve();
          // Setting the domain to 0..1 lets each {v} value act as a fraction of the way around the
          // circle.
          nurbsCircle.Domain = localDomain; //reset nurbsCircle domain
          //rotate around radius center point
          nurbsCircle.Transform(Transform.Rotation((Math.PI / 180.0) * rot1, origins[i].ZAxis, origins[i].PointAt(localRadiusCenters.T0, localRadiusCenters.T1)));
          //rotate around curve center origin
          nurbsCircle.Transform(Transform.Rotation((Math.PI / 180.0) * rot2, origins[i].ZAxis, origins[i].Origin));
          //create Polyline circle from parameters list
          Polyline polyCircleKeepWorld = new Polyline(paramsV.Count);
          for (int cV = 0; cV < paramsV.Count; cV++)
          {
            //create outer polyline circle
            polyCircleKeepWorld.Add(nurbsCircle.PointAt(paramsV[cV]));
          }
          planarTubesUkeepPolylines.Add(polyCircleKeepWorld);
          //create inner base circle
          double radiusInner = radius - thickness;
          // With the defaults, radius 2 minus thickness 2 gives 0, so the inner radius is raised
          // to the document tolerance and the inner ring shrinks almost to a point.
          if (radiusInner <= GH_Component.DocumentTolerance()) { radiusInner = GH_Component.DocumentTolerance(); }
          Circle circleBaseInner = new Circle(origins[i], origins[i].PointAt(localRadiusCenters.T0, localRadiusCenters.T1), radiusInner);
          NurbsCurve nurbsCircleInner = circleBaseInner.ToNurbsCurve();
          nurbsCircleInner.Domain = localDomain; //reset nurbsCircleInner domain
          //rotate around radius center point
          nurbsCircleInner.Transform(Transform.Rotation((Math.PI / 180.0) * rot1, origins[i].ZAxis, origins[i].PointAt(localRadiusCenters.T0, localRadiusCenters.T1)));
          //rotate around curve center origin
          nurbsCircleInner.Transform(Transform.Rotation((Math.PI / 180.0) * rot2, origins[i].ZAxis, origins[i].Origin));
          //create Polyline circle from parameters list
          Polyline polyCircleInner = new Polyline(paramsV.Count);
          for (int cV = 0; cV < paramsV.Count; cV++)
          {
            //create inner polyline circle
            polyCircleInner.Add(nurbsCircleInner.PointAt(paramsV[cV]));
          }
          planarTubesUskinPolylines.Add(polyCircleInner);

        }
        //outer box tube step
        Mesh meshKeepWorld = new Mesh();
        Mesh meshInnerTemp = new Mesh();
        // Each pair of neighbouring stations and each ring segment c gives one quad. For example,
        // 31 stations and 7 ring points give 30 × 6 = 180 quads.
        for (int p = 0; p < planarTubesUkeepPolylines.Count - 1; p++)
        {
          Polyline PolyA = planarTubesUkeepPolylines[p];
          Polyline PolyA2 = planarTubesUkeepPolylines[p + 1];
          Polyline PolyB = planarTubesUskinPolylines[p];
          Polyline PolyB2 = planarTubesUskinPolylines[p + 1];
          for (int c = 0; c < PolyA.Count - 1; c++)
          {
            Mesh meshA = new Mesh();
            Mesh meshB = new Mesh();
            //create outer point cloud mesh
            meshA.Vertices.Add(PolyA[c]);
            meshA.Vertices.Add(PolyA2[c]);
            meshA.Vertices.Add(PolyA[(c + 1)]);
            meshA.Vertices.Add(PolyA2[(c + 1)]);
            // The face order 0,2,3,1 walks the quad as A[c], A[c+1], A2[c+1], A2[c], going around
            // the loop instead of crossing it.
            meshA.Faces.AddFace(0, 2, 3, 1);
            //create inner point cloud mesh
            meshB.Vertices.Add(PolyB[c]);
            meshB.Vertices.Add(PolyB2[c]);
            meshB.Vertices.Add(PolyB[(c + 1)]);
            meshB.Vertices.Add(PolyB2[(c + 1)]);
            meshB.Faces.AddFace(0, 2, 3, 1);
            //append meshes
            meshKeepWorld.Append(meshA);
            meshInnerTemp.Append(meshB);
          }
        }
        //inner mesh step
        List<Mesh> meshParamsW = new List<Mesh>();
        Point3d[] outerPoints = meshKeepWorld.Vertices.ToPoint3dArray();
        Point3d[] innerPoints = meshInnerTemp.Vertices.ToPoint3dArray();
        for (int i = 0; i < paramsW.Count; i++)
        {
          Point3d[] view = new Point3d[outerPoints.Length];
          for (int j = 0; j < outerPoints.Length; j++)
          {
            // A {w} of 0 keeps the outer point and 1 reaches the inner point. For example, 0.5
            // places the vertex halfway between them.
            Vector3d vect = (innerPoints[j] - outerPoints[j]) * paramsW[i];
            view[j] = outerPoints[j] + vect;
          }
          Mesh mShell = new Mesh();
          mShell.Vertices.AddVertices(view);
          // Every layer reuses the outer mesh's faces. Because the vertex counts match, face j
          // points at the same corner slots in every layer.
          mShell.Faces.AddFaces(meshKeepWorld.Faces.ToArray());
          meshParamsW.Add(mShell);
        }
        //twisted box tube polyline construct
        for (int q = 0; q < meshParamsW.Count - 1; q++)
        {
          Point3d[] ptsA = meshParamsW[q].Vertices.ToPoint3dArray();
          Point3d[] ptsB = meshParamsW[q + 1].Vertices.ToPoint3dArray();
          for (int j = 0; j < meshKeepWorld.Faces.Count; j++)
          {
            // The four corners of face j on the deeper layer q+1 come first, followed by the same
            // four corners on layer q. GH_TwistedBox receives them in this order.
            List<Point3d> tempPoints = new List<Point3d>
              {
                ptsB[meshParamsW[q + 1].Faces[j].A],
                ptsB[meshParamsW[q + 1].Faces[j].B],
                ptsB[meshParamsW[q + 1].Faces[j].C],
                ptsB[meshParamsW[q + 1].Faces[j].D],
                ptsA[meshParamsW[q].Faces[j].A],
                ptsA[meshParamsW[q].Faces[j].B],
                ptsA[meshParamsW[q].Faces[j].C],
                ptsA[meshParamsW[q].Faces[j].D]
              };
            GH_TwistedBox gh_twistedBoxNoodle = new GH_TwistedBox(tempPoints);
            // The box count is (u count − 1) × (v count − 1) × (w count − 1). The defaults give 30
            // × 6 × 2 = 360 boxes.
            GHTwistedBoxTube.Add(gh_twistedBoxNoodle);
          }
        }

        // An empty {u}, {v} or {w} list leaves the output as an empty list.
        DA.SetDataList(0, GHTwistedBoxTube);
      }
    }

    protected override Bitmap Icon
    {
      // Icon comes from the assembly's embedded resources.
      get { return Resources.PfTBoxTubeIcon; }
    }

    public override GH_Exposure Exposure
    {
      // Places the component in the fourth group of its subcategory panel.
      get { return GH_Exposure.quarternary; }
    }

    public override Guid ComponentGuid
    {
      // This identifier must stay fixed so that saved Grasshopper definitions can find the
      // component again.
      get { return new Guid("b37deeb8-0686-4ad3-8a2c-068e2d76750c"); }
    }

  }
}
