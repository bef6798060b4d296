/*
 * Turns a polyline curve into a mesh whose naked edges follow that boundary, optionally merging
 * triangles into quads. An open polyline is closed by appending its start point, because the mesh
 * is built from a closed polyline. After meshing, identical vertices are combined, normals are
 * unified and recomputed, and the mesh is compacted. A runtime error message stops the solve when
 * the curve is not a polyline or when no mesh can be made.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class PolylineToMesh_OBSOLETE_2 : GH_Component
    {
        public PolylineToMesh_OBSOLETE_2() : base("Polyline To Mesh", "PLine2Msh", "Create a mesh from a closed or open polyline boundary.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "Pl", "Polyline boundary which represents the naked edges of the mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Quadrangulate", "Q", "Make quad mesh faces where possible", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Resulting mesh from polyline boundary", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveInput = new GH_Curve();
            if (!DA.GetData(0, ref curveInput))
                return;

            if (!curveInput.IsValid)
                return;

            Curve convertCurve = null;
            curveInput.CastTo(out convertCurve);

            DA.GetData(0, ref convertCurve);

            bool quadrangulate = false;
            DA.GetData(1, ref quadrangulate);

            Polyline pLineBoundary = new Polyline();
            // Any curve that cannot be read exactly as a polyline stops the solve with an error;
            // no conversion is attempted.
            if (!convertCurve.TryGetPolyline(out pLineBoundary))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve must be a polyline, try converting it to a polyline with Grasshopper's Curve To Polyline component.");
                return;
            }

            // The loop copies every existing vertex (segment count + 1 of them) and then repeats
            // the first one, which adds a closing segment from end to start. A three-point open
            // polyline becomes a four-point closed one.
            if (!pLineBoundary.IsClosed)
            {
                var numberOfSegments = pLineBoundary.SegmentCount;
                List<Rhino.Geometry.Point3d> points = new List<Point3d>();
                for (int i = 0; i < numberOfSegments + 1; i++)
                {
                    points.Add(pLineBoundary.PointAt(i));
                }
                points.Add(pLineBoundary.PointAt(0));
                pLineBoundary = new Polyline(points);
            }

            Mesh meshOutput = Mesh.CreateFromClosedPolyline(pLineBoundary);
            
            // A null result from the mesher ends the solve with an error and no output.
            if (meshOutput == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh could not be made.");
                return;
            }

            if (quadrangulate)
            {
                // The arguments are the angle tolerance in radians and the ratio tolerance used
                // when pairing triangles into quads; triangles that do not qualify stay triangles.
                meshOutput.Faces.ConvertTrianglesToQuads(0.034906585039886591, 0.0);
            }

            meshOutput.Normals.ComputeNormals();
            meshOutput.FaceNormals.ComputeFaceNormals();
            // Combining identical vertices changes the topology, so normals are unified and both
            // normal sets are computed again afterwards.
            meshOutput.Vertices.CombineIdentical(true, true);
            meshOutput.UnifyNormals();
            meshOutput.Normals.ComputeNormals();
            meshOutput.FaceNormals.ComputeFaceNormals();
            meshOutput.Compact();

            DA.SetData(0, meshOutput);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfPLine2MshIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("3118b481-e1a0-4128-ad2f-3ce6324f96ef");
    }
}
