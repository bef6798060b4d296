using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Collections;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    /// <summary>
    /// GH component: Grasshopper component class.
    /// </summary>
    public class RecursiveMorphMesh : GH_Component
    {
        /// <summary>
        /// Exposure of the component in its panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        /// <summary>
        /// The Guid is used for serialization and should be unquie for each component. Do not copy this Guid to new components. Online GUID generators can be used.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("2c6826d6-d4e6-4713-b6e4-30123746cacf"); } }

        /// <summary>
        /// Any icon must be 24 pixels by 24 pixels
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfReMorphMshIcon; } }

        /// <summary>
        /// Initializes a new instance of the GUI class.
        /// Subcatagory the name(s) of the panel(s) this GH component is to be exposed to.
        /// The last string is the Subcategory the GH component will be added to.
        /// Example with one panel "Mesh", Example with three panels "Mesh", "Triangulation", "New1"
        /// </summary>
        public RecursiveMorphMesh()
            : base("Recursive Morph Mesh", "ReMorphMsh", "Recursively morph mesh geometries onto mesh faces starting from morphing onto a base mesh, the resulting mesh of each recursive morphing step becomes the new base mesh for the next steps mesh geometry to morph onto its faces.", "Braravel", "Mesh") { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // input _ mesh
            pManager.AddMeshParameter("Base Mesh", "B", "Base mesh to morph the first mesh geometry onto its faces" + Environment.NewLine + "(best results if using a lower poly mesh and smoothing the result mesh)", GH_ParamAccess.item);

            // input _ int
            pManager.AddIntegerParameter("Steps", "N", "Number of recursive morphing steps" + Environment.NewLine + Environment.NewLine + "WARNING: Recursion creates new meshes on each mesh face potentially at an exponetial level. Step number values above 3 could create a lot of mesh faces. Please be sure to save your work in case your computer freezes with higher step numbers.", GH_ParamAccess.item, 1);

            // input _ meshes
            pManager.AddMeshParameter("Meshes", "M", "A list of mesh geometries to morph, one mesh geometry for every recursive morphing step" + Environment.NewLine + "(best results if using lower poly meshes and smoothing the result mesh)", GH_ParamAccess.list);

            // input _ boxes
            pManager.AddBoxParameter("References", "R", "A list of reference boxes to morph from, one reference box for every recursive morphing step" + Environment.NewLine + "(typically the bounding box of each mesh geometry to morph)", GH_ParamAccess.list);

            // input _ doubles
            pManager.AddNumberParameter("Thicknesses", "T", "A list of thicknesses offset from mesh faces for morph heights, one thickness for every recursive morphing step", GH_ParamAccess.list, 1);

            // input _ weld
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.01);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // output _ mesh
            pManager.AddMeshParameter("Morphed", "M", "Resulting recursive morphed mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input

            // mesh
            Mesh _base_mesh = new Mesh();
            DA.GetData(0, ref _base_mesh);

            // int
            int steps = 0;
            DA.GetData(1, ref steps);

            // meshes
            List<Mesh> _meshes = new List<Mesh>();
            DA.GetDataList(2, _meshes);

            // boxes
            List<Box> references = new List<Box>();
            DA.GetDataList(3, references);

            // doubles
            List<double> thickness = new List<double>();
            DA.GetDataList(4, thickness);

            // double _ # 5 is specific
            double weld = 0.0;
            DA.GetData(5, ref weld);

            #endregion

            // check for data issues relating to steps
            steps = Math.Abs(steps);
            // Only a blank-level remark is raised here, so a step count of 3 or more still runs;
            // the result grows with each step because every face of the current base receives a
            // full copy of that step's mesh.
            if (steps >= 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Step number values above 3 will potentially create a lot of mesh faces. Please be sure to save your work in case your computer freezes.");
            }
            // give error message and return if steps value is lower than respective lists
            if (steps < _meshes.Count || steps < references.Count || steps < thickness.Count)
            {
                // Each list is checked on its own so every overlong list gets its own error; no
                // output is set on this path.
                if (steps < _meshes.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more meshes than number of recursive morphing steps."); }
                if (steps < references.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more reference boxes than number of recursive morphing steps."); }
                if (steps < thickness.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more thicknesses than number of recursive morphing steps."); }
            }
            else
            {
                // make uniform lists if the three lists are not of the same count
                if (steps > _meshes.Count)
                {
                    // from 13 to 18 subtract and then run for loop and then take last value repeatedly add
                    double repeats = Math.Abs(steps - _meshes.Count);
                    // Short lists are padded by repeating their last entry until they hold one
                    // entry per step, e.g. 2 meshes and 5 steps gives 3 more copies of the second
                    // mesh. An empty list has no last entry, so this needs at least one item.
                    for (int i = 0; i < repeats; i++)
                    { _meshes.Add(_meshes[_meshes.Count - 1]); }
                }
                if (steps > references.Count)
                {
                    // from 13 to 18 subtract and then run for loop and then take last value repeatedly add
                    double repeats = Math.Abs(steps - references.Count);
                    for (int i = 0; i < repeats; i++)
                    { references.Add(references[references.Count - 1]); }
                }
                if (steps > thickness.Count)
                {
                    // from 13 to 18 subtract and then run for loop and then take last value repeatedly add
                    double repeats = Math.Abs(steps - thickness.Count);
                    for (int i = 0; i < repeats; i++)
                    { thickness.Add(thickness[thickness.Count - 1]); }
                }

                // weld base mesh
                if (weld != 0.0)
                {
                    #region weld

                    // A negative weld distance is treated as its size, so -0.01 welds the same as
                    // 0.01.
                    weld = Math.Abs(weld);
                    RTreeHelper tree = new RTreeHelper(_base_mesh);

                    bool[] isWelded = new bool[_base_mesh.Vertices.Count];
                    int[] weldIndexMap = new int[_base_mesh.Vertices.Count];
                    Mesh collectionMesh = new Mesh();
                    // Points and mesh vertices share indices because the tree is filled in vertex
                    // order, so i indexes both isWelded and weldIndexMap.
                    for (int i = 0; i < tree.Points.Count; ++i)
                    {
                        // A vertex already merged into an earlier group is skipped, so each vertex
                        // joins the first group that reaches it and is never counted twice.
                        if (isWelded[i]) continue;

                        // The search sphere includes the point itself, so the group always has at
                        // least one member and the average below never divides by zero.
                        List<int> closerthanWploc = tree.IndicesInRange(tree.Points[i], weld);
                        closerthanWploc.RemoveAll(j => isWelded[j]);
                        Point3d weldpt = new Point3d(0, 0, 0);

                        //get average of all close points -- average pts as new value
                        foreach (int j in closerthanWploc)
                        {
                            weldpt += tree.Points[j];
                            isWelded[j] = true;
                            // Every member of the group maps to the index the averaged point is
                            // about to take, i.e. the current vertex count before the Add below.
                            weldIndexMap[j] = collectionMesh.Vertices.Count;
                        }
                        // The averaged position replaces the whole group, e.g. points at x = 0 and
                        // x = 0.004 become one vertex at x = 0.002.
                        weldpt /= closerthanWploc.Count;
                        collectionMesh.Vertices.Add(weldpt);
                    }

                    foreach (MeshFace face in _base_mesh.Faces)
                    {
                        // Faces are rebuilt against the merged vertices; a face whose corners
                        // collapsed onto one vertex becomes degenerate and is removed below.
                        int mapA = weldIndexMap[face.A];
                        int mapB = weldIndexMap[face.B];
                        int mapC = weldIndexMap[face.C];
                        if (face.IsTriangle) collectionMesh.Faces.AddFace(mapA, mapB, mapC);
                        else
                        {
                            int mapD = weldIndexMap[face.D];
                            collectionMesh.Faces.AddFace(mapA, mapB, mapC, mapD);
                        }
                    }

                    // Degenerate faces are culled before unused vertices so vertices left over by
                    // removed faces are also dropped.
                    _base_mesh = collectionMesh;
                    _base_mesh.Faces.CullDegenerateFaces();
                    _base_mesh.Vertices.CullUnused();
                    _base_mesh.Vertices.CombineIdentical(true, true);

                    #endregion
                }

                // weld mesh list
                if (weld != 0.0)
                {
                    #region weld meshes in list

                    // The base mesh weld already made the distance positive; each template mesh is
                    // then welded the same way, one at a time.
                    weld = Math.Abs(weld);
                    for (int i = 0; i < _meshes.Count; i++)
                    {
                        RTreeHelper tree = new RTreeHelper(_meshes[i]);

                        bool[] isWelded = new bool[_meshes[i].Vertices.Count];
                        int[] weldIndexMap = new int[_meshes[i].Vertices.Count];
                        Mesh collectionMesh = new Mesh();
                        for (int j = 0; j < tree.Points.Count; ++j)
                        {
                            if (isWelded[j]) continue;

                            List<int> closerthanWploc = tree.IndicesInRange(tree.Points[j], weld);
                            closerthanWploc.RemoveAll(k => isWelded[k]);
                            Point3d weldpt = new Point3d(0, 0, 0);

                            //get average of all close points -- average pts as new value
                            foreach (int k in closerthanWploc)
                            {
                                weldpt += tree.Points[k];
                                isWelded[k] = true;
                                weldIndexMap[k] = collectionMesh.Vertices.Count;
                            }
                            weldpt /= closerthanWploc.Count;
                            collectionMesh.Vertices.Add(weldpt);
                        }

                        foreach (MeshFace face in _meshes[i].Faces)
                        {
                            int mapA = weldIndexMap[face.A];
                            int mapB = weldIndexMap[face.B];
                            int mapC = weldIndexMap[face.C];
                            if (face.IsTriangle) collectionMesh.Faces.AddFace(mapA, mapB, mapC);
                            else
                            {
                                int mapD = weldIndexMap[face.D];
                                collectionMesh.Faces.AddFace(mapA, mapB, mapC, mapD);
                            }
                        }

                        _meshes[i] = collectionMesh;
                        _meshes[i].Faces.CullDegenerateFaces();
                        _meshes[i].Vertices.CullUnused();
                        _meshes[i].Vertices.CombineIdentical(true, true);
                    }

                    #endregion
                }

                // go to work, straight recursion
                for (int i = 0; i < steps; i++)
                {
                    // set up construction
                    IGH_GeometricGoo mesh = GH_Convert.ToGeometricGoo(_meshes[i]);
                    // Each step works on a copy so the template in the list is not changed by
                    // morphing.
                    mesh = mesh.DuplicateGeometry();
                    Mesh collectionMesh = new Mesh();

                    // set up bias mesh
                    Mesh bias_mesh = new Mesh();
                    // A thickness of zero uses the base mesh as its own offset, so the top and
                    // bottom of each face box coincide; otherwise the offset goes the opposite way
                    // of the sign given.
                    if (thickness[i] == 0)
                    { bias_mesh = _base_mesh; }
                    else
                    { bias_mesh = _base_mesh.Offset(-thickness[i]); }

                    // points for each faces corners of both meshes
                    Point3d[] basePoints = _base_mesh.Vertices.ToPoint3dArray();
                    Point3d[] offsetPoints = bias_mesh.Vertices.ToPoint3dArray();

                    // loop each face into a twisted box, then morph with it and add the mesh to collection
                    for (int j = 0; j < _base_mesh.Faces.Count; j++)
                    {
                        // copy faces/corners into a twisted box compatible source, then make the twisted box
                        List<Point3d> corners = new List<Point3d>();
                        if (_base_mesh.Faces[j].IsQuad)
                        {
                            corners.Add(basePoints[_base_mesh.Faces[j].A]);
                            corners.Add(basePoints[_base_mesh.Faces[j].B]);
                            corners.Add(basePoints[_base_mesh.Faces[j].C]);
                            corners.Add(basePoints[_base_mesh.Faces[j].D]);
                            // The offset corners are read through bias_mesh's face j, which relies
                            // on the offset mesh keeping the base mesh's face order.
                            corners.Add(offsetPoints[bias_mesh.Faces[j].A]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].B]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].C]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].D]);
                        }
                        else
                        {
                            // triangulate the box
                            corners.Add(basePoints[_base_mesh.Faces[j].A]);
                            corners.Add(basePoints[_base_mesh.Faces[j].B]);
                            corners.Add(basePoints[_base_mesh.Faces[j].C]);
                            // A triangle repeats corner A as the fourth corner, so the eight-point
                            // box collapses one side to a point and the template is squeezed to a
                            // wedge.
                            corners.Add(basePoints[_base_mesh.Faces[j].A]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].A]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].B]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].C]);
                            corners.Add(offsetPoints[bias_mesh.Faces[j].A]);
                        }
                        // make twisted box from the 8 pt list
                        SquishyXMorphs.GH_TwistedBox twisted_box = new SquishyXMorphs.GH_TwistedBox(corners);

                        // morph
                        SquishyXMorphs.Component_BoxMorph.GH_BoxMorph morph = new SquishyXMorphs.Component_BoxMorph.GH_BoxMorph(references[i], twisted_box);
                        // PreserveStructure is off so the morphed geometry may be reshaped freely
                        // to follow the box.
                        morph.PreserveStructure = false;
                        morph.QuickPreview = false;
                        morph.Tolerance = GH_Component.DocumentTolerance();

                        // duplicate and morph the mesh geometry
                        IGH_GeometricGoo morphed = mesh.DuplicateGeometry();
                        morphed = morphed.Morph(morph);
                        Mesh result_mesh = null;
                        // If the cast to a mesh fails, result_mesh stays null and is still passed
                        // to Append.
                        morphed.CastTo(out result_mesh);

                        collectionMesh.Append(result_mesh);
                    }

                    // weld collection mesh
                    if (weld != 0.0)
                    {
                        #region weld

                        // This is the same averaging weld, applied to the joined result of this
                        // step so the seams between neighbouring face copies are closed.
                        weld = Math.Abs(weld);
                        RTreeHelper tree = new RTreeHelper(collectionMesh);

                        bool[] isWelded = new bool[collectionMesh.Vertices.Count];
                        int[] weldIndexMap = new int[collectionMesh.Vertices.Count];
                        Mesh collectionMesh2 = new Mesh();
                        for (int j = 0; j < tree.Points.Count; ++j)
                        {
                            if (isWelded[j]) continue;
                            
                            List<int> closerthanWploc = tree.IndicesInRange(tree.Points[j], weld);
                            closerthanWploc.RemoveAll(k => isWelded[k]);
                            Point3d weldpt = new Point3d(0, 0, 0);

                            //get average of all close points -- average pts as new value
                            foreach (int k in closerthanWploc)
                            {
                                weldpt += tree.Points[k];
                                isWelded[k] = true;
                                weldIndexMap[k] = collectionMesh2.Vertices.Count;
                            }
                            weldpt /= closerthanWploc.Count;
                            collectionMesh2.Vertices.Add(weldpt);
                        }

                        foreach (MeshFace face in collectionMesh.Faces)
                        {
                            int mapA = weldIndexMap[face.A];
                            int mapB = weldIndexMap[face.B];
                            int mapC = weldIndexMap[face.C];
                            if (face.IsTriangle) collectionMesh2.Faces.AddFace(mapA, mapB, mapC);
                            else
                            {
                                int mapD = weldIndexMap[face.D];
                                collectionMesh2.Faces.AddFace(mapA, mapB, mapC, mapD);
                            }
                        }

                        collectionMesh = collectionMesh2;
                        collectionMesh.Faces.CullDegenerateFaces();
                        collectionMesh.Vertices.CullUnused();
                        collectionMesh.Vertices.CombineIdentical(true, true);

                        #endregion
                    }

                    // This step's result becomes the base for the next step, so face count
                    // multiplies each step by the template face count.
                    _base_mesh = collectionMesh;
                }

                // cull/weld/compute/output mesh
                _base_mesh.Faces.CullDegenerateFaces();
                _base_mesh.Vertices.CullUnused();
                _base_mesh.Vertices.CombineIdentical(true, true);
                _base_mesh.Normals.ComputeNormals();
                _base_mesh.FaceNormals.ComputeFaceNormals();
                _base_mesh.Compact();
                DA.SetData(0, _base_mesh);
            }
        }

        /// <summary>
        /// R Tree Helper Class
        /// </summary>
        public class RTreeHelper
        {
            public RTreeHelper(Mesh mesh)
            {
                Points = new Point3dList();
                Tree = new RTree();
                for (int i = 0; i < mesh.Vertices.Count; ++i)
                {
                    // Vertices are copied into double-precision points so the search and the
                    // averaging use the same coordinates.
                    Point3d pt = new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                    Points.Add(pt);
                    Tree.Insert(pt, i);
                }
            }

            public RTree Tree
            {
                get;
                set;
            }

            public Point3dList Points
            {
                get;
                set;
            }

            public List<int> IndicesInRange(Point3d searchPoint, double range)
            {

                DistanceSearchData results = new DistanceSearchData();
                Sphere s = new Sphere(searchPoint, range);
                // The search is handed the results object, and the callback fills it with the ids
                // of every point inside the sphere.
                Tree.Search(s, DistanceCallback, results);

                return results.Ids;

            }

            static void DistanceCallback(object sender, RTreeEventArgs e)
            {
                // The result comes back through the tag, so the callback itself keeps no state
                // between searches.
                DistanceSearchData distanceData = e.Tag as DistanceSearchData;

                distanceData.Ids.Add(e.Id);
            }

        }

        /// <summary>
        /// distance search data class
        /// </summary>
        public class DistanceSearchData
        {
            public DistanceSearchData()
            {
                Ids = new List<int>();
            }

            public List<int> Ids
            {
                get;
                set;
            }

        }
    }
}
