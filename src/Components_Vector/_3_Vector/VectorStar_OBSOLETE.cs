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
    /// Braravel Component <see cref="VectorStar_OBSOLETE"/>.
    /// </summary>
    public class VectorStar_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VectorStar_OBSOLETE"/> class.
        /// </summary>
        public VectorStar_OBSOLETE()
            : base(
            "Vector Star",
            "VecStar",
            "Create a plane oriented recursive spatial subdivision of vectors outward from a base planes origin",
            "Braravel",
            "Vector")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for vector star orientation and location", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Steps", "N", "Number of recursive subdivision steps", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Subdivision Type", "T", "Determines how the vector star is subdivided" + Environment.NewLine + Environment.NewLine + "0 = Cubic" + Environment.NewLine + "1 = Spherical", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Dimensionality", "D", "True for 2D. False for 3D", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Resulting spatial subdivision vectors", GH_ParamAccess.list);
            pManager.AddLineParameter("Lines", "L", "Line representation of the vectors", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane GlyphPlane = new Plane();
            DA.GetData(0, ref GlyphPlane);
            int Steps = 0;
            DA.GetData(1, ref Steps);
            int Subdivision = 0;
            DA.GetData(2, ref Subdivision);
            bool Dimensionality = false;
            DA.GetData(3, ref Dimensionality);

            // Out-of-range subdivision types fall back to cubic.
            if (Subdivision < 0 || Subdivision > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid subdivision type values are 0,1. Cubic star type will be used because the current star value is not in this range.");
                Subdivision = 0;
            }

            List<Line> StarGlyph = new List<Line>();
            List<Vector3d> VectorTargets = new List<Vector3d>();
            // Copy orientation plane for ease of use later.
            Point3d virPt = new Point3d(GlyphPlane.Origin);
            List<Point3d> targetPts = new List<Point3d>();

            // Cubic sphere
            if (Subdivision == 0 && !Dimensionality)
            {
                Interval X = new Interval(-1, 1);
                Interval Y = new Interval(-1, 1);
                Interval Z = new Interval(-1, 1);
                Box GlyphBox = new Box(GlyphPlane, X, Y, Z);
                // Steps is passed straight through as the face division count, with no clamping of
                // zero or negative values in this component.
                Mesh creation = Mesh.CreateFromBox(GlyphBox, Steps, Steps, Steps);
                if (creation == null) creation = new Mesh();
                // Neighbouring box faces share edge and corner vertices. Merging them makes each
                // direction appear once.
                creation.Vertices.CombineIdentical(true, true);
                Point3d[] glyph = creation.Vertices.ToPoint3dArray();
                for (int i = 0; i < creation.Vertices.Count; i++)
                {
                    targetPts.Add(glyph[i]);
                }
            }
            // Cubic flat
            if (Subdivision == 0 & Dimensionality)
            {
                Interval X = new Interval(-1, 1);
                Interval Y = new Interval(-1, 1);
                Rectangle3d GlyphRectangle = new Rectangle3d(GlyphPlane, X, Y);
                NurbsCurve GlyphRectangleMesh = GlyphRectangle.ToNurbsCurve();
                Curve[] GlyphSegmentsEval = GlyphRectangleMesh.DuplicateSegments();
                List<Curve> CurveCast = GlyphSegmentsEval.ToList();

                // Divide curve into segments ourselves.
                for (int i = 0; i < CurveCast.Count; i++)
                {
                    // Steps is not clamped here. At 0 the loop below never runs, so the flat cubic
                    // star has no vectors.
                    double t = CurveCast[i].GetLength() / Steps;
                    for (int j = 0; j < Steps; j++)
                    {
                        // j stops before Steps, so each side's end point is skipped. That end
                        // equals the next side's start, so no corner is doubled. For example,
                        // Steps 2 gives 8 points.
                        Point3d eval = CurveCast[i].PointAtLength(t * j);
                        targetPts.Add(eval);
                    }
                }
            }
            // Spherical sphere
            if (Subdivision == 1 && !Dimensionality)
            {
                Sphere GlyphSphere = new Sphere(GlyphPlane, 1);
                int glyphSteps = 0;
                if (Steps > 0)
                {
                    // Steps 0 leaves the sphere mesh with zero divisions. Otherwise two divisions
                    // are added, so Steps 1 meshes with 3.
                    glyphSteps = Steps + 2;
                }

                // A sphere cannot be meshed with zero divisions, so Steps 0 gives no vectors, as
                // in the flat star.
                Mesh creation = glyphSteps > 0 ? Mesh.CreateFromSphere(GlyphSphere, glyphSteps, glyphSteps) : new Mesh();
                creation.Vertices.CombineIdentical(true, true);
                Point3d[] glyph = creation.Vertices.ToPoint3dArray();
                for (int i = 0; i < creation.Vertices.Count; i++)
                {
                    targetPts.Add(glyph[i]);
                }
            }
            // Spherical flat
            if (Subdivision == 1 & Dimensionality)
            {
                Circle GlyphCircle = new Circle(GlyphPlane, 1);
                NurbsCurve GlyphCircleMesh = GlyphCircle.ToNurbsCurve();

                int glyphSteps = 0;
                if (Steps > 0)
                {
                    glyphSteps = Steps + 2;
                }
                // Only glyphSteps points are taken, with i starting at 0. The closing point at
                // full length lands on the seam start and is therefore never added.
                double t = GlyphCircleMesh.GetLength() / glyphSteps;
                for (int i = 0; i < glyphSteps; i++)
                {
                    Point3d eval = GlyphCircleMesh.PointAtLength(t * i);
                    targetPts.Add(eval);
                }
            }

            // Construct vectors.
            for (int i = 0; i < targetPts.Count; i++)
            {
                // Every target lies at a distance from the origin, so unitizing turns box,
                // rectangle, circle and sphere points alike into pure directions.
                Vector3d evec = targetPts[i] - virPt;
                evec.Unitize();
                VectorTargets.Add(evec);
                // This Line overload takes a start, a direction and a length, so every preview
                // line is exactly 1 long.
                Line eline = new Line(virPt, VectorTargets[i], 1);
                StarGlyph.Add(eline);
            }

            DA.SetDataList(0, VectorTargets);
            DA.SetDataList(1, StarGlyph);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfVecStarIcon;
            }
        }
        /// <summary>
        /// Hidden keeps this component off the toolbar. Existing definitions still load it through
        /// its unchanged GUID.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("c8a9ea98-8608-4dfb-8602-2b64a67a51d2"); }
        }
    }
}
