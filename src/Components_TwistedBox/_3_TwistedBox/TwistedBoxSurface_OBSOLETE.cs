/*
 * Builds a grid of twisted boxes that fills the space between a surface and a copy of it offset by
 * a thickness. The surface is reparameterized to 0..1 in both directions, so the u and v lists act
 * as fractions of the surface, and w runs from the surface at 0 to the offset at 1. SolveInstance
 * samples both surfaces at every u,v grid node, blends between them along w, and fills eight
 * parallel point lists, one per box corner, all indexed the same way. Each shared index then
 * becomes one GH_TwistedBox built from its eight corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SquishyXMorphs;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{

    public class TwistedBoxSurface_OBSOLETE : GH_Component
    {
        //Constructor - Establish Component Name, Description, Tab Location, SubTab Location
        public TwistedBoxSurface_OBSOLETE()
          : base("Twisted Box Surface", "TBoxSrf",
              "Create a layered array of connected twisted boxes on a surface from domain dividing parameters.",
          "Braravel", "Twisted Box")
        { }

        //Create Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // No default is given, so with nothing connected the GetData call at the top of
            // SolveInstance fails and the solve returns with no output.
            pManager.AddSurfaceParameter("Surface", "S", "Surface to create twisted box array on", GH_ParamAccess.item);
            // Thickness goes straight to Surface.Offset as the offset distance; the w values are
            // then fractions of the straight segment between matching points on the two surfaces.
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the surface", GH_ParamAccess.item, 2.0);
            // Values are not sorted, deduplicated or clamped here; each consecutive pair in list
            // order bounds one column of boxes, so the list order is the box order.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // A value of 0 puts a layer on the surface and 1 puts it on the offset; each
            // consecutive pair bounds one layer, so the three default values make two layers.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain (0.0 = Surface, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });

        }

        //Create Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output uses the twisted box parameter type so the list holds GH_TwistedBox items
            // rather than plain geometry.
            var template = new Parameter_TwistedBox();
            pManager.AddParameter(template, "Twisted Boxes", "TB", "Resulting twisted box array on surface", GH_ParamAccess.list);
        }

        //Solve Instance, major component operation/grunt work
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input Surface and thickness as well as put u,v,w domain parameters in a list<double>
            GH_Surface surface_inp = null;
            // A missing or invalid surface ends the solve early, with no output and no message.
            if (!DA.GetData("Surface", ref surface_inp) || !surface_inp.IsValid) { return; }
            Surface surface = null;
            // Converts the Grasshopper surface wrapper into a Rhino Surface.
            surface_inp.CastTo(out surface);
            // Reads the same input again, directly as a Surface, replacing the value produced by
            // the cast.
            DA.GetData("Surface", ref surface);

            double thickness = 0;
            DA.GetData("Thickness", ref thickness);

            List<double> us = new List<double>();
            DA.GetDataList("Parameters U", us);
            List<double> vs = new List<double>();
            DA.GetDataList("Parameters V", vs);
            List<double> ws = new List<double>();
            DA.GetDataList("Parameters W", ws);
            // With one value, every count-minus-one loop below would run zero times; inserting 0
            // gives one span from 0 to that value, e.g. u = {0.6} becomes {0, 0.6} and yields one
            // column of boxes.
            if (us.Count == 1)
            {
                us.Insert(0, 0);
            }  // If only one number is inputted it will screw up the math so add a 0 in the front
            if (vs.Count == 1)
            {
                vs.Insert(0, 0);
            }
            if (ws.Count == 1)
            {
                ws.Insert(0, 0);
            }

            //Set domain of surface
            Interval uv_domain = new Interval(0, 1);
            // Setting both domains to 0..1 makes each u and v value a fraction of the full
            // parameter range; it changes the parameterization only, not the shape. The offset is
            // created after this and sampled with the same values.
            surface.SetDomain(0, uv_domain);
            surface.SetDomain(1, uv_domain);

            //Offset surface
            Surface surface_offset = surface.Offset(thickness, GH_Component.DocumentTolerance());

            // loop through all 8 u,v,w domain corner points and create a twisted box for each
            List<Point3d> SrfPtS1 = new List<Point3d>();
            // Each SrfPtS/SfPtS pair holds matching points on the base and offset surface, filled
            // in the same u-outer, v-inner order, so index j pairs a point with its offset
            // partner.
            List<Point3d> SfPtS2 = new List<Point3d>();
            // Corner 1 uses the lower u and lower v of each cell: both loops stop one short of the
            // end.
            for (int i = 0; i < (us.Count - 1); i++)
            {
                for (int j = 0; j < (vs.Count - 1); j++)
                {
                    Point3d SrfPt1 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt2 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS1.Add(SrfPt1);
                    SfPtS2.Add(SrfPt2);
                }
            }
            List<Point3d> crvPts1 = new List<Point3d>();
            // w is the outer loop, so a box's flat index is k*(nu*nv) + i*nv + j, where nu and nv
            // count the u and v spans. All eight corner lists follow this layout, so one index
            // names one box in every list.
            for (int i = 0; i < (ws.Count - 1); i++)
            {
                for (int j = 0; j < SrfPtS1.Count; j++)
                {
                    // Moves from the base point toward its offset partner by fraction w of the
                    // full segment: base (0,0,0), offset (0,0,2) and w 0.5 give (0,0,1).
                    Vector3d vect1 = (SfPtS2[j] - SrfPtS1[j]) * ws[i];
                    Point3d W1 = SrfPtS1[j] + vect1;
                    crvPts1.Add(W1);
                }
            }

            List<Point3d> SrfPtS3 = new List<Point3d>();
            List<Point3d> SfPtS4 = new List<Point3d>();
            for (int i = 0; i < (us.Count - 1); i++)
            {
                // Corner 2 keeps the lower u but starts v at index 1, taking the upper v of each
                // cell.
                for (int j = 1; j < vs.Count; j++)
                {
                    Point3d SrfPt3 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt4 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS3.Add(SrfPt3);
                    SfPtS4.Add(SrfPt4);
                }
            }
            List<Point3d> crvPts2 = new List<Point3d>();
            for (int i = 0; i < (ws.Count - 1); i++)
            {
                for (int j = 0; j < SrfPtS3.Count; j++)
                {
                    Vector3d vect1 = (SfPtS4[j] - SrfPtS3[j]) * ws[i];
                    Point3d W1 = SrfPtS3[j] + vect1;
                    crvPts2.Add(W1);
                }
            }

            List<Point3d> SrfPtS5 = new List<Point3d>();
            List<Point3d> SfPtS6 = new List<Point3d>();
            // Corner 3 takes the upper u and the upper v of each cell.
            for (int i = 1; i < us.Count; i++)
            {
                for (int j = 1; j < vs.Count; j++)
                {
                    Point3d SrfPt5 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt6 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS5.Add(SrfPt5);
                    SfPtS6.Add(SrfPt6);
                }
            }
            List<Point3d> crvPts3 = new List<Point3d>();
            for (int i = 0; i < (ws.Count - 1); i++)
            {
                for (int j = 0; j < SrfPtS5.Count; j++)
                {
                    Vector3d vect1 = (SfPtS6[j] - SrfPtS5[j]) * ws[i];
                    Point3d W1 = SrfPtS5[j] + vect1;
                    crvPts3.Add(W1);
                }
            }

            List<Point3d> SrfPtS7 = new List<Point3d>();
            List<Point3d> SfPtS8 = new List<Point3d>();
            for (int i = 1; i < us.Count; i++)
            {
                // Corner 4 takes the upper u and the lower v of each cell.
                for (int j = 0; j < (vs.Count - 1); j++)
                {
                    Point3d SrfPt7 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt8 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS7.Add(SrfPt7);
                    SfPtS8.Add(SrfPt8);
                }
            }
            List<Point3d> crvPts4 = new List<Point3d>();
            for (int i = 0; i < (ws.Count - 1); i++)
            {
                for (int j = 0; j < SrfPtS7.Count; j++)
                {
                    Vector3d vect1 = (SfPtS8[j] - SrfPtS7[j]) * ws[i];
                    Point3d W1 = SrfPtS7[j] + vect1;
                    crvPts4.Add(W1);
                }
            }

            // Corners 5 to 8 resample the same four u,v patterns as corners 1 to 4; only their w
            // loops differ.
            List<Point3d> SrfPtS9 = new List<Point3d>();
            List<Point3d> SfPtS10 = new List<Point3d>();
            for (int i = 0; i < (us.Count - 1); i++)
            {
                for (int j = 0; j < (vs.Count - 1); j++)
                {
                    Point3d SrfPt9 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt10 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS9.Add(SrfPt9);
                    SfPtS10.Add(SrfPt10);
                }
            }
            List<Point3d> crvPts5 = new List<Point3d>();
            // Starting w at index 1 takes the upper bound of each layer, so crvPts5[k] sits on the
            // same base-to-offset segment as crvPts1[k], one layer further out.
            for (int i = 1; i < ws.Count; i++)
            {
                for (int j = 0; j < SrfPtS9.Count; j++)
                {
                    Vector3d vect1 = (SfPtS10[j] - SrfPtS9[j]) * ws[i];
                    Point3d W1 = SrfPtS9[j] + vect1;
                    crvPts5.Add(W1);
                }
            }

            List<Point3d> SrfPtS11 = new List<Point3d>();
            List<Point3d> SfPtS12 = new List<Point3d>();
            for (int i = 0; i < (us.Count - 1); i++)
            {
                for (int j = 1; j < vs.Count; j++)
                {
                    Point3d SrfPt11 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt12 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS11.Add(SrfPt11);
                    SfPtS12.Add(SrfPt12);
                }
            }
            List<Point3d> crvPts6 = new List<Point3d>();
            for (int i = 1; i < ws.Count; i++)
            {
                for (int j = 0; j < SrfPtS11.Count; j++)
                {
                    Vector3d vect1 = (SfPtS12[j] - SrfPtS11[j]) * ws[i];
                    Point3d W1 = SrfPtS11[j] + vect1;
                    crvPts6.Add(W1);
                }
            }

            List<Point3d> SrfPtS13 = new List<Point3d>();
            List<Point3d> SfPtS14 = new List<Point3d>();
            for (int i = 1; i < us.Count; i++)
            {
                for (int j = 1; j < vs.Count; j++)
                {
                    Point3d SrfPt13 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt14 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS13.Add(SrfPt13);
                    SfPtS14.Add(SrfPt14);
                }
            }
            List<Point3d> crvPts7 = new List<Point3d>();
            for (int i = 1; i < ws.Count; i++)
            {
                for (int j = 0; j < SrfPtS13.Count; j++)
                {
                    Vector3d vect1 = (SfPtS14[j] - SrfPtS13[j]) * ws[i];
                    Point3d W1 = SrfPtS13[j] + vect1;
                    crvPts7.Add(W1);
                }
            }

            List<Point3d> SrfPtS15 = new List<Point3d>();
            List<Point3d> SfPtS16 = new List<Point3d>();
            for (int i = 1; i < us.Count; i++)
            {
                for (int j = 0; j < (vs.Count - 1); j++)
                {
                    Point3d SrfPt15 = surface.PointAt(us[i], vs[j]);
                    Point3d SrfPt16 = surface_offset.PointAt(us[i], vs[j]);
                    SrfPtS15.Add(SrfPt15);
                    SfPtS16.Add(SrfPt16);
                }
            }
            List<Point3d> crvPts8 = new List<Point3d>();
            for (int i = 1; i < ws.Count; i++)
            {
                for (int j = 0; j < SrfPtS15.Count; j++)
                {
                    Vector3d vect1 = (SfPtS16[j] - SrfPtS15[j]) * ws[i];
                    Point3d W1 = SrfPtS15[j] + vect1;
                    crvPts8.Add(W1);
                }
            }

            // One box per u span, v span and w span: the default 5, 5 and 3 values give 4*4*2 = 32
            // boxes, which is also the length of each crvPts list.
            double countuv = (us.Count - 1) * (vs.Count - 1) * (ws.Count - 1);

            List<GH_TwistedBox> tboxs = new List<GH_TwistedBox>();
            for (int i = 0; i < countuv; i++)
            {
                // Corner order is the bottom quad (lower u lower v, upper u lower v, upper u upper
                // v, lower u upper v), followed by the top quad in the same order.
                var pts = new List<Point3d> { crvPts1[i], crvPts4[i], crvPts3[i], crvPts2[i], crvPts5[i], crvPts8[i], crvPts7[i], crvPts6[i] };
                var box = new GH_TwistedBox(pts);
                tboxs.Add(box);
            }

            DA.SetDataList("Twisted Boxes", tboxs);
        }

        //Return Bitmap from resources file
        protected override Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxsOnSrfIcon;
            }
        }

        //Return a unique identifier to let grasshopper know what this component is
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this fixed id, so
            // changing it stops existing files from finding the component.
            get { return new Guid("352693ee-62d8-4cd6-9487-b70ae98afd5b"); }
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
    }  // public class TwistedBoxSurface_OBSOLETE():GH_Component

}  // namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
