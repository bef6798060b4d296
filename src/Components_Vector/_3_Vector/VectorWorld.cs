/*
 * Produces fixed direction vectors on a plane: the cardinal axis directions, the diagonal
 * directions toward the corners of a unit square or cube, or both, each paired with a one-unit
 * line from the plane's origin. The direction type picks which groups run, and the 2D flag drops
 * the plane's Z directions and corners. Cardinals are always added before diagonals, so with type
 * 2 the output lists the axis directions first, then the diagonals in the order their points were
 * generated.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Vector._3_Vector
{
    /// <summary>
    /// Braravel Component <see cref="VectorWorld"/>.
    /// </summary>
    public class VectorWorld : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VectorWorld"/> class.
        /// </summary>
        public VectorWorld()
            : base(
            "Vector World",
            "VecWorld",
            "Create plane axis aligned vectors outward from a base planes origin",
            "Braravel",
            "Vector")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // With no plane connected, the directions are built on world XY at the world origin.
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for vector world orientation and location", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Direction Type", "T", "Determines the vector world directions to use" + Environment.NewLine + Environment.NewLine + "0 = Cardinal" + Environment.NewLine + "1 = InterCardinal" + Environment.NewLine + "2 = Cardinal + InterCardinal", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Dimensionality", "D", "True for 2D. False for 3D", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Resulting axis aligned vectors", GH_ParamAccess.list);
            pManager.AddLineParameter("Lines", "L", "Line representation of the vectors", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane cplane = new Plane();
            DA.GetData(0, ref cplane);
            int type = 0;
            DA.GetData(1, ref type);
            bool flat = false;
            DA.GetData(2, ref flat);

            // Values outside 0 to 2 fall back to type 2, which outputs both groups.
            if (type < 0 || type > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid direction type values are 0,1,2. Cardinal + InterCardinal world type will be used because the current direction value is not in this range.");
                type = 2;
            }

            List<Line> worldAxis = new List<Line>();
            List<Vector3d> worldAxisVector = new List<Vector3d>();
            Point3d originPoint = cplane.Origin;

            // Add the Cardinal directions.
            if (type == 0 || type == 2)
            {
                // Cardinals are added as +Y, +X, -Y, -X, so on an XY plane they run north, east,
                // south, west.
                worldAxisVector.Add(new Vector3d(cplane.YAxis));
                worldAxisVector.Add(new Vector3d(cplane.XAxis));
                worldAxisVector.Add(new Vector3d(-cplane.YAxis));
                worldAxisVector.Add(new Vector3d(-cplane.XAxis));
                if (!flat)
                {
                    // In 3D, +Z and -Z follow the four in-plane directions, giving 6 cardinal
                    // vectors in total.
                    worldAxisVector.Add(new Vector3d(cplane.ZAxis));
                    worldAxisVector.Add(new Vector3d(-cplane.ZAxis));
                }
                // The lines index the vector list by position, which works because the cardinal
                // group is the first thing added to it.
                worldAxis.Add(new Line(originPoint, worldAxisVector[0], 1));
                worldAxis.Add(new Line(originPoint, worldAxisVector[1], 1));
                worldAxis.Add(new Line(originPoint, worldAxisVector[2], 1));
                worldAxis.Add(new Line(originPoint, worldAxisVector[3], 1));
                if (!flat)
                {
                    worldAxis.Add(new Line(originPoint, worldAxisVector[4], 1));
                    worldAxis.Add(new Line(originPoint, worldAxisVector[5], 1));
                }
                    
            }

            // Add the Intercardinal directions.
            if (type == 1 || type == 2)
            {
                // Point3d list for construction.
                List<Point3d> intercardinalTargetPoint = new List<Point3d>();

                if (!flat)
                {
                    Interval X = new Interval(-1, 1);
                    Interval Y = new Interval(-1, 1);
                    Interval Z = new Interval(-1, 1);
                    Box worldBox = new Box(cplane, X, Y, Z);
                    // A box meshed with one face per side, once identical vertices are merged,
                    // leaves just its 8 corners. These give the 3D diagonals, each with components
                    // of ±1/√3 along the plane axes.
                    Mesh boxMeshing = Mesh.CreateFromBox(worldBox, 1, 1, 1);
                    // Without merging, each face would contribute its own copy of the corners it
                    // shares, repeating each diagonal.
                    boxMeshing.Vertices.CombineIdentical(true, true);
                    Point3d[] targetPointArray = boxMeshing.Vertices.ToPoint3dArray();
                    for (int i = 0; i < boxMeshing.Vertices.Count; i++)
                    {
                        intercardinalTargetPoint.Add(targetPointArray[i]);
                    }
                }
                if (flat)
                {
                    Interval X = new Interval(-1, 1);
                    Interval Y = new Interval(-1, 1);
                    Rectangle3d worldRectangle = new Rectangle3d(cplane, X, Y);
                    NurbsCurve rectangleMeshing = worldRectangle.ToNurbsCurve();
                    Curve[] segmentArray = rectangleMeshing.DuplicateSegments();
                    List<Curve> segmentCurve = segmentArray.ToList();

                    // Exploit segment division.
                    for (int i = 0; i < segmentCurve.Count; i++)
                    {
                        // Dividing by 1 makes the spacing the whole side length, 2.
                        double t = segmentCurve[i].GetLength() / 1;
                        // This loop runs exactly once with a position of 0, so only each side's
                        // start point is taken. Those are the square's 4 corners, which give flat
                        // diagonals with components of ±1/√2.
                        for (int j = 0; j < 1; j++)
                        {
                            Point3d eval = segmentCurve[i].PointAtLength(t * j);
                            intercardinalTargetPoint.Add(eval);
                        }
                    }
                }

                // Construct the directions.
                for (int i = 0; i < intercardinalTargetPoint.Count; i++)
                {
                    // Corners lie √3 (box) or √2 (square) away from the origin, so normalizing
                    // brings each diagonal to unit length like the cardinals.
                    Vector3d vec = intercardinalTargetPoint[i] - originPoint;
                    vec.Unitize();
                    worldAxisVector.Add(vec);
                    Line lin = new Line(originPoint, vec, 1);
                    worldAxis.Add(lin);
                }
            }

            // Type 2 gives 14 vectors in 3D (6 axes and 8 corners) and 8 in 2D (4 axes and 4
            // corners).
            DA.SetDataList(0, worldAxisVector);
            DA.SetDataList(1, worldAxis);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfVecWorldIcon;
            }
        }
        /// <summary>
        /// Lists the component in the same panel group as the vector star.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved Grasshopper documents use this identifier to find the component again.
            get { return new Guid("8d85ca57-87ee-4a94-a5ae-70c6133cc9cf"); }
        }
    }
}
