/*
 * Builds a mesh by repeated morphing: at each step a copy of that step's mesh is box-morphed from
 * its reference box onto every face of the current base mesh, and the joined result becomes the
 * next base. SolveInstance takes the absolute step count, rejects input lists longer than it and
 * pads shorter ones by repeating their last item. With a non-zero weld distance the base, the step
 * meshes and each step result are cleaned and welded by proximity. The welding uses RTreeHelper
 * sphere searches that collect indices in DistanceSearchData. Each face's box spans that face and
 * the matching face of the base offset by the negated thickness.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Collections;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    /// <summary>
    /// recursive mesh morph with mesh geometries and their corresponding box domains
    /// </summary>
    public class RecursiveMorphMesh_OBSOLETE : GH_Component
    {
        #region Constructors

        /// <summary> Constructor </summary>
        public RecursiveMorphMesh_OBSOLETE() : base("Recursive Morph Mesh","ReMorphMsh",
            "Recursively morph mesh geometries onto mesh faces starting from morphing onto a base mesh, " +
            "the resulting mesh of each recursive morphing step becomes the new base mesh for the next steps " +
            "mesh geometry to morph onto its faces.",
            "Braravel", "Mesh")
        {
        }

        #endregion

        #region Inputs and outputs

        /// <summary>
        /// Registration order fixes the indices read in SolveInstance: 0 base, 1 steps, 2 meshes, 3
        /// boxes, 4 thicknesses, 5 weld distance. Item i of inputs 2 to 4 is used at step i.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Base Mesh", "B",
                "Base mesh to morph the first mesh geometry onto its faces" + Environment.NewLine +
                "(best results if using a lower poly mesh and smoothing the result mesh)",
                GH_ParamAccess.item);
            pManager.AddIntegerParameter("Steps", "N",
                "Number of recursive morphing steps" + Environment.NewLine + Environment.NewLine +
                "WARNING: Recursion creates new meshes on each mesh face potentially at an exponetial level. Step number values above 3 could create a lot of mesh faces. Please be sure to save your work in case your computer freezes with higher step numbers.",
                GH_ParamAccess.item, 1);
            pManager.AddMeshParameter("Meshes", "M",
                "A list of mesh geometries to morph, one mesh geometry for every recursive morphing step" + Environment.NewLine + "(best results if using lower poly meshes and smoothing the result mesh)",
                GH_ParamAccess.list);
            pManager.AddBoxParameter("References", "R",
                "A list of reference boxes to morph from, one reference box for every recursive morphing step" + Environment.NewLine + "(typically the bounding box of each mesh geometry to morph)",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Thicknesses", "T",
                "A list of thicknesses offset from mesh faces for morph heights, one thickness for every recursive morphing step",
                GH_ParamAccess.list, 1);
            pManager.AddNumberParameter("Weld Vertices", "W",
                "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)",
                GH_ParamAccess.item, 0.01);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Morphed", "M",
                "Resulting recursive morphed mesh",
                GH_ParamAccess.item);
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // declare variables
            var baseMesh = new Mesh();
            var steps = 0;
            var meshes = new List<Mesh>();
            var boxes = new List<Box>();
            var thicknesses = new List<double>();
            var weld = 0.0;

            // catch data
            DA.GetData(0, ref baseMesh);
            DA.GetData(1, ref steps);
            DA.GetDataList(2, meshes);
            DA.GetDataList(3, boxes);
            DA.GetDataList(4, thicknesses);
            DA.GetData(5, ref weld);

            // some validations
            steps = Math.Abs(steps);
            // The count has already been made absolute, so -2 steps runs as 2. A count of 3 or
            // more only adds a remark and does not stop the solve.
            if (steps >= 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Step number values above 3 will potentially create a lot of mesh faces. Please be sure to save your work in case your computer freezes.");
            }

            // Every oversized list gets its own error and no output is set. For example, 2 steps
            // with 3 meshes stops here even if the boxes and thicknesses fit.
            if (steps < meshes.Count || steps < boxes.Count || steps < thicknesses.Count)
            {
                if (steps < meshes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "You cannot supply more meshes than number of recursive morphing steps.");
                }
                if (steps < boxes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "You cannot supply more reference boxes than number of recursive morphing steps.");
                }
                if (steps < thicknesses.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "You cannot supply more thicknesses than number of recursive morphing steps.");
                }
            }
            else
            {
                // fill in lists if user feeds less data than provided steps
                if (steps > meshes.Count)
                {
                    // Padding repeats the last item: 3 steps with meshes [m0] becomes [m0, m0,
                    // m0], the same object three times. Boxes and thicknesses pad the same way, so
                    // a single thickness serves every step.
                    var remainder = Math.Abs(steps - meshes.Count);
                    for (int i = 0; i < remainder; i++)
                    {
                        meshes.Add(meshes[meshes.Count - 1]);
                    }
                }

                if (steps > boxes.Count)
                {
                    var remainder = Math.Abs(steps - boxes.Count);
                    for (int i = 0; i < remainder; i++)
                    {
                        boxes.Add(boxes[boxes.Count - 1]);
                    }
                }

                if (steps > thicknesses.Count)
                {
                    var remainder = Math.Abs(steps - thicknesses.Count);
                    for (int i = 0; i < remainder; i++)
                    {
                        thicknesses.Add(thicknesses[thicknesses.Count - 1]);
                    }
                }

                // Welding clusters vertices: each unvisited vertex takes all unvisited vertices
                // within weld distance (including itself), they are replaced by their average, and
                // map sends each old index to that new vertex.
                if (weld != 0)
                {
                    weld = Math.Abs(weld);
                    // Exact duplicates, unused vertices and degenerate faces are removed first, so
                    // the mask and map arrays sized next match the vertex list that RTreeHelper
                    // indexes.
                    baseMesh.Faces.CullDegenerateFaces();
                    baseMesh.Vertices.CullUnused();
                    baseMesh.Vertices.CombineIdentical(true, true);
                    var helper = new RTreeHelper(baseMesh);
                    // mask marks vertices already assigned to a cluster, and map[old] holds the
                    // index of that cluster's averaged vertex in temp.
                    var mask = new bool[baseMesh.Vertices.Count];
                    var map = new int[baseMesh.Vertices.Count];
                    var temp = new Mesh();

                    for (int i = 0; i < helper.Points.Count; i++)
                    {
                        if (!mask[i])
                        {
                            // Clustering is greedy in index order: an unvisited vertex within
                            // range of a lower index joins that cluster and is never searched from
                            // itself. Vertex i lies at distance zero and is unmasked, so it
                            // survives RemoveAll. Example with weld 0.01: vertices at x = 0, 0.005
                            // and 0.5 give clusters {0, 1} at x = 0.0025 and {2}, so map = [0, 0,
                            // 1].
                            var neighbours = helper.IndicesInRange(helper.Points[i], weld);
                            neighbours.RemoveAll(neighbour => mask[neighbour]);

                            var avg = new Point3d(0, 0, 0);
                            foreach (int neighbour in neighbours)
                            {
                                avg += helper.Points[neighbour];
                                mask[neighbour] = true;
                                map[neighbour] = temp.Vertices.Count;
                            }

                            temp.Vertices.Add(avg / neighbours.Count);
                        }
                    }

                    // Each face is rebuilt by passing its corners through map, keeping triangles
                    // as triangles and quads as quads. Corners merged into one cluster end up with
                    // repeated indices.
                    foreach (MeshFace face in baseMesh.Faces)
                    {
                        var a = map[face.A];
                        var b = map[face.B];
                        var c = map[face.C];
                        if (face.IsTriangle)
                        {
                            temp.Faces.AddFace(a, b, c);
                        }
                        else
                        {
                            var d = map[face.D];
                            temp.Faces.AddFace(a, b, c, d);
                        }
                    }

                    // The welded mesh replaces the base and carries only positions and faces, with
                    // no normals.
                    baseMesh = temp;
                }

                if (weld != 0)
                {
                    weld = Math.Abs(weld);
                    // The same clean-and-weld is applied to every step mesh, replacing each list
                    // entry with its welded copy.
                    for (int i = 0; i < meshes.Count; i++)
                    {
                        meshes[i].Faces.CullDegenerateFaces();
                        meshes[i].Vertices.CullUnused();
                        meshes[i].Vertices.CombineIdentical(true, true);
                        var helper = new RTreeHelper(meshes[i]);
                        var mask = new bool[meshes[i].Vertices.Count];
                        var map = new int[meshes[i].Vertices.Count];
                        var temp = new Mesh();

                        for (int j = 0; j < helper.Points.Count; j++)
                        {
                            if (!mask[j])
                            {
                                var neighbours = helper.IndicesInRange(helper.Points[j], weld);
                                neighbours.RemoveAll(neighbour => mask[neighbour]);

                                var avg = new Point3d(0, 0, 0);
                                foreach (int neighbour in neighbours)
                                {
                                    avg += helper.Points[neighbour];
                                    mask[neighbour] = true;
                                    map[neighbour] = temp.Vertices.Count;
                                }

                                temp.Vertices.Add(avg / neighbours.Count);
                            }
                        }

                        foreach (MeshFace face in meshes[i].Faces)
                        {
                            var a = map[face.A];
                            var b = map[face.B];
                            var c = map[face.C];
                            if (face.IsTriangle)
                            {
                                temp.Faces.AddFace(a, b, c);
                            }
                            else
                            {
                                var d = map[face.D];
                                temp.Faces.AddFace(a, b, c, d);
                            }
                        }

                        meshes[i] = temp;
                    }
                }

                // Each step multiplies the face count because the result holds one morphed copy
                // per base face. For example, a 6-face base and a 10-face step mesh give 60 faces,
                // and a second 10-face step gives 600 before welding.
                for (int i = 0; i < steps; i++)
                {
                    // Duplicating keeps meshes[i] unchanged, and each face below duplicates this
                    // copy again before morphing it.
                    var dupeMesh = GH_Convert.ToGeometricGoo(meshes[i]).DuplicateGeometry();
                    var resultMesh = new Mesh();
                    var offsetMesh = new Mesh();

                    if (thicknesses[i] == 0)
                    {
                        // With zero thickness the base serves as its own offset, so the top and
                        // bottom corners of each box coincide.
                        offsetMesh = baseMesh;
                    }
                    else
                    {
                        // The face loop pairs face j of the base with face j of this offset mesh
                        // and reads corners from each mesh's own vertex array.
                        offsetMesh = baseMesh.Offset(-thicknesses[i]);
                    }

                    var baseV = baseMesh.Vertices.ToPoint3dArray();
                    var offV = offsetMesh.Vertices.ToPoint3dArray();

                    for (int j = 0; j < baseMesh.Faces.Count; j++)
                    {
                        var temp = new List<Point3d>();
                        // A quad gives eight box corners: the four base corners, then the four
                        // matching offset corners. A triangle repeats corner A as its fourth
                        // corner on both layers, giving A, B, C, A then A', B', C', A'.
                        if (baseMesh.Faces[j].IsQuad)
                        {
                            temp.Add(baseV[baseMesh.Faces[j].A]);
                            temp.Add(baseV[baseMesh.Faces[j].B]);
                            temp.Add(baseV[baseMesh.Faces[j].C]);
                            temp.Add(baseV[baseMesh.Faces[j].D]);

                            temp.Add(offV[offsetMesh.Faces[j].A]);
                            temp.Add(offV[offsetMesh.Faces[j].B]);
                            temp.Add(offV[offsetMesh.Faces[j].C]);
                            temp.Add(offV[offsetMesh.Faces[j].D]);
                        }
                        else
                        {
                            temp.Add(baseV[baseMesh.Faces[j].A]);
                            temp.Add(baseV[baseMesh.Faces[j].B]);
                            temp.Add(baseV[baseMesh.Faces[j].C]);
                            temp.Add(baseV[baseMesh.Faces[j].A]);

                            temp.Add(offV[offsetMesh.Faces[j].A]);
                            temp.Add(offV[offsetMesh.Faces[j].B]);
                            temp.Add(offV[offsetMesh.Faces[j].C]);
                            temp.Add(offV[offsetMesh.Faces[j].A]);
                        }

                        // The step mesh is mapped from its reference box boxes[i] onto the twisted
                        // box built from those eight corners, using the document tolerance.
                        var boxToMorph = new GH_TwistedBox(temp);
                        var boxMorph = new SquishyXMorphs.Component_BoxMorph.GH_BoxMorph(boxes[i], boxToMorph);
                        boxMorph.PreserveStructure = false;
                        boxMorph.QuickPreview = false;
                        boxMorph.Tolerance = DocumentTolerance();

                        var nonMesh = dupeMesh.DuplicateGeometry();
                        nonMesh = nonMesh.Morph(boxMorph);

                        Mesh nextMesh = null;
                        // The morphed geometry is cast back to a Mesh and appended, so resultMesh
                        // gathers one morphed copy per base face.
                        nonMesh.CastTo(out nextMesh);
                        resultMesh.Append(nextMesh);
                    }

                    // The step result is welded the same way as the inputs, so copies on
                    // neighbouring faces that meet within the weld distance share vertices in the
                    // next step's base.
                    if (weld != 0)
                    {
                        weld = Math.Abs(weld);
                        resultMesh.Faces.CullDegenerateFaces();
                        resultMesh.Vertices.CullUnused();
                        resultMesh.Vertices.CombineIdentical(true, true);
                        var helper = new RTreeHelper(resultMesh);
                        var mask = new bool[resultMesh.Vertices.Count];
                        var map = new int[resultMesh.Vertices.Count];
                        var temp = new Mesh();

                        for (int j = 0; j < helper.Points.Count; j++)
                        {
                            if (!mask[j])
                            {
                                var neighbours = helper.IndicesInRange(helper.Points[j], weld);
                                neighbours.RemoveAll(neighbour => mask[neighbour]);

                                var avg = new Point3d(0, 0, 0);
                                foreach (int neighbour in neighbours)
                                {
                                    avg += helper.Points[neighbour];
                                    mask[neighbour] = true;
                                    map[neighbour] = temp.Vertices.Count;
                                }

                                temp.Vertices.Add(avg / neighbours.Count);
                            }
                        }

                        foreach (MeshFace face in resultMesh.Faces)
                        {
                            var a = map[face.A];
                            var b = map[face.B];
                            var c = map[face.C];
                            if (face.IsTriangle)
                            {
                                temp.Faces.AddFace(a, b, c);
                            }
                            else
                            {
                                var d = map[face.D];
                                temp.Faces.AddFace(a, b, c, d);
                            }
                        }

                        resultMesh = temp;
                    }

                    // The step result becomes the base for step i + 1, and after the last step it
                    // is the component output.
                    baseMesh = resultMesh;
                }

                // Final cleanup culls degenerate faces and unused and identical vertices, then
                // computes normals and compacts the mesh before it is set as output.
                baseMesh.Faces.CullDegenerateFaces();
                baseMesh.Vertices.CullUnused();
                baseMesh.Vertices.CombineIdentical(true, true);
                baseMesh.Normals.ComputeNormals();
                baseMesh.FaceNormals.ComputeFaceNormals();
                baseMesh.Compact();

                DA.SetData(0, baseMesh);
            }
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Stores each vertex position in Points and in an RTree with the vertex index as its id.
        /// The ids a search returns therefore index Points as well as the weld's mask and map
        /// arrays.
        /// </summary>
        public class RTreeHelper
        {
            public RTreeHelper(Mesh mesh)
            {
                Points = new Point3dList();
                Tree = new RTree();

                for (int i = 0; i < mesh.Vertices.Count; i++)
                {
                    // Vertex coordinates are read as single precision and stored as Point3d for
                    // the tree and the averaging.
                    var toadd = new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                    Points.Add(toadd);
                    Tree.Insert(toadd, i);
                }
            }

            public RTree Tree { get; set; }

            public Point3dList Points { get; set; }

            /// <summary>
            /// Each call creates fresh DistanceSearchData and passes it to the sphere search as its
            /// tag. It returns the ids the callback collected, in the order the tree reports them.
            /// </summary>
            public List<int> IndicesInRange(Point3d searchPoint, double range)
            {
                // create a sphere
                DistanceSearchData data = new DistanceSearchData();
                Tree.Search(new Sphere(searchPoint, range), DistanceCallback, data);
                return data.Ids;
            }

            /// <summary>
            /// Being static, the callback reaches the current search's list only through e.Tag, and
            /// it adds every reported id without a further distance check.
            /// </summary>
            private static void DistanceCallback(object sender, RTreeEventArgs e)
            {
                var data = e.Tag as DistanceSearchData;
                data.Ids.Add(e.Id);
            }
        }

        /// <summary>
        /// Holds the id list that DistanceCallback fills during a single search.
        /// </summary>
        public class DistanceSearchData
        {
            public DistanceSearchData()
            {
                Ids = new List<int>();
            }

            public List<int> Ids { get; set; }
        }
        #endregion

        #region (De)Properties

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.PfReMorphMshIcon;


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid { get; } = new Guid("6f0d4e82-1384-4321-8233-7731bd862a21");

        /// <summary>
        /// The Exposure property controls where in the panel a component icon
        /// will appear. There are seven possible locations (primary to septenary), each of 
        /// which can be combined with the GH_Exposure.obscure flag, which ensures the component 
        /// will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        #endregion
    }
}
