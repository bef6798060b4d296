/*
 * Builds layers of twisted boxes between a stack of meshes that share vertex and face order.
 * SolveInstance first checks vertex counts, then maps each w value to a position between two
 * neighbouring meshes. It gets there either by straight blending of matching vertices or by
 * sampling a cubic curve drawn through the matching vertex of every mesh. Each w value yields one
 * mesh in meshLoc, and each face of the first mesh, taken between consecutive meshLoc entries,
 * becomes one GH_TwistedBox. Triangles are padded to eight points by repeating a corner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxThroughMeshes_OBSOLETE_2 : GH_Component
    {
        //Constructor - Establish Component Name, Description, Tab Location, SubTab Location
        public TwistedBoxThroughMeshes_OBSOLETE_2()
          : base("Twisted Box Through Meshes", "TBoxThruMshs",
              "Create a layered array of connected twisted boxes through a set of meshes from the faces, works on quad and triangle faces." +
              " Meshes must have the same topology.",
          "Braravel", "Twisted Box")
        { }

        //Create Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The list is treated as an ordered stack: list order is the w direction, and vertex j
            // of one mesh is paired with vertex j of every other mesh.
            pManager.AddMeshParameter("Mesh", "M", "" +
                                       "Set of meshes to create twisted box array through", GH_ParamAccess.list);
            // Without Normalized, w is measured in mesh indices: 1.5 is halfway between the second
            // and third mesh.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through meshes {w} domain (0.0 = {w}Mesh at index 0, Index number of last mesh = {w}Mesh at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last mesh, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Normalized", "N", "If True, use normalized {w} division parameters ({w} 0.0 = Mesh at M start, {w} 1.0 = Mesh at M end)",GH_ParamAccess.item, false);
            // Values 1 to 3 pick a knot style from knotList below through interpType - 1.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);  
        }

        //Create Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            var template = new Parameter_TwistedBox();
            pManager.AddParameter(template, "Twisted Boxes", "TB", "Resulting twisted box array through meshes", GH_ParamAccess.list);
        }

        //Solve Instance, major component operation/grunt work
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> inMeshes = new List<Mesh>();
            DA.GetDataList("Mesh", inMeshes);

            List<double> inDivisions = new List<double>();
            DA.GetDataList("Parameters W", inDivisions);

            Boolean isnormal = false;
            DA.GetData("Normalized", ref isnormal);

            int interpType = 0;
            DA.GetData("Interpolation Type", ref interpType);

            // Check topology
            double countVertices = 0;
            // Topology is judged only by vertex count: the average count over all meshes must
            // equal the first mesh's count, e.g. counts 10, 10, 10 pass.
            for (int i = 0; i < inMeshes.Count; i++)
            {
                countVertices = countVertices + inMeshes[i].Vertices.Count;
            }
            if (!(countVertices / inMeshes.Count == inMeshes[0].Vertices.Count))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires meshes to have the same topology.");
            }
            else if (inMeshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires atleast two meshes.");
            }
            else
            {

                #region Settings //interpolated or linear//
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    // Out-of-range values are replaced by 0 after the warning, so the rest of the
                    // solve runs as linear.
                    interpType = 0;
                }

                // ajust divisions input of list doesnt have 0.0
                if (inDivisions.Count == 1)
                {
                    // A single w value gets 0 inserted ahead of it, so there are at least two
                    // values and one layer of boxes.
                    inDivisions.Insert(0, 0);
                }
                #endregion

                #region Normalize
                if (isnormal)
                {
                    double start = 0;
                    double end = 1.0;
                    double low = 0;
                    double high = inMeshes.Count - 1;

                    for (int i = 0; i < inDivisions.Count; i++)
                    {
                        // With start 0, end 1 and low 0, this reduces to w * (mesh count - 1):
                        // with 4 meshes, 0.5 becomes 1.5.
                        inDivisions[i] = low + ((inDivisions[i] - start) * ((high - low) / (end - start)));
                    }
                }
                #endregion

                #region MeshLoc //all the meshes to where they are instructed but not twisted boxes//
                List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();
                List<Mesh> meshLoc = new List<Mesh>();
                // construct all meshes to where they are instructed
                for (int i = 0; i < inDivisions.Count; i++)
                {
                    int index = 0;       // Which Mesh to reference
                    double val = 0;         // What %age between the 2 meshes
                    // Splits w into the lower mesh index and the fraction toward the next mesh,
                    // clamped at both ends. With 4 meshes, 1.5 gives index 1 and val 0.5, -0.2
                    // gives mesh 0, and 3 or more gives index 2 with val 1, which is the last
                    // mesh.
                    if (inDivisions[i] <= 0)
                    {
                        index = 0;
                        val = 0;
                    }
                    else if (inDivisions[i] >= inMeshes.Count - 1)
                    {
                        index = inMeshes.Count - 2;
                        val = 1;
                    }
                    else
                    {
                        index = (int)Math.Floor(inDivisions[i]);
                        val = inDivisions[i] % 1;
                    }

                    // Sized from the first mesh's vertex count, which the vertex-count check above
                    // ties to every mesh.
                    Point3d[] ptsW = new Point3d[inMeshes[0].Vertices.Count];

                    // Linear
                    if (interpType == 0 || inMeshes.Count < 3)
                    {
                        // Linear blending is also used when fewer than three meshes are given,
                        // whatever the interpolation setting.
                        Point3d[] pts0 = inMeshes[index].Vertices.ToPoint3dArray();
                        Point3d[] pts1 = inMeshes[index + 1].Vertices.ToPoint3dArray();

                        for (int j = 0; j < pts0.Length; j++)
                        {
                            // Each vertex moves from its position in the lower mesh toward the
                            // same vertex in the upper mesh by fraction val.
                            Vector3d vect1 = (pts1[j] - pts0[j]) * val;
                            ptsW[j] = pts0[j] + vect1;
                        }
                    }
                    // Interpolated
                    else
                    {
                        // List order sets the meaning of interpType 1, 2 and 3: chord, square-root
                        // chord, then uniform knots.
                        List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();
                        CurveKnotStyle knotChord = CurveKnotStyle.Chord;
                        CurveKnotStyle knotSqrt = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle knotUniform = CurveKnotStyle.Uniform;
                        knotList.Add(knotChord);
                        knotList.Add(knotSqrt);
                        knotList.Add(knotUniform);

                        // One curve is built per vertex index, through that vertex in every mesh
                        // in stack order, so the curve passes through each mesh's own vertex.
                        for (int j = 0; j < inMeshes[0].Vertices.Count; j++)
                        {
                            List<Point3d> interpPoints = new List<Point3d>();
                            for (int k = 0; k < inMeshes.Count; k++)
                            {
                                Point3d interpPoint = inMeshes[k].Vertices[j];
                                interpPoints.Add(interpPoint);
                            }
                            Curve interpCurve = Curve.CreateInterpolatedCurve(interpPoints, 3, knotList[interpType - 1]);
                            if (interpCurve == null)
                            {
                                // If no curve can be built, this vertex falls back to the same
                                // linear blend as interpType 0.
                                ptsW[j] = interpPoints[index] + (interpPoints[index + 1] - interpPoints[index]) * val;
                                continue;
                            }
                            List<Double> interpParaList = new List<Double>();
                            // Only interior points are located (k from 1 to count - 2), so
                            // splitting there gives one segment per gap between consecutive
                            // meshes: 4 meshes give 2 split points and 3 segments.
                            for (int k = 1; k < interpPoints.Count - 1; k++)
                            {
                                double t = 0;
                                interpCurve.ClosestPoint(interpPoints[k], out t);
                                interpParaList.Add(t);
                            }

                            Curve[] interpSplit = interpCurve.Split(interpParaList);
                            // Only when the segment count equals the gap count does
                            // interpSplit[index] correspond to the piece between mesh index and
                            // index + 1; on any other result linear blending is used instead.
                            if (interpSplit == null || interpSplit.Length != interpPoints.Count - 1)
                            {
                                ptsW[j] = interpPoints[index] + (interpPoints[index + 1] - interpPoints[index]) * val;
                                continue;
                            }
                            Interval dom = new Interval(0, 1);
                            interpSplit[index].Domain = dom;
                            // val is taken as a fraction of the segment's arc length, not of its
                            // parameter, so 0.5 lands halfway along the curve between the two
                            // meshes.
                            ptsW[j] = interpSplit[index].PointAtNormalizedLength(val);
                        }
                    }

                    Mesh meshW = new Mesh();
                    // Fractions within 0.0001 of either end reuse the input mesh object itself
                    // instead of building a new one.
                    if (val < 0.0001)
                    {
                        meshW = inMeshes[index];
                    }
                    else if (val > 0.9999)
                    {
                        meshW = inMeshes[index + 1];
                    }
                    else
                    {
                        meshW.Vertices.AddVertices(ptsW);
                        // Faces are copied from the lower mesh; the vertices keep the input order,
                        // so the copied face indices still refer to the matching vertices.
                        meshW.Faces.AddFaces(inMeshes[index].Faces.ToArray());
                    }

                    // Vertex and face normals are computed for the mesh placed in meshLoc.
                    meshW.Normals.ComputeNormals();
                    meshW.FaceNormals.ComputeFaceNormals();
                    meshLoc.Add(meshW);
                }
                #endregion

                #region TwistedBoxes //construct edges between meshes      
                // Each consecutive pair of meshLoc entries bounds one layer, so n w values give n
                // - 1 layers and (n - 1) * face count boxes, grouped layer by layer.
                for (int i = 0; i < meshLoc.Count - 1; i++)  // for each grouping (2 meshes) of meshLoc
                {
                    Point3d[] ptsqt = meshLoc[i].Vertices.ToPoint3dArray();
                    Point3d[] ptsofft = meshLoc[i + 1].Vertices.ToPoint3dArray();
                    // The face count and the quad test come from the first input mesh, while the
                    // corner indices come from meshLoc; this relies on every meshLoc entry sharing
                    // that face list.
                    for (int f = 0; f < inMeshes[0].Faces.Count; f++)    // for each face on topology
                    {
                        if (inMeshes[0].Faces[f].IsQuad)                 // if its a quad mesh create a twistedbox
                        {
                            List<Point3d> testpts1 = new List<Point3d>();
                            // Lower face corners A to D, then the upper face corners in the same
                            // order.
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].A]);
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].B]);
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].C]);
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].D]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].A]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].B]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].C]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].D]);

                            GH_TwistedBox quadtb = new GH_TwistedBox(testpts1);
                            twistedBoxes.Add(quadtb);
                        }
                        else                                             // if tri mesh create twistedbox
                        {
                            List<Point3d> testpts1 = new List<Point3d>();
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].A]);
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].B]);
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].C]);
                            // A is repeated as the fourth corner in both the lower and upper sets,
                            // so a triangle fills the eight-point layout with the edge from the
                            // fourth corner back to A at zero length.
                            testpts1.Add(ptsqt[meshLoc[i].Faces[f].A]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].A]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].B]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].C]);
                            testpts1.Add(ptsofft[meshLoc[i + 1].Faces[f].A]);

                            GH_TwistedBox tritb = new GH_TwistedBox(testpts1);
                            twistedBoxes.Add(tritb);
                        }
                    }
                }
                #endregion

                // Output is set only on this branch; both error branches above leave the output
                // empty.
                DA.SetDataList("Twisted Boxes", twistedBoxes);
            }  // if else chain for not same topology			
        }
        //Return Bitmap from resources file
        protected override Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxThruMshsIcon;
            }
        }

        //Return a unique identifier to let grasshopper know what this component is
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this fixed id, so
            // changing it stops existing files from finding the component.
            get { return new Guid("2f25d50b-4cc8-4097-bc93-461663cf9567"); }
        }
        #region Exposure & ObsoleteValues

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps the component off the toolbar tab; it still loads in definitions
                // that already contain it.
                return GH_Exposure.hidden;
            }
            
        }
        #endregion  //  public override GH_Exposure Exposure
    }  // public class TwistedBoxThroughMeshes_OBSOLETE_2():GH_Component

}  // namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
