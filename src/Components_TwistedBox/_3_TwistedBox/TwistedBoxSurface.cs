/*
 * Builds a 3D grid of eight-point boxes between a surface and its offset. The u and v values cut
 * the surface into cells, the w values cut the thickness into layers, and each cell in each layer
 * becomes one box. The surface may first be rebuilt by point sampling or refit; its domains are
 * then set to 0..1 and it is offset. Eight point lists are filled, one for each box corner, and
 * every list follows the same cell and layer order, so one index picks matching corners from all
 * of them.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxSurface : GH_Component
    {
        public TwistedBoxSurface() : base("Twisted Box Surface", "TBoxSrf",
            "Create a layered array of connected twisted boxes on a surface from a thickness and domain dividing parameters.",
            "Braravel", "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to create twisted box array on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T",
                "Overall thickness of the twisted box array, offset from the surface",
                GH_ParamAccess.item, 2);
            // The default u and v lists split each direction into four equal parameter steps.
            pManager.AddNumberParameter("Parameters U", "u",
                "Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
                "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("Parameters V", "v",
                "Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
                "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0, 0.25, 0.5, 0.75, 1 });
            // With the default w list [0, 0.5, 1], the thickness is split into two layers.
            pManager.AddNumberParameter("Parameters W", "w",
                "Division parameters along thickness {w} domain ({w}0.0 = Surface, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine +
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0, 0.5, 1 });
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are " +
                "redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. " +
                "Refit results in tighter shaped twisted boxes, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by " +
                "equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform " +
                "control point distribution.",
                GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface gH_surface = null;
            // Without a connected or valid surface the method returns before setting any output.
            if (!DA.GetData(0, ref gH_surface)) return;
            if (!gH_surface.IsValid) return;
            Surface srf = null;
            gH_surface.CastTo(out srf);

            DA.GetData(0, ref srf);

            double thick = 0;
            DA.GetData(1, ref thick);

            List<double> paramU = new List<double>();
            DA.GetDataList(2, paramU);

            List<double> paramV = new List<double>();
            DA.GetDataList(3, paramV);

            List<double> paramW = new List<double>();
            DA.GetDataList(4, paramW);

            int matchFit = 0;
            DA.GetData(5, ref matchFit);

            int matchSample = 0;
            DA.GetData(6, ref matchSample);


            List<GH_TwistedBox> Boxes = new List<GH_TwistedBox>();

            // Each list holding a single value gets a leading 0, so [0.5] becomes [0, 0.5] and
            // that direction has one division.
            if (paramU.Count == 1)
            {
                paramU.Insert(0, 0);
            } 

            if (paramV.Count == 1)
            {
                paramV.Insert(0, 0);
            }

            if (paramW.Count == 1)
            {
                paramW.Insert(0, 0);
            }

            // The box count is cells times layers: the default five u, five v and three w values
            // give 4 × 4 × 2 = 32 boxes.
            double boxCount = (paramU.Count - 1) * (paramV.Count - 1) * (paramW.Count - 1);

            // Point sampling runs only for a positive count; 0 or a negative value leaves the
            // surface as it is.
            if (matchSample > 0)
            {
                // The rebuild keeps the surface's u and v degrees and sets matchSample control
                // points in each direction.
                Surface sampledSrf = srf.Rebuild(srf.Degree(0), srf.Degree(1), matchSample, matchSample);

                // A failed rebuild returns null, and the surface is then used as it stood before the
                // point sampling.
                if (sampledSrf != null)
                {
                    srf = sampledSrf;
                }
            }

            // Refitting runs after any point sampling, so with both inputs on, the sampled surface
            // is the one refit, with matchFit as the degree in both directions; a null result
            // leaves the surface unchanged.
            if (matchFit > 0)
            {
                Surface matchedSrf = srf.Fit(matchFit, matchFit, DocumentTolerance());

                if (matchedSrf != null)
                {
                    srf = matchedSrf;
                }
            }

            Interval Interval01 = new Interval(0, 1);
            // Setting both domains to 0..1 lets the u and v values be used directly as surface
            // parameters in every PointAt call below.
            srf.SetDomain(0, Interval01);
            srf.SetDomain(1, Interval01);
            // The offset is computed after the domain change, and it is evaluated with the same u,
            // v values as the surface.
            Surface offset = srf.Offset(thick, DocumentTolerance());

            List<Point3d> botPointsUV = new List<Point3d>();
            List<Point3d> topPointsUV = new List<Point3d>();

            // Samples the lower-u, lower-v corner of every cell. Because i and j stop one short of
            // the end, cell i, j spans values i to i + 1 in each direction, and cells are listed u
            // first, then v. Each offset point is stored at the same index as its surface point.
            for (int i = 0; i < paramU.Count - 1; i++)
            {
                for (int j = 0; j < paramV.Count - 1; j++)
                {
                    Point3d botPointUV = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d topPointUV = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    botPointsUV.Add(botPointUV);
                    topPointsUV.Add(topPointUV);
                }
            }

            List<Point3d> botPointsUVW = new List<Point3d>();

            // Bottom corners use the w values from the first to the second-to-last, and each point
            // moves from the surface point toward its offset point by that fraction, so w = 0.5
            // gives the midpoint. Layers are appended one after another, so index k × cells + c is
            // cell c on layer k.
            for (int k = 0; k < paramW.Count - 1; k++)
            {
                for (int i = 0; i < botPointsUV.Count; i++)
                {
                    Vector3d v = (topPointsUV[i] - botPointsUV[i]) * paramW[k];
                    Point3d p = botPointsUV[i] + v;
                    botPointsUVW.Add(p);
                }
            }

            // Same sampling for the corner at lower u and upper v: j starts at 1, so each cell
            // uses the next v value.
            List<Point3d> botSrfU0V1 = new List<Point3d>();
            List<Point3d> botOffU0V1 = new List<Point3d>();

            for (int i = 0; i < paramU.Count - 1; i++)
            {
                for (int j = 1; j < paramV.Count; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    botSrfU0V1.Add(srfPoint);
                    botOffU0V1.Add(offPoint);
                }
            }

            List<Point3d> botPointsU0V1 = new List<Point3d>();

            for (int k = 0; k < paramW.Count - 1; k++)
            {
                for (int i = 0; i < botSrfU0V1.Count; i++)
                {
                    Vector3d v = (botOffU0V1[i] - botSrfU0V1[i]) * paramW[k];
                    Point3d p = botSrfU0V1[i] + v;
                    botPointsU0V1.Add(p);
                }
            }

            // Corner at upper u and upper v: both i and j start at 1.
            List<Point3d> botSrfU1V1 = new List<Point3d>();
            List<Point3d> botOffU1V1 = new List<Point3d>();

            for (int i = 1; i < paramU.Count; i++)
            {
                for (int j = 1; j < paramV.Count; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    botSrfU1V1.Add(srfPoint);
                    botOffU1V1.Add(offPoint);
                }
            }

            List<Point3d> botPointsU1V1 = new List<Point3d>();

            for (int k = 0; k < paramW.Count - 1; k++)
            {
                for (int i = 0; i < botSrfU1V1.Count; i++)
                {
                    Vector3d v = (botOffU1V1[i] - botSrfU1V1[i]) * paramW[k];
                    Point3d p = botSrfU1V1[i] + v;
                    botPointsU1V1.Add(p);
                }
            }

            // Corner at upper u and lower v.
            List<Point3d> botSrfU1V0 = new List<Point3d>();
            List<Point3d> botOffU1V0 = new List<Point3d>();

            for (int i = 1; i < paramU.Count; i++)
            {
                for (int j = 0; j < paramV.Count - 1; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    botSrfU1V0.Add(srfPoint);
                    botOffU1V0.Add(offPoint);
                }
            }

            List<Point3d> botPointsU1V0 = new List<Point3d>();

            for (int k = 0; k < paramW.Count - 1; k++)
            {
                for (int i = 0; i < botSrfU1V0.Count; i++)
                {
                    Vector3d v = (botOffU1V0[i] - botSrfU1V0[i]) * paramW[k];
                    Point3d p = botSrfU1V0[i] + v;
                    botPointsU1V0.Add(p);
                }
            }

            // The top corners repeat the four samplings, but each top layer uses the w values from
            // the second to the last. The top of layer k therefore shares its w value with the
            // bottom of layer k + 1, so the layers stack without gaps.
            List<Point3d> topSrfU0V0 = new List<Point3d>();
            List<Point3d> topOffU0V0 = new List<Point3d>();

            for (int i = 0; i < paramU.Count - 1; i++)
            {
                for (int j = 0; j < paramV.Count - 1; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    topSrfU0V0.Add(srfPoint);
                    topOffU0V0.Add(offPoint);
                }
            }

            List<Point3d> topPointsU0V0 = new List<Point3d>();

            // With w = [0, 0.5, 1], layer 0 runs from 0 to 0.5 of the thickness and layer 1 from
            // 0.5 to 1.
            for (int k = 1; k < paramW.Count; k++)
            {
                for (int i = 0; i < topSrfU0V0.Count; i++)
                {
                    Vector3d v = (topOffU0V0[i] - topSrfU0V0[i]) * paramW[k];
                    Point3d p = topSrfU0V0[i] + v;
                    topPointsU0V0.Add(p);
                }
            }

            // Top corner at lower u and upper v.
            List<Point3d> topSrfU0V1 = new List<Point3d>();
            List<Point3d> topOffU0V1 = new List<Point3d>();

            for (int i = 0; i < paramU.Count - 1; i++)
            {
                for (int j = 1; j < paramV.Count; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    topSrfU0V1.Add(srfPoint);
                    topOffU0V1.Add(offPoint);
                }
            }

            List<Point3d> topPointsU0V1 = new List<Point3d>();

            for (int k = 1; k < paramW.Count; k++)
            {
                for (int i = 0; i < topSrfU0V1.Count; i++)
                {
                    Vector3d v = (topOffU0V1[i] - topSrfU0V1[i]) * paramW[k];
                    Point3d p = topSrfU0V1[i] + v;
                    topPointsU0V1.Add(p);
                }
            }

            // Top corner at upper u and upper v.
            List<Point3d> topSrfU1V1 = new List<Point3d>();
            List<Point3d> topOffU1V1 = new List<Point3d>();

            for (int i = 1; i < paramU.Count; i++)
            {
                for (int j = 1; j < paramV.Count; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    topSrfU1V1.Add(srfPoint);
                    topOffU1V1.Add(offPoint);
                }
            }

            List<Point3d> topPointsU1V1 = new List<Point3d>();

            for (int k = 1; k < paramW.Count; k++)
            {
                for (int i = 0; i < topSrfU1V1.Count; i++)
                {
                    Vector3d v = (topOffU1V1[i] - topSrfU1V1[i]) * paramW[k];
                    Point3d p = topSrfU1V1[i] + v;
                    topPointsU1V1.Add(p);
                }
            }

            // Top corner at upper u and lower v.
            List<Point3d> topSrfU1V0 = new List<Point3d>();
            List<Point3d> topOffU1V0 = new List<Point3d>();

            for (int i = 1; i < paramU.Count; i++)
            {
                for (int j = 0; j < paramV.Count - 1; j++)
                {
                    Point3d srfPoint = new Point3d(srf.PointAt(paramU[i], paramV[j]));
                    Point3d offPoint = new Point3d(offset.PointAt(paramU[i], paramV[j]));
                    topSrfU1V0.Add(srfPoint);
                    topOffU1V0.Add(offPoint);
                }
            }

            List<Point3d> topPointsU1V0 = new List<Point3d>();

            for (int k = 1; k < paramW.Count; k++)
            {
                for (int i = 0; i < topSrfU1V0.Count; i++)
                {
                    Vector3d v = (topOffU1V0[i] - topSrfU1V0[i]) * paramW[k];
                    Point3d p = topSrfU1V0[i] + v;
                    topPointsU1V0.Add(p);
                }
            }

            // Index i runs over all cells of layer 0, then all cells of layer 1, and so on. With u
            // = [0, 0.5, 1], v = [0, 1] and w = [0, 1] there are two boxes: i = 0 spans u 0..0.5
            // and i = 1 spans u 0.5..1.
            for (int i = 0; i < boxCount; i++)
            {
                List<Point3d> BoxPoints = new List<Point3d>();
                // Corners go around the cell as (u0,v0), (u1,v0), (u1,v1), (u0,v1), first on the
                // bottom level and then on the top level.
                BoxPoints.Add(botPointsUVW[i]);
                BoxPoints.Add(botPointsU1V0[i]);
                BoxPoints.Add(botPointsU1V1[i]);
                BoxPoints.Add(botPointsU0V1[i]);
                BoxPoints.Add(topPointsU0V0[i]);
                BoxPoints.Add(topPointsU1V0[i]);
                BoxPoints.Add(topPointsU1V1[i]);
                BoxPoints.Add(topPointsU0V1[i]);

                GH_TwistedBox b = new GH_TwistedBox(BoxPoints);
                Boxes.Add(b);
            }

            // Output order is layer by layer, then u, then v.
            DA.SetDataList(0, Boxes);
        }
        protected override Bitmap Icon { get { return Resources.PfTBoxsOnSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("250f7e8a-be69-4324-a1da-994ffd1936a1"); } }
    }
}
