/*
 * Grasshopper component that builds a quad mesh by sampling a profile curve into a polyline,
 * placing copies of that polyline along a vector, along a path curve, or toward a point, and
 * stitching each neighbouring pair into a strip of faces. SolveInstance reads twelve inputs by
 * index and picks how to sample the profile: angle first, then control points, then {u}
 * parameters. It then builds an ordered list of stacked polylines for whichever direction type the
 * input resolves to and passes neighbouring pairs to Mesher. In the point case a {v} value of 1 is
 * turned into a triangle fan by MeshExtrusionToPoint. The assembled mesh is welded and cleaned,
 * and a closed profile can be capped at its naked edges before output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class ParameterExtrudeMesh : GH_Component
    {
        public ParameterExtrudeMesh()
            : base("Parameter Extrude Mesh", "ParamExtrMsh",
                "Create an extruded mesh from a profile curve along a vector, curve, or to a point from domain dividing {u} and {v} parameters, or by lengths between control points, or by angle accuracy, with the option of capping closed profile mesh extrusions." + Environment.NewLine + Environment.NewLine + Environment.NewLine + "-base methods by Jordan Vale",
                "Braravel", "Mesh")
        {
        }
        
        /// <summary>
        /// Registration order fixes the indexes 0 to 11 read in SolveInstance, so inserting or
        /// reordering a parameter shifts every DA.GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve to extrude as mesh", GH_ParamAccess.item);
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" + Environment.NewLine + Environment.NewLine + "Input a vector to exrude along a vector" + Environment.NewLine + "Input a curve to exrude along a curve" + Environment.NewLine + "Input a point to extrude to a point", GH_ParamAccess.item);
            // The default {u} list of eleven values from 0 to 1 gives a ten-segment profile
            // polyline when neither Lengths nor Angle takes over.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along profile curve {u} domain for mesh faces " + "({u}0.0 = Profile start, {u}1.0 = Profile end)" + Environment.NewLine + "(unless Length is true or Angle is not 0.0)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1 });
            // The five default {v} values give four strips of faces. With a vector they are scaled
            // by its length, and with a point they are fractions of each ray.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along extrusion direction {v} domain for mesh faces " + "({v}0.0 = Extrusion start, {v}1.0 = Extrusion end)" + Environment.NewLine + "(unless length {v} is true or angle {v} is not 0.0 while using a curve for extrusion direction)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.25, 0.5, 0.75, 1 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the profile curves curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Lengths", "L", "If True, profile curves mesh face divisions are defined by the lengths between its control points instead of the {u} parameters" + Environment.NewLine + Environment.NewLine + "(useful for conforming mesh face divisions to each segment of a polyline profile curve)", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Angle", "A", "If Angle is not 0.0, profile curves mesh face divisions are defined by angle accuracy in degrees instead of the {u} parameters" + Environment.NewLine + Environment.NewLine + "(useful for conforming mesh face divisions to the curvature of the profile curve)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Cap", "C", "Cap the open ends of a closed profile curve mesh extrusion", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Triangulate", "T", "Triangulate the mesh faces", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted V", "vW", "If True, parameters {v} distribution is weighted by the extrusion direction curves curvature if a curve is used for the extrusion direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Lengths V", "vL", "If True, extrusion direction curves mesh face divisions are defined by the lengths between its control points instead of the {v} parameters if a curve is used for the extrusion direction" + Environment.NewLine + Environment.NewLine + "(useful for conforming mesh face divisions to each segment of a polyline extrusion direction curve)", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Angle V", "vA", "If Angle is not 0.0, extrusion direction curves mesh face divisions are defined by angle accuracy in degrees instead of the {v} parameters if a curve is used for the extrusion direction" + Environment.NewLine + Environment.NewLine + "(useful for conforming mesh face divisions to the curvature of the extrusion direction curve)", GH_ParamAccess.item, 0);
            // Only the two parameter lists are optional. Profile and Direction have no default,
            // and the remaining inputs fall back to their defaults.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Extruded", "E", "Resulting extrude mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve profileCurve = null;
            if (!DA.GetData(0, ref profileCurve))
                return;
            // An invalid profile ends the solve silently, with no output and no message.
            if (!profileCurve.IsValid)
                return;

            Curve profileCrv = null;
            profileCurve.CastTo(out profileCrv);

            DA.GetData(0, ref profileCrv);

            IGH_Goo direction = null;
            DA.GetData(1, ref direction);
            List<double> parametersU = new List<double>();
            DA.GetDataList(2, parametersU);
            List<double> parametersV = new List<double>();
            DA.GetDataList(3, parametersV);
            bool weightU = false;
            DA.GetData(4, ref weightU);
            bool lengthsU = false;
            DA.GetData(5, ref lengthsU);
            double angleU = 0;
            DA.GetData(6, ref angleU);
            bool cap = false;
            DA.GetData(7, ref cap);
            bool triangulate = false;
            DA.GetData(8, ref triangulate);
            bool weightV = false;
            DA.GetData(9, ref weightV);
            bool lengthsV = false;
            DA.GetData(10, ref lengthsV);
            double angleV = 0;
            DA.GetData(11, ref angleV);

            //Direction
            Mesh extr = new Mesh();
            // The direction is tried as vector, curve and point. The if-chain below tests them in
            // that order, so the first match in that order decides the branch.
            GH_Vector vector = direction as GH_Vector;
            Curve crv = null;
            GH_Convert.ToCurve(direction, ref crv, GH_Conversion.Both);
            GH_Point point = direction as GH_Point;

            // Capping fills naked boundary loops, which only a closed profile produces, so the
            // request is downgraded to a warning.
            if(cap && !profileCrv.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot cap extrusion of an open profile curve.");
                cap = false;
            }

            // if lengths is false force the right parameters
            if (!lengthsU && angleU == 0)
            {
                // A single parameter cannot make a segment, so 0.0 is prepended: {0.5} becomes {0,
                // 0.5}, one segment from the start to the half-length point.
                if(parametersU.Count == 1)
                {
                    parametersU.Insert(0, 0.0);
                }
            }
            if (!lengthsV && angleV == 0)
            {
                if (parametersV.Count == 1)
                {
                    parametersV.Insert(0, 0.0);
                }
            }

            // cap0 receives the point-branch fan. capped0 and capped1 record whether the first or
            // the last {v} value was 1, and domain reparameterizes the rays.
            Mesh cap0 = new Mesh();
            bool capped0 = false;
            bool capped1 = false;
            Interval domain = new Interval(0, 1);

            // Holds one polyline per station, ordered from extrusion start to end. Mesher indexes
            // the second polyline by the first one's vertex count, so every entry must have at
            // least as many vertices as its predecessor.
            List<Polyline> allPolylines = new List<Polyline>();

            Polyline polyline = new Polyline();
            // Sampling priority is angle, then control points, then the {u} list. Weighted is only
            // consulted in the last case.
            if (angleU != 0)
            {
                polyline = CurveToPolylineAccuracy(profileCrv, angleU);
            }
            else if (lengthsU)
            {
                polyline = CurveToPolylineControl(profileCrv);
            }
            else
            {
                polyline = CurveToPolylineParameters(profileCrv, parametersU, weightU);
            }

            if (vector != null)
            {
                Vector3d dir;
                dir = new Vector3d();

                vector.CastTo(out dir);

                if (weightV)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameters {v} cannot be weighted unless the extrusion direction is a curve");
                }
                if (lengthsV)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Lengths between control points {v} cannot be used unless the extrusion direction is a curve");
                }
                if (angleV != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Angle accuracy {v} cannot be used unless the extrusion direction is a curve");
                }

                double dirLength = dir.Length;
                if (dirLength == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot extrude zero length.");
                    return;
                }
                // After unitizing, each {v} value becomes an absolute distance along the
                // direction.
                dir.Unitize();
                double uDist0 = 0;
                double uDist1 = 1;
                double ndzDist0 = 0;
                double ndzDist1 = dirLength;
                for (int j = 0; j < parametersV.Count; j++)
                {
                    // This linear remap from 0 to 1 onto 0 to dirLength reduces to v times length.
                    // For a vector of length 10, the defaults {0, 0.25, 0.5, 0.75, 1} become {0,
                    // 2.5, 5, 7.5, 10}. Values outside 0 to 1 land before the start or past the
                    // end.
                    parametersV[j] = (ndzDist0 + (parametersV[j] - uDist0) * (ndzDist1 - ndzDist0) / (uDist1 - uDist0));
                }
                for (int i = 0; i < parametersV.Count; i++)
                {
                    allPolylines.Add(new Polyline(polyline));
                }
                for (int j = 0; j < parametersV.Count; j++)
                {
                    allPolylines[j].Transform(Transform.Translation(dir * parametersV[j]));
                }
            }
            else if (crv != null)
            {
                //translate profile to match first point of extrusion crv
                Vector3d move = polyline.PointAt(0) - crv.PointAtStart;

                // The path copy is shifted so its start coincides with the profile's first vertex,
                // and the domain change made during sampling touches only this copy.
                Curve duplicatecurve = crv.DuplicateCurve();
                duplicatecurve.Transform(Transform.Translation(move));
                Polyline crvpolyline = new Polyline();
                if (angleV != 0)
                {
                    crvpolyline = CurveToPolylineAccuracy(duplicatecurve, angleV);
                }
                else if (lengthsV)
                {
                    crvpolyline = CurveToPolylineControl(duplicatecurve);
                }
                else
                {
                    crvpolyline = CurveToPolylineParameters(duplicatecurve, parametersV, weightV);
                }

                // A polyline with N segments has N+1 vertices, so the loops below run through
                // index crvSegmentCount.
                int crvSegmentCount = crvpolyline.SegmentCount;

                for (int i = 0; i <= crvSegmentCount; i++)
                {
                    allPolylines.Add(new Polyline(polyline));
                }
                for (int i = 0; i <= crvSegmentCount; i++)
                {
                    Point3d point0 = crvpolyline.PointAt(i);
                    // Each copy is only translated, by the offset of path vertex i from the
                    // profile start, so the profile keeps its orientation and is not turned to
                    // follow the path tangent.
                    Vector3d moved = point0 - polyline.PointAt(0);
                    allPolylines[i].Transform(Transform.Translation(moved));
                }
            }
            else if (point != null)
            {
                Point3d end;
                end = new Point3d();

                point.CastTo(out end);

                if (weightV)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameters {v} cannot be weighted unless the extrusion direction is a curve");
                }
                if (lengthsV)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Lengths between control points {v} cannot be used unless the extrusion direction is a curve");
                }
                if (angleV != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Angle accuracy {v} cannot be used unless the extrusion direction is a curve");
                }

                //line segments
                List<NurbsCurve> lines = new List<NurbsCurve>();

                // A polyline with N segments has N+1 points, so the loop runs through index
                // polySegmentCount and builds one ray from every vertex to the target point.
                int polySegmentCount = polyline.SegmentCount;

                for (int i = 0; i <= polySegmentCount; i++)
                {
                    Line segment = new Line(polyline.PointAt(i), end);

                    NurbsCurve crvSegment = segment.ToNurbsCurve();
                    // Each ray is reparameterized to 0 to 1. Points are then taken by normalized
                    // length, so v = 0.25 lies a quarter of the way from the profile vertex to the
                    // target.
                    crvSegment.Domain = domain;
                    lines.Add(crvSegment);
                }

                for(int i = 0; i < parametersV.Count; i++)
                {
                    Polyline poly = new Polyline();
                    // At v = 1 every ray ends at the same point, so that ring would collapse. It
                    // is skipped, and the flag requests a triangle fan instead. With the defaults,
                    // rings are built at 0, 0.25, 0.5 and 0.75, and capped1 is set.
                    if(i == 0 && parametersV[i] == 1)
                    {
                        capped0 = true;
                        continue;
                    }
                    else if (i == parametersV.Count - 1 && parametersV[parametersV.Count - 1] == 1)
                    {
                        capped1 = true;
                        continue;
                    }
                    else
                    {
                        for (int j = 0; j < lines.Count; j++)
                        {
                            poly.Add(lines[j].PointAtNormalizedLength(parametersV[i]));
                        }

                        allPolylines.Add(poly);
                    }
                }
                // With the target after the last ring, the fan's natural winding runs opposite to
                // Mesher's quads, so flip is true. In the capped0 case the target precedes the
                // ring, and the winding already agrees.
                if (capped1)
                {
                    cap0.Append(MeshExtrusionToPoint(allPolylines[allPolylines.Count - 1], end, true));
                }
                else if (capped0)
                {
                    // The station at index 0 was skipped, so allPolylines[0] here is the ring at
                    // the second {v} value.
                    cap0.Append(MeshExtrusionToPoint(allPolylines[0], end, false));
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }
            //make mesh
            for (int j = 0; j < allPolylines.Count - 1; j++)
            {
                Polyline pl0 = allPolylines[j];
                Polyline pl1 = allPolylines[j + 1];

                extr.Append(Mesher(pl0, pl1));
            }

            // cap0 only gains faces in the point branch, when one end value was 1.
            if (cap0 != null && cap0.IsValid)
            {
                extr.Append(cap0);
            }

            if (triangulate)
            {
                extr.Faces.ConvertQuadsToTriangles();
            }
            // Coincident quad corners, such as those produced by zero-length segments or duplicate
            // parameters, leave degenerate faces that are removed here.
            extr.Faces.CullDegenerateFaces();
            extr.Vertices.CullUnused();
            // Mesher and the fan give every face its own vertices. Welding identical positions
            // joins the strips into one connected mesh, which the normal unification and the
            // naked-edge search below depend on.
            extr.Vertices.CombineIdentical(true, true);
            extr.UnifyNormals();
            extr.Normals.ComputeNormals();
            extr.FaceNormals.ComputeFaceNormals();
            extr.Compact();

            if (cap && profileCrv.IsClosed)
            {
                // For a closed profile, the naked edges are the open start and end loops, and each
                // is filled with a planar-region mesh.
                var outlines = extr.GetNakedEdges();
                for (int i = 0; outlines != null && i < outlines.Length; i++)
                {
                    var result = Mesh.CreateFromClosedPolyline(outlines[i]);
                    if (result == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh could not be capped.");
                        // A failed loop stops the capping, but caps already appended are kept.
                        break;
                    }

                    extr.Append(result);
                }
                extr.Normals.ComputeNormals();
                extr.FaceNormals.ComputeFaceNormals();
                // The new cap vertices duplicate the boundary vertices, so a second weld and
                // normal unification join them to the extrusion.
                extr.Vertices.CombineIdentical(true, true);
                extr.UnifyNormals();
                extr.Normals.ComputeNormals();
                extr.FaceNormals.ComputeFaceNormals();
                extr.Compact();
            }

            DA.SetData(0, extr);
        }

        /// <summary>
        /// Builds a strip between two polylines, with one quad for each segment of p1. It reads p2
        /// at the same indexes, so p2 needs at least p1.Count points. Vertices are not shared
        /// between quads.
        /// </summary>
        public Mesh Mesher(Polyline p1, Polyline p2)
        {
            Mesh finishMesh = new Mesh();
            for (int i = 0; i <= p1.Count - 2; i++)
            {
                Mesh Mesh = new Mesh();

                Mesh.Vertices.Add(p1[i]);
                Mesh.Vertices.Add(p2[i]);
                Mesh.Vertices.Add(p1[i + 1]);
                Mesh.Vertices.Add(p2[i + 1]);

                // The order 0,2,3,1 walks p1[i], p1[i+1], p2[i+1], p2[i] around the quad, giving
                // every quad in the strip the same winding.
                Mesh.Faces.AddFace(0, 2, 3, 1);

                finishMesh.Append(Mesh);
            }
            return finishMesh;
        }

        public Polyline CurveToPolylineParameters(Curve curve, List<double> parameters, bool weighted)
        {
            // This sets the Domain of the curve passed in, so the caller's curve is
            // reparameterized to 0 to 1 as a side effect.
            curve.Domain = new Interval(0, 1);
            Polyline polyline = new Polyline();
            for (int i = 0; i < parameters.Count; i++)
            {
                // Unweighted sampling uses fractions of arc length, so evenly spaced values give
                // equal-length segments. Weighted sampling uses the 0 to 1 curve parameter
                // directly, so spacing follows the curve's parameterization rather than its
                // length.
                if (!weighted)
                {
                    polyline.Add(curve.PointAtNormalizedLength(parameters[i]));
                }
                else
                {
                    polyline.Add(curve.PointAt(parameters[i]));
                }
            }
            return polyline;
        }

        public Polyline CurveToPolylineControl(Curve curve)
        {
            Polyline polyline = new Polyline();
            // Uses the control polygon of the NURBS form. For a polyline these are its vertices,
            // but for a higher-degree curve most of these points lie off the curve.
            polyline = curve.ToNurbsCurve().Points.ControlPolygon();
            return polyline;
        }

        public Polyline CurveToPolylineAccuracy(Curve curve, double angle)
        {
            // Converts degrees to radians, so 10 becomes about 0.1745.
            angle = (System.Math.PI / 180) * angle;
            // Only the maximum angle between segments is given, and the start point is kept. The
            // other count, ratio, tolerance and length arguments are left at 0.
            PolylineCurve polyCrv = new PolylineCurve(curve.ToPolyline(0, 0, angle, 0, 0, 0, 0, 0, true));
            Polyline polyline = new Polyline();
            polyCrv.TryGetPolyline(out polyline);
            return polyline;
        }

        /// <summary>
        /// Builds a fan of triangles from a shared apex vertex at index 0 to each polyline segment.
        /// Every segment adds its own two vertices.
        /// </summary>
        public Mesh MeshExtrusionToPoint(Polyline polyline, Point3d point, bool flip)
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.Add(point);

            for (int j = 0; j <= polyline.Count - 2; j++)
            {
                mesh.Vertices.Add(polyline[j]);
                mesh.Vertices.Add(polyline[j + 1]);
                // The newest two vertices are polyline[j+1] and polyline[j], so each triangle is
                // apex, polyline[j+1], polyline[j].
                mesh.Faces.AddFace(0, mesh.Vertices.Count - 1, mesh.Vertices.Count - 2);
            }
            if (flip)
            {
                // Reverses the face winding and normals so the fan matches the adjacent strip when
                // the apex comes after the ring.
                mesh.Flip(true, true, true);
            }
            return mesh;
        }
        protected override Bitmap Icon { get { return Properties.Resources.PfExtrMshIcon; } }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Grasshopper stores this identifier in saved definitions to find the component, so
        /// changing it breaks existing files.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("095bae8c-9019-4d9c-809e-702c7d8c03ab"); } }

    }
}
