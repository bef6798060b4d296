/*
 * Builds a layered grid of eight-corner twisted boxes filling the space between two surfaces, from
 * three lists of normalized division parameters. Both surfaces are set to a unit domain so the u
 * and v lists act as fractions. For each of the eight box corners, the code samples matching (u,
 * v) points on both surfaces and interpolates between them at a w parameter, giving one flat
 * corner list. Entry l of every corner list belongs to the same box, so the eight lists are zipped
 * into GH_TwistedBox objects and output as one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component with hidden exposure; all geometry is built inside SolveInstance and
    /// nothing is kept between solutions.
    /// </summary>
    public class TwistedBoxTwoSurfaces_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TwistedBoxTwoSurfaces_OBSOLETE_2 class.
        /// </summary>
        public TwistedBoxTwoSurfaces_OBSOLETE_2()
            : base("Twisted Box Two Surfaces", "TBox2Srfs",
                "Create a layered array of connected twisted boxes between surfaces from domain dividing parameters.",
                "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers five inputs: the two surfaces as items and three number lists. With the
        /// defaults, u and v give 4 intervals each and w gives 2, so the component produces 4 * 4 *
        /// 2 = 32 boxes.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface A", "A", "Surface to create twisted box array from", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface B", "B", "Surface to create twisted box array to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surfaces start, {u}1.0 = Surfaces end)"
                + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> {0.0, 0.25, 0.50, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surfaces start, {v}1.0 = Surfaces end)"
                + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> {0.0, 0.25, 0.50, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between surfaces {w} domain ({w}0.0 = Surface A, {w}1.0 = Surface B)"
                + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> {0.0, 0.50, 1.0 });
        }

        /// <summary>
        /// A single list output typed with the plugin's twisted box parameter, so downstream
        /// components receive GH_TwistedBox goo.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array between surfaces", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface un_srf = null;
            // Leaves the output empty when Surface A is missing or invalid; Surface B is checked
            // the same way further down.
            if (!DA.GetData(0, ref un_srf)) return;
            if (!un_srf.IsValid) return;

            Surface un_fsrf = null;
            un_srf.CastTo(out un_fsrf);
            // This second read replaces whatever CastTo produced with the surface fetched directly
            // from input 0.
            DA.GetData(0, ref un_fsrf);

            GH_Surface dois_srf = null;
            if (!DA.GetData(1, ref dois_srf)) return;
            if (!dois_srf.IsValid) return;

            Surface dois_fsrf = null;
            dois_srf.CastTo(out dois_fsrf);
            DA.GetData(1, ref dois_fsrf);

            List<double> u_params = new List<double>(); DA.GetDataList(2, u_params);
            List<double> v_params = new List<double>(); DA.GetDataList(3, v_params);
            List<double> w_params = new List<double>(); DA.GetDataList(4, w_params);

            // A one-value list gets 0 inserted in front so there is at least one interval: u =
            // {0.5} becomes {0, 0.5}, giving one cell from 0 to 0.5.
            if (u_params.Count == 1) { u_params.Insert(0, 0); } if (v_params.Count == 1) { v_params.Insert(0, 0); } if (w_params.Count == 1) { w_params.Insert(0, 0); }
            // Total box count, which every corner list must match. The defaults give (5-1) * (5-1)
            // * (3-1) = 32. It is stored as a double but only used as the loop bound.
            Double Length = ((u_params.Count - 1) * (v_params.Count - 1) * (w_params.Count - 1));

            List<GH_TwistedBox> ghboxes = new List<GH_TwistedBox>();

            Interval intervalIU = new Interval(0, 1);
            // Setting both directions to [0,1] makes u = 0.25 mean a quarter of the parameter
            // range, which need not be a quarter of the surface's length.
            un_fsrf.SetDomain(0, intervalIU); un_fsrf.SetDomain(1, intervalIU);
            Interval intervalIId = new Interval(0, 1);
            dois_fsrf.SetDomain(0, intervalIId); dois_fsrf.SetDomain(1, intervalIId);

            List<Point3d> d1a = new List<Point3d>(); List<Point3d> d2a = new List<Point3d>();

            // Corner a takes the lower u and lower v of each cell. Because v is the inner loop, a
            // cell lands at index i*(nv-1)+j; with the defaults, i=1, j=2 gives index 6.
            for (int i = 0; i < u_params.Count - 1; i++)
            {
                for (int j = 0; j < v_params.Count - 1; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1a.Add(d1pt); d2a.Add(d2pt);
                }
            }
            List<Point3d> d3a = new List<Point3d>();
            // Layers are the outer loop, so point index = k * (cells per layer) + uv index. With
            // the defaults, 16 cells per layer, so index 20 means layer 1 and uv index 4, which is
            // i=1, j=0.
            for (int k = 0; k < w_params.Count - 1; k++)
            {
                for (int i = 0; i < d1a.Count; i++)
                {
                    // Linear blend from Surface A toward Surface B: w = 0 stays on A, w = 1 lands
                    // on B, and w = 0.5 is the midpoint. Values outside 0..1 extrapolate beyond
                    // the surfaces.
                    Vector3d dVctr = (d2a[i] - d1a[i]) * w_params[k];
                    Point3d d3Pt = d1a[i] + dVctr;
                    d3a.Add(d3Pt);
                }
            }

            // Corner b uses the lower u and the upper v, because j starts at 1 and so reads the
            // next v parameter.
            List<Point3d> d1b = new List<Point3d>(); List<Point3d> d2b = new List<Point3d>();

            for (int i = 0; i < u_params.Count - 1; i++)
            {
                for (int j = 1; j < v_params.Count; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1b.Add(d1pt); d2b.Add(d2pt);
                }
            }
            List<Point3d> d3b = new List<Point3d>();
            for (int k = 0; k < w_params.Count - 1; k++)
            {
                for (int i = 0; i < d1b.Count; i++)
                {
                    Vector3d dVctr = (d2b[i] - d1b[i]) * w_params[k];
                    Point3d d3Pt = d1b[i] + dVctr;
                    d3b.Add(d3Pt);
                }
            }

            // Corner c uses the upper u and upper v of each cell; it is diagonally opposite corner
            // a in the uv grid.
            List<Point3d> d1c = new List<Point3d>(); List<Point3d> d2c = new List<Point3d>();

            for (int i = 1; i < u_params.Count; i++)
            {
                for (int j = 1; j < v_params.Count; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1c.Add(d1pt); d2c.Add(d2pt);
                }
            }
            List<Point3d> d3c = new List<Point3d>();
            for (int k = 0; k < w_params.Count - 1; k++)
            {
                for (int i = 0; i < d1c.Count; i++)
                {
                    Vector3d dVctr = (d2c[i] - d1c[i]) * w_params[k];
                    Point3d d3Pt = d1c[i] + dVctr;
                    d3c.Add(d3Pt);
                }
            }

            // Corner d uses the upper u and the lower v.
            List<Point3d> d1d = new List<Point3d>(); List<Point3d> d2d = new List<Point3d>();

            for (int i = 1; i < u_params.Count; i++)
            {
                for (int j = 0; j < v_params.Count - 1; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1d.Add(d1pt); d2d.Add(d2pt);
                }
            }
            List<Point3d> d3d = new List<Point3d>();
            for (int k = 0; k < w_params.Count - 1; k++)
            {
                for (int i = 0; i < d1d.Count; i++)
                {
                    Vector3d dVctr = (d2d[i] - d1d[i]) * w_params[k];
                    Point3d d3Pt = d1d[i] + dVctr;
                    d3d.Add(d3Pt);
                }
            }

            // Corners e to h repeat the uv sampling of a to d but interpolate at the upper w of
            // each layer, giving the top face of each box.
            List<Point3d> d1e = new List<Point3d>(); List<Point3d> d2e = new List<Point3d>();

            for (int i = 0; i < u_params.Count - 1; i++)
            {
                for (int j = 0; j < v_params.Count - 1; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1e.Add(d1pt); d2e.Add(d2pt);
                }
            }
            List<Point3d> d3e = new List<Point3d>();
            // Starting k at 1 picks each layer's upper w bound. The loop still runs nw-1 times, so
            // d3e has the same length and index layout as d3a.
            for (int k = 1; k < w_params.Count; k++)
            {
                for (int i = 0; i < d1e.Count; i++)
                {
                    Vector3d dVctr = (d2e[i] - d1e[i]) * w_params[k];
                    Point3d d3Pt = d1e[i] + dVctr;
                    d3e.Add(d3Pt);
                }
            }

            // Corner f lies above corner b: lower u, upper v, upper w.
            List<Point3d> d1f = new List<Point3d>(); List<Point3d> d2f = new List<Point3d>();

            for (int i = 0; i < u_params.Count - 1; i++)
            {
                for (int j = 1; j < v_params.Count; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1f.Add(d1pt); d2f.Add(d2pt);
                }
            }
            List<Point3d> d3f = new List<Point3d>();
            for (int k = 1; k < w_params.Count; k++)
            {
                for (int i = 0; i < d1f.Count; i++)
                {
                    Vector3d dVctr = (d2f[i] - d1f[i]) * w_params[k];
                    Point3d d3Pt = d1f[i] + dVctr;
                    d3f.Add(d3Pt);
                }
            }

            // Corner g lies above corner c: upper u, upper v, upper w.
            List<Point3d> d1g = new List<Point3d>(); List<Point3d> d2g = new List<Point3d>();

            for (int i = 1; i < u_params.Count; i++)
            {
                for (int j = 1; j < v_params.Count; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1g.Add(d1pt); d2g.Add(d2pt);
                }
            }
            List<Point3d> d3g = new List<Point3d>();
            for (int k = 1; k < w_params.Count; k++)
            {
                for (int i = 0; i < d1g.Count; i++)
                {
                    Vector3d dVctr = (d2g[i] - d1g[i]) * w_params[k];
                    Point3d d3Pt = d1g[i] + dVctr;
                    d3g.Add(d3Pt);
                }
            }

            // Corner h lies above corner d: upper u, lower v, upper w.
            List<Point3d> d1h = new List<Point3d>(); List<Point3d> d2h = new List<Point3d>();

            for (int i = 1; i < u_params.Count; i++)
            {
                for (int j = 0; j < v_params.Count - 1; j++)
                {
                    Point3d d1pt = un_fsrf.PointAt(u_params[i], v_params[j]);
                    Point3d d2pt = dois_fsrf.PointAt(u_params[i], v_params[j]);
                    d1h.Add(d1pt); d2h.Add(d2pt);
                }
            }
            List<Point3d> d3h = new List<Point3d>();
            for (int k = 1; k < w_params.Count; k++)
            {
                for (int i = 0; i < d1h.Count; i++)
                {
                    Vector3d dVctr = (d2h[i] - d1h[i]) * w_params[k];
                    Point3d d3Pt = d1h[i] + dVctr;
                    d3h.Add(d3Pt);
                }
            }

            // Every corner list holds exactly Length points, because all eight use loops with the
            // same counts. So index l refers to the same cell in each list.
            for (int l = 0; l < Length; l++)
            {
                // Corner order is a, d, c, b for the bottom, then e, h, g, f for the top. In uv
                // that is (u0,v0), (u1,v0), (u1,v1), (u0,v1) at the lower w, then the same four at
                // the upper w. Changing this order changes which points the box treats as its
                // faces.
                List<Point3d> ptsList = new List<Point3d>(); ptsList.Add(d3a[l]); ptsList.Add(d3d[l]); ptsList.Add(d3c[l]); ptsList.Add(d3b[l]); ptsList.Add(d3e[l]); ptsList.Add(d3h[l]);
                ptsList.Add(d3g[l]); ptsList.Add(d3f[l]);

                GH_TwistedBox ghbox = new GH_TwistedBox(ptsList);
                ghboxes.Add(ghbox);
            }

            // Output is one flat list with no data-tree branching. Box l sits at layer l / 16 with
            // the defaults, and at position l % 16 in u-major, v-minor order within that layer.
            DA.SetDataList(0, ghboxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon bitmap from the plugin's embedded resources.
                return Properties.Resources.PfTBoxsBtwnSrfsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the Grasshopper toolbar while definitions that
        /// already contain it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions, so changing it stops
            // existing files from resolving to this class.
            get { return new Guid("2722bdbe-c8d1-4b5d-b4d5-730e31478364"); }
        }
    }
}
