/*
 * Filters a list of twisted boxes by whether they lie inside or outside a set of closed Breps.
 * SolveInstance meshes each Brep, keeps only the closed meshes, and calls TBoxInOutParallel once
 * per mesh to get a pass flag for each box. Those flags are then merged across meshes into one
 * keep flag per box: intersection keeps a box that passes for any mesh, while difference with
 * several meshes keeps only boxes that pass for every mesh. Kept boxes and their input indices are
 * output in input order, and the full input set is returned when nothing or everything is kept.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;
using System.Threading.Tasks;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class PolysurfaceBooleanTwistedBoxes : GH_Component
    {
        public PolysurfaceBooleanTwistedBoxes()
            : base("Polysurface Boolean Twisted Boxes", "PsrfBoolTBoxs", "Trim (remove) a set of twisted boxes by a boolean intersection or difference with one or multiple closed polysurfaces(Breps)." +
              Environment.NewLine + Environment.NewLine + "Slower but more accurate than the Boolean Twisted Boxes With Meshes component." +
              Environment.NewLine + Environment.NewLine + "[Multi-Threaded]", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by index (0 boxes, 1 Breps, 2 boolean type, 3 keep type),
            // so this order must match those GetData calls.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddBrepParameter("Polysurfaces", "Ps", "Closed polysurface(Brep) or polysurfaces(Breps) to trim with", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Boolean Type", "B", "True for boolean intersection (Trim away twisted boxes outside of the polysurface(Brep) or polysurfaces(Breps))" +
                 Environment.NewLine + "False for boolean difference (Trim away twisted boxes inside of the polysurface(Brep) or polysurfaces(Breps))", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" +
                  Environment.NewLine + Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the polysurface(Brep))" +
                  Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the polysurface(Brep)) (fastest)" +
                  Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the polysurface(Brep))", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the twisted box set was trimmed, False if the twisted box set was not trimmed", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<SquishyXMorphs.GH_TwistedBox> boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            DA.GetDataList(0, boxes);

            List<Brep> Ps = new List<Brep>();
            DA.GetDataList(1, Ps);

            bool B = false;
            DA.GetData(2, ref B);

            int K = 0;
            DA.GetData(3, ref K);

            //Stores the trimmed onces
            List<SquishyXMorphs.GH_TwistedBox> trimmedSet = new List<SquishyXMorphs.GH_TwistedBox>();
            //Stores the indices of twisted boxes that remain
            List<int> indicies = new List<int>();
            //Return bool
            bool boolToReturn = true;

            //Convert breps to mesh
            List<Mesh> meshes = new List<Mesh>();
            for (int i = 0; i < Ps.Count; i++)
            {
                // The meshes returned for one Brep are appended into a single mesh, so each Brep
                // yields one mesh whose closedness and inside tests cover the whole polysurface.
                Mesh[] tempMeshes = Mesh.CreateFromBrep(Ps[i]);
                Mesh tempMesh = new Mesh();
                for (int _i = 0; _i < tempMeshes.Length; _i++)
                {
                    tempMesh.Append(tempMeshes[_i]);
                }
                meshes.Add(tempMesh);
            }

            //Check for closed polysurfaces
            List<Mesh> closedMeshes = new List<Mesh>();
            // Only closed meshes are used, since IsPointInside needs a closed mesh to tell inside
            // from outside. Open Breps are dropped here and reported below.
            for (int i = 0; i < meshes.Count; i++)
            {
                if (meshes[i].IsClosed) { closedMeshes.Add(meshes[i]); }
            }

            // With exactly one box its result is added here; trimming still runs below and
            // rebuilds the output set.
            if (boxes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                trimmedSet.Add(boxes[0]);
                boolToReturn = false;
            }

            // With no closed mesh the component stops after this error and sets no outputs.
            if (closedMeshes.Count == 0 || closedMeshes == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "polysurfaces(Breps) must be closed for trimming.");
            }
            else
            {
                if (closedMeshes.Count > 0 && closedMeshes.Count < meshes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "polysurfaces(Breps) must be closed for trimming, opened polysurfaces(Breps) will be ignored.");
                }

                // Reset before the tests because TBoxInOutParallel only handles keep types 0 to 2,
                // and any other value would leave every flag false.
                if (K < 0 || K > 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                    K = 1;
                }

                double tol = GH_Component.DocumentTolerance();

                // An array gives indexed access inside Parallel.For, and its indices match boxes,
                // so insouts[i] and indicies refer to boxes[i].
                SquishyXMorphs.GH_TwistedBox[] tboxes = boxes.ToArray();
                bool[] insouts = new bool[tboxes.Length];
                // insoutCount counts how many meshes each box passed, and only difference with
                // several meshes uses it.
                int[] insoutCount = new int[tboxes.Length];

                for (int m = 0; m < closedMeshes.Count; m++)
                {
                    bool[] t = TBoxInOutParallel(closedMeshes[m], tboxes, B, K, tol);

                    // Intersection, or difference with a single mesh, merges by OR, so a box that
                    // passes for any mesh stays true. For example, with two meshes and B true, a
                    // box inside only the second mesh is kept.
                    if (B || !B && closedMeshes.Count == 1)
                    {
                        for (int i = 0; i < t.Length; i++)
                        {
                            if (t[i] == true)
                            { insouts[i] = true; }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < t.Length; i++)
                        {
                            if (t[i] == true)
                            { insoutCount[i]++; }
                        }
                    }
                }
                // Difference with several meshes needs a pass for every mesh, meaning the box is
                // outside all of them. With 3 meshes, a box outside only 2 has a count of 2 and is
                // dropped.
                if (!B && closedMeshes.Count > 1)
                {
                    for (int i = 0; i < insoutCount.Length; i++)
                    {
                        if (insoutCount[i] == closedMeshes.Count)
                        { insouts[i] = true; }
                    }
                }
                //Split up the twisted boxes into which ones you keep and which ones you don't 
                trimmedSet.Clear();
                for (int i = 0; i < tboxes.Length; i++)
                {
                    if (insouts[i])
                    {
                        trimmedSet.Add(boxes[i]);
                        indicies.Add(i);
                    }
                }

                if (trimmedSet == null || trimmedSet.Count == 0 || trimmedSet.Count == boxes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "polysurfaces(Breps) do not intersect or fully enclose the twisted box set, no trimming occured.");
                    trimmedSet.Clear();
                    trimmedSet.AddRange(boxes);
                    boolToReturn = false;
                }

                //Define the outputs
                DA.SetDataList(0, trimmedSet);
                DA.SetDataList(1, indicies);
                DA.SetData(2, boolToReturn);
            }
        }

        /// <summary>
        /// Returns one flag per box for one mesh, computed in parallel with each iteration writing
        /// only its own slot. boolType true tests for inside and false for outside. keepType picks
        /// which points must satisfy that test: all eight corners, one sample point, or any corner.
        /// Values other than 0 to 2 leave every flag false.
        /// </summary>
        public static bool[] TBoxInOutParallel(Mesh mesh, SquishyXMorphs.GH_TwistedBox[] twistedBoxes, bool boolType, int keepType, double tolerance)
        {
            bool[] insouts = new bool[twistedBoxes.Length];

            Parallel.For(0, twistedBoxes.Length, (i) =>
            {
                if (keepType == 0)
                {
                    List<Point3d> points = new List<Point3d>
                        {twistedBoxes[i].Corner(0),twistedBoxes[i].Corner(1),
                        twistedBoxes[i].Corner(2),twistedBoxes[i].Corner(3),
                        twistedBoxes[i].Corner(4),twistedBoxes[i].Corner(5),
                        twistedBoxes[i].Corner(6),twistedBoxes[i].Corner(7)};

                    // Corners are tested with strictlyIn set to true, so a corner lying on the
                    // mesh within tolerance counts as outside. The sample point in keep type 1
                    // uses false, which counts such points as inside.
                    if (boolType)
                    {
                        int t = 0;
                        // t holds the last consecutive passing corner, counted from corner 0. It
                        // equals 7 only when all eight pass; a fail at corner 5 leaves t at 4.
                        for (int j = 0; j < points.Count; j++)
                        {
                            if (mesh.IsPointInside(points[j], tolerance, true))
                            { t = j; }
                            else { break; }
                        }
                        if (t == 7)
                        { insouts[i] = true; }
                        else { insouts[i] = false; }
                    }

                    if (!boolType)
                    {
                        int t = 0;
                        for (int j = 0; j < points.Count; j++)
                        {
                            if (!mesh.IsPointInside(points[j], tolerance, true))
                            { t = j; }
                            else { break; }
                        }
                        if (t == 7)
                        { insouts[i] = true; }
                        else { insouts[i] = false; }
                    }
                }

                if (keepType == 1)
                {
                    Point3d point = new Point3d();
                    // One sample point at parameters 0.49 in each direction decides the box, so
                    // this mode needs only one inside test per box.
                    point = twistedBoxes[i].PointAt(0.49, 0.49, 0.49);

                    if (boolType)
                    {
                        if (mesh.IsPointInside(point, tolerance, false))
                        { insouts[i] = true; }
                        else { insouts[i] = false; }
                    }

                    if (!boolType)
                    {
                        if (!mesh.IsPointInside(point, tolerance, false))
                        { insouts[i] = true; }
                        else { insouts[i] = false; }
                    }
                }

                if (keepType == 2)
                {
                    List<Point3d> points = new List<Point3d>
                        {twistedBoxes[i].Corner(0),twistedBoxes[i].Corner(1),
                        twistedBoxes[i].Corner(2),twistedBoxes[i].Corner(3),
                        twistedBoxes[i].Corner(4),twistedBoxes[i].Corner(5),
                        twistedBoxes[i].Corner(6),twistedBoxes[i].Corner(7)};
                    if (boolType)
                    {
                        // Sets the flag to true and stops at the first corner that passes. The
                        // flag ends false only if all eight corners fail.
                        for (int j = 0; j < points.Count; j++)
                        {
                            if (mesh.IsPointInside(points[j], tolerance, true))
                            { insouts[i] = true; break; }
                            else
                            { insouts[i] = false; }
                        }
                    }

                    if (!boolType)
                    {
                        for (int j = 0; j < points.Count; j++)
                        {
                            if (!mesh.IsPointInside(points[j], tolerance, true))
                            { insouts[i] = true; break; }
                            else
                            { insouts[i] = false; }
                        }
                    }
                }
            });

            return insouts;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Braravel.Properties.Resources.PfBoolTBoxsPsrfIcon; }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("ef1dd215-f78f-43d3-9404-f307ac5b5c4a"); }
        }
    }
}
