/*
 * Places a plane inside a rectangle at normalized X and Y parameters, keeping the rectangle's
 * orientation, and also outputs that plane's Z axis as the normal.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Braravel.Components.Components_Plane._3_Plane
{
public class ParameterPlaneInRectangle : GH_Component
{
    public ParameterPlaneInRectangle()
        : base("Parameter Plane In Rectangle", "ParamPlnInRec",
            "Locate a rectangle normal oriented plane in a rectangle from a domain dividing {x} and {y} parameter.",
            "Braravel", "Plane")
        {}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
        pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to locate plane in", GH_ParamAccess.item);
        pManager.AddNumberParameter("Parameter X", "x", "Parameter along rectangle {x} domain ({x}0.0 = Rectangle start, {x}1.0 = Rectangle end)", GH_ParamAccess.item, 0.5);
        pManager.AddNumberParameter("Parameter Y", "y", "Parameter along rectangle {y} domain ({y}0.0 = Rectangle start, {y}1.0 = Rectangle end)", GH_ParamAccess.item, 0.5);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
        pManager.AddPlaneParameter("Plane", "Pl", "Resulting plane in rectangle", GH_ParamAccess.item);
        pManager.AddVectorParameter("Normal", "N", "Resulting rectangle normal vector at plane", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        Rectangle3d R = new Rectangle3d();
        DA.GetData(0, ref R);
        double x = 0.0;
        DA.GetData(1, ref x);
        double y = 0.0;
        DA.GetData(2, ref y);

        // x and y are fractions of the rectangle's width and height. For a 10 by 4 rectangle, x
        // 0.5 and y 0.25 give the point 5 units along X and 1 unit along Y from the corner at the
        // start of both domains.
        Point3d P = R.PointAt(x, y);
        // A copy is built from R's plane and size so that re-centring does not touch R. Only the
        // copy's plane is used afterwards.
        Rectangle3d rec = new Rectangle3d(R.Plane, R.Width, R.Height);
        // Re-centring moves the copy's plane origin to P while its axes stay those of R's plane.
        // The output plane therefore has origin P and R's orientation.
        rec.RecenterPlane(P);
        Plane Pl = rec.Plane;
        Vector3d N = Pl.ZAxis;
        DA.SetData(0, Pl);
        DA.SetData(1, N);
    }

    protected override Bitmap Icon
    {
        get { return Properties.Resources.PfParamPlnInRecIcon; }
    }
    public override GH_Exposure Exposure
    {
        get { return GH_Exposure.tertiary; }
    }
    public override Guid ComponentGuid
    {
        get { return new Guid("3076a3f9-f167-44f6-bbae-6198c404cb3f"); }
    }
}
}
