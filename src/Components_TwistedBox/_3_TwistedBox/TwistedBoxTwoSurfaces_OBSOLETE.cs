/*
 * Builds a grid of twisted boxes between two surfaces. Both surfaces are reparameterized to 0..1,
 * and each (u, v) pair is sampled on A and on B. The two samples are blended linearly by w to
 * place points in the volume between the surfaces. Eight point lists each hold one corner of every
 * cell, all in the same w, u, v order, so index i in every list belongs to the same box and the
 * final loop zips them together. The component is hidden from the toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing;
using SquishyXMorphs;
using System.Windows.Forms;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxTwoSurfaces_OBSOLETE : GH_Component
    {
        public TwistedBoxTwoSurfaces_OBSOLETE()
          : base("Twisted Box Two Surfaces", "TBox2Srfs",
              "Create a layered array of connected twisted boxes between surfaces from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface A", "A", "Surface to create twisted boxes from", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface B", "B", "Surface to create twisted boxes to", GH_ParamAccess.item);
            // Values are read as parameters on the 0..1 domain set in SolveInstance, so 0.25
            // samples a quarter of the way through the u domain.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between surfaces {w} domain (0.0 = Surface A, 1.0 = Surface B)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.5, 1 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_tb = new Parameter_TwistedBox();

            pManager.AddParameter(param_tb, "Twisted Boxes", "TB", "Resulting twisted box array between surfaces", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface surfA = null;
            // Stops with no output if either surface is missing or invalid.
            if (!DA.GetData(0, ref surfA) || !surfA.IsValid) return;
            Surface srfA = null;
            surfA.CastTo(out srfA);
            DA.GetData(0, ref srfA);

            GH_Surface surfB = null;
            if (!DA.GetData(1, ref surfB) || !surfB.IsValid) return;
            Surface srfB = null;
            surfB.CastTo(out srfB);
            DA.GetData(1, ref srfB);

            List<double> uInput = new List<double>();
            DA.GetDataList(2, uInput);

            List<double> vInput = new List<double>();
            DA.GetDataList(3, vInput);

            List<double> wInput = new List<double>();
            DA.GetDataList(4, wInput);

            // A single value gets 0 prepended, so {0.5} becomes {0, 0.5} and gives one cell in
            // that direction.
            if (uInput.Count == 1)
                uInput.Insert(0, 0.0);

            if (vInput.Count == 1)
                vInput.Insert(0, 0.0);

            if (wInput.Count == 1)
                wInput.Insert(0, 0.0);

            // One box per cell: with the default lists of 5 u, 5 v and 3 w values, 4 * 4 * 2 = 32
            // boxes.
            double planeCount = (uInput.Count - 1) * (vInput.Count - 1) * (wInput.Count - 1);

            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();

            // Reparameterizing makes the u and v inputs fractions of each surface's domain, so the
            // same values address matching regions of both surfaces.
            Interval unit = new Interval(0.0, 1.0);
            srfA.SetDomain(0, unit);
            srfA.SetDomain(1, unit);
            srfB.SetDomain(0, unit);
            srfB.SetDomain(1, unit);

            //--> 1st Set of Points
            List<Point3d> puv1 = new List<Point3d>();
            List<Point3d> puv2 = new List<Point3d>();

            // The first set takes each cell's lower-u, lower-v corner: puv1 samples A and puv2
            // samples B at (u[i], v[j]) for i and j below the last index, with v varying fastest.
            for (int i = 0; i < (uInput.Count - 1); i++)
            {
                for (int j = 0; j < (vInput.Count - 1); j++)
                {
                    Point3d puv1P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv2P = srfB.PointAt(uInput[i], vInput[j]);

                    puv1.Add(puv1P);
                    puv2.Add(puv2P);
                }
            }

            List<Point3d> puv3 = new List<Point3d>();

            // Blends at the lower w of each band. The w loop is outermost, so index = band * cells
            // + u * (vCount - 1) + v; with 5 u and 5 v values there are 16 cells, and point 17 is
            // band 1, u 0, v 1.
            for (int i = 0; i < (wInput.Count - 1); i++)
            {
                for (int j = 0; j < puv1.Count; j++)
                {
                    // Each point lies at A + (B - A) * w on the straight segment between the two
                    // surface points, so w = 0 gives A's point and w = 1 gives B's.
                    Vector3d v = (puv2[j] - puv1[j]) * wInput[i];
                    Point3d puvNew = puv1[j] + v;
                    puv3.Add(puvNew);
                }
            }
            //--> 2nd Set of Points
            List<Point3d> puv4 = new List<Point3d>();
            List<Point3d> puv5 = new List<Point3d>();

            // The remaining sets repeat this pattern with shifted start indices: starting a loop
            // at 1 instead of 0 picks the upper u, v or w of each cell. The eight sets thus cover
            // the cell's eight corners while keeping the same length and index order. This one is
            // lower u, upper v.
            for (int i = 0; i < (uInput.Count - 1); i++)
            {
                for (int j = 1; j < vInput.Count; j++)
                {
                    Point3d puv4P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv5P = srfB.PointAt(uInput[i], vInput[j]);

                    puv4.Add(puv4P);
                    puv5.Add(puv5P);
                }
            }

            List<Point3d> puv6 = new List<Point3d>();

            for (int i = 0; i < (wInput.Count - 1); i++)
            {
                for (int j = 0; j < puv4.Count; j++)
                {
                    Vector3d v = (puv5[j] - puv4[j]) * wInput[i];
                    Point3d puvNew = puv4[j] + v;
                    puv6.Add(puvNew);
                }
            }
            //--> 3rd Set of Points
            List<Point3d> puv7 = new List<Point3d>();
            List<Point3d> puv8 = new List<Point3d>();

            // Upper u and upper v, blended at the lower w.
            for (int i = 1; i < uInput.Count; i++)
            {
                for (int j = 1; j < vInput.Count; j++)
                {
                    Point3d puv7P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv8P = srfB.PointAt(uInput[i], vInput[j]);

                    puv7.Add(puv7P);
                    puv8.Add(puv8P);
                }
            }

            List<Point3d> puv9 = new List<Point3d>();

            for (int i = 0; i < (wInput.Count - 1); i++)
            {
                for (int j = 0; j < puv7.Count; j++)
                {
                    Vector3d v = (puv8[j] - puv7[j]) * wInput[i];
                    Point3d puvNew = puv7[j] + v;
                    puv9.Add(puvNew);
                }
            }
            //--> 4th Set of Points
            List<Point3d> puv10 = new List<Point3d>();
            List<Point3d> puv11 = new List<Point3d>();

            // Upper u, lower v, blended at the lower w.
            for (int i = 1; i < uInput.Count; i++)
            {
                for (int j = 0; j < (vInput.Count - 1); j++)
                {
                    Point3d puv10P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv11P = srfB.PointAt(uInput[i], vInput[j]);

                    puv10.Add(puv10P);
                    puv11.Add(puv11P);
                }
            }

            List<Point3d> puv12 = new List<Point3d>();

            for (int i = 0; i < (wInput.Count - 1); i++)
            {
                for (int j = 0; j < puv10.Count; j++)
                {
                    Vector3d v = (puv11[j] - puv10[j]) * wInput[i];
                    Point3d puvNew = puv10[j] + v;
                    puv12.Add(puvNew);
                }
            }
            //--> 5th Set of Points
            List<Point3d> puv13 = new List<Point3d>();
            List<Point3d> puv14 = new List<Point3d>();

            // Same lower-u, lower-v samples as the first set, here blended at the upper w.
            for (int i = 0; i < (uInput.Count - 1); i++)
            {
                for (int j = 0; j < (vInput.Count - 1); j++)
                {
                    Point3d puv13P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv14P = srfB.PointAt(uInput[i], vInput[j]);

                    puv13.Add(puv13P);
                    puv14.Add(puv14P);
                }
            }

            List<Point3d> puv15 = new List<Point3d>();

            // Starting w at 1 takes each band's upper value.
            for (int i = 1; i < wInput.Count; i++)
            {
                for (int j = 0; j < puv13.Count; j++)
                {
                    Vector3d v = (puv14[j] - puv13[j]) * wInput[i];
                    Point3d puvNew = puv13[j] + v;
                    puv15.Add(puvNew);
                }
            }
            //--> 6th Set of Points
            List<Point3d> puv16 = new List<Point3d>();
            List<Point3d> puv17 = new List<Point3d>();

            // Lower u, upper v, blended at the upper w.
            for (int i = 0; i < (uInput.Count - 1); i++)
            {
                for (int j = 1; j < vInput.Count; j++)
                {
                    Point3d puv16P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv17P = srfB.PointAt(uInput[i], vInput[j]);

                    puv16.Add(puv16P);
                    puv17.Add(puv17P);
                }
            }

            List<Point3d> puv18 = new List<Point3d>();

            for (int i = 1; i < wInput.Count; i++)
            {
                for (int j = 0; j < puv16.Count; j++)
                {
                    Vector3d v = (puv17[j] - puv16[j]) * wInput[i];
                    Point3d puvNew = puv16[j] + v;
                    puv18.Add(puvNew);
                }
            }
            //--> 7th Set of Points
            List<Point3d> puv19 = new List<Point3d>();
            List<Point3d> puv20 = new List<Point3d>();

            // Upper u and upper v, blended at the upper w.
            for (int i = 1; i < uInput.Count; i++)
            {
                for (int j = 1; j < vInput.Count; j++)
                {
                    Point3d puv19P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv20P = srfB.PointAt(uInput[i], vInput[j]);

                    puv19.Add(puv19P);
                    puv20.Add(puv20P);
                }
            }

            List<Point3d> puv21 = new List<Point3d>();

            for (int i = 1; i < wInput.Count; i++)
            {
                for (int j = 0; j < puv19.Count; j++)
                {
                    Vector3d v = (puv20[j] - puv19[j]) * wInput[i];
                    Point3d puvNew = puv19[j] + v;
                    puv21.Add(puvNew);
                }
            }
            //--> 8th Set of Points
            List<Point3d> puv22 = new List<Point3d>();
            List<Point3d> puv23 = new List<Point3d>();

            // Upper u, lower v, blended at the upper w.
            for (int i = 1; i < uInput.Count; i++)
            {
                for (int j = 0; j < (vInput.Count - 1); j++)
                {
                    Point3d puv22P = srfA.PointAt(uInput[i], vInput[j]);
                    Point3d puv23P = srfB.PointAt(uInput[i], vInput[j]);

                    puv22.Add(puv22P);
                    puv23.Add(puv23P);
                }
            }

            List<Point3d> puv24 = new List<Point3d>();

            for (int i = 1; i < wInput.Count; i++)
            {
                for (int j = 0; j < puv22.Count; j++)
                {
                    Vector3d v = (puv23[j] - puv22[j]) * wInput[i];
                    Point3d puvNew = puv22[j] + v;
                    puv24.Add(puvNew);
                }
            }

            // Corners go around the lower face as (u0,v0), (u1,v0), (u1,v1), (u0,v1) at the lower
            // w, then in the same order at the upper w; index i addresses the same cell in all
            // eight lists.
            for (int i = 0; i < planeCount; i++)
            {
                List<Point3d> pt = new List<Point3d>();
                pt.Add(puv3[i]);
                pt.Add(puv12[i]);
                pt.Add(puv9[i]);
                pt.Add(puv6[i]);
                pt.Add(puv15[i]);
                pt.Add(puv24[i]);
                pt.Add(puv21[i]);
                pt.Add(puv18[i]);

                GH_TwistedBox tb = new GH_TwistedBox(pt);
                twistedBoxes.Add(tb);
            }

            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxsBtwnSrfsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while definitions that hold it still
        /// load through the GUID below.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("51ec52e7-bc7b-4ffb-a509-860ef78e035b"); }
        }
    }
}
