/*
 * Builds a grid of eight-corner twisted boxes between a surface and an offset copy of it, and
 * outputs them as a list. The surface is reparameterized to a unit domain and offset by the
 * thickness. For each of the eight box corners, the code samples the base and offset surfaces at
 * the matching u,v grid nodes, then interpolates between each pair of points at the w division
 * values. All eight corner lists share one index order (w layer outermost, then u cell, then v
 * cell), so the same index in each list gives the eight corners of one box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel;
using SquishyXMorphs;
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxSurface_OBSOLETE_2 : GH_Component
    {
        public TwistedBoxSurface_OBSOLETE_2() : base("Twisted Box Surface", "TBoxSrf", "Create a layered array of connected twisted boxes on a surface from domain dividing parameters.", "Braravel", "Twisted Box") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Item access, so each solve handles a single surface; the U, V and W lists below are
            // read whole.
            pManager.AddSurfaceParameter("Surface", "S", "Surface to create twisted box array on", GH_ParamAccess.item);
            // The default of 2 is used when nothing is connected; it is the full distance from the
            // surface to its offset, which the W values then split into layers.
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the surface", GH_ParamAccess.item, 2D);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + System.Environment.NewLine + 
            															System.Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, .25, .5, .75, 1 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + System.Environment.NewLine + 
            															System.Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, .25, .5, .75, 1 });
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain ({w}0.0 = Surface, {w}1.0 = Thickness)" + System.Environment.NewLine + 
            															System.Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, .5, 1 });
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            // List access: one twisted box per u-v-w cell is written to this single output.
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            //Declare & Assign Variables
            GH_Surface S = null;
            // Stops the solve with no output when no surface arrives or when it is invalid.
            if (!DA.GetData(0, ref S)) { return; }
            if (!S.IsValid) { return; }

            Surface M = null;
            S.CastTo(out M);

            // Reads the same input a second time, this time straight into a Rhino Surface.
            DA.GetData(0, ref M);
            double  T = 0;
            DA.GetData(1, ref T);
            List<double> U = new List<double>();
            DA.GetDataList(2, U);
            List<double> V = new List<double>();
            DA.GetDataList(3, V);
            List<double> W = new List<double>();
            DA.GetDataList(4, W);
            List<GH_TwistedBox> TBList = new List<GH_TwistedBox>();

            // A single value gets 0 put in front of it, so U = {0.5} becomes {0, 0.5}, which is
            // one span from the domain start to 0.5.
            if (U.Count == 1) { U.Insert(0, 0); }
            if (V.Count == 1) { V.Insert(0, 0); }
            if (W.Count == 1) { W.Insert(0, 0); }

            // Number of boxes is the number of spans in each direction multiplied together; with
            // the default lists (5, 5 and 3 values) that is 4 * 4 * 2 = 32.
            double TBCount = ((U.Count - 1) * (V.Count - 1) * (W.Count - 1));

            //surface bound in case it is not normalized
            Interval intShift = new Interval(0,1);
            // Reparameterizing both directions to 0..1 lets U and V be read as fractions of the
            // domain; on a domain of 0..10, u = 0.25 now gives the point that was at 2.5.
            M.SetDomain(0, intShift);
            M.SetDomain(1, intShift);
            // Offset copy at distance T, built within the document tolerance; its points at the
            // same u,v mark the far end of each thickness segment.
            Surface M1 = M.Offset(T, DocumentTolerance());

            List<Point3d> pointL1   = new List<Point3d>();
            List<Point3d> pointLT   = new List<Point3d>();

            // First corner, at node (U[i], V[j]) of each cell; u is the outer loop, so cell (i, j)
            // lands at index i * (V.Count - 1) + j.
            for (int i = 0; i < (U.Count - 1); i++)
            {
                for (int j = 0; j < (V.Count - 1); j++)
                {
                    //View current point above M
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    //View current point above M1
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL1.Add(TPoint1);
                    pointLT.Add(TPoint2);
                }
            }
            
            // Places a point along the straight segment from each surface point to its offset
            // point, at fraction W[k]; base (0,0,0), offset (0,0,2) and W[k] = 0.5 give (0,0,1).
            // Looping k outside m puts layer k's cells in the block starting at k *
            // cells-per-layer.
            List<Point3d> TPViewing = new List<Point3d>();
            for (int k = 0; k < (W.Count - 1); k++) 
            {
                for (int m = 0; m < pointL1.Count; m++)
                {
                    Vector3d TVector1 = (pointLT[m] - pointL1[m])*W[k];
                    Point3d TPoint3 = pointL1[m] + TVector1;
                    TPViewing.Add(TPoint3);
                }
            }

            // Second corner of each cell, at node (U[i], V[j+1]), built in the same order as the
            // first.
            List<Point3d> pointL2   = new List<Point3d>();
            List<Point3d> pointLTT  = new List<Point3d>();
            for (int i = 0; i < (U.Count - 1); i++)
            {
                for (int j = 1; j < (V.Count); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL2.Add(TPoint1);
                    pointLTT.Add(TPoint2);
                }
            }
            
            // Lower-layer points for the (i, j+1) corner, using W[k] like the first list.
            List<Point3d> TPViewing2 = new List<Point3d>();
            for (int k = 0; k < (W.Count - 1); k++) 
            {
                for (int m = 0; m < pointL2.Count; m++)
                {
                    Vector3d TVector1 = (pointLTT[m] - pointL2[m])*W[k];
                    Point3d TPoint3 = pointL2[m] + TVector1;
                    TPViewing2.Add(TPoint3);
                }
            }
            
            // Corner at node (U[i+1], V[j+1]), diagonally across the cell from the first.
            List<Point3d> pointL3   = new List<Point3d>();
            List<Point3d> pointLTTT = new List<Point3d>();
            for (int i = 1; i < (U.Count); i++)
            {
                for (int j = 1; j < (V.Count); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL3.Add(TPoint1);
                    pointLTTT.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing3 = new List<Point3d>();
            for (int k = 0; k < (W.Count - 1); k++) 
            {
                for (int m = 0; m < pointL3.Count; m++)
                {
                    Vector3d TVector1 = (pointLTTT[m] - pointL3[m])*W[k];
                    Point3d TPoint3 = pointL3[m] + TVector1;
                    TPViewing3.Add(TPoint3);
                }
            }
            
            // Corner at node (U[i+1], V[j]).
            List<Point3d> pointL4   = new List<Point3d>();
            List<Point3d> pointLT4  = new List<Point3d>();
            for (int i = 1; i < (U.Count); i++)
            {
                for (int j = 0; j < (V.Count - 1); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL4.Add(TPoint1);
                    pointLT4.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing4 = new List<Point3d>();
            for (int k = 0; k < (W.Count - 1); k++) 
            {
                for (int m = 0; m < pointL4.Count; m++)
                {
                    Vector3d TVector1 = (pointLT4[m] - pointL4[m])*W[k];
                    Point3d TPoint3 = pointL4[m] + TVector1;
                    TPViewing4.Add(TPoint3);
                }
            }
            
            // Same nodes as the first corner; these become the upper face of each box.
            List<Point3d> pointL5   = new List<Point3d>();
            List<Point3d> pointLT5  = new List<Point3d>();
            for (int i = 0; i < (U.Count - 1); i++)
            {
                for (int j = 0; j < (V.Count - 1); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL5.Add(TPoint1);
                    pointLT5.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing5 = new List<Point3d>();
            // Starting k at 1 uses W[k] as the upper bound of layer k-1, so these points sit one w
            // step above the matching lower-layer points at the same index.
            for (int k = 1; k < (W.Count); k++) 
            {
                for (int m = 0; m < pointL5.Count; m++)
                {
                    Vector3d TVector1 = (pointLT5[m] - pointL5[m])*W[k];
                    Point3d TPoint3 = pointL5[m] + TVector1;
                    TPViewing5.Add(TPoint3);
                }
            }
            
            // Node (U[i], V[j+1]) again, for the upper face.
            List<Point3d> pointL6   = new List<Point3d>();
            List<Point3d> pointLT6  = new List<Point3d>();
            for (int i = 0; i < (U.Count - 1); i++)
            {
                for (int j = 1; j < (V.Count); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL6.Add(TPoint1);
                    pointLT6.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing6 = new List<Point3d>();
            for (int k = 1; k < (W.Count); k++) 
            {
                for (int m = 0; m < pointL6.Count; m++)
                {
                    Vector3d TVector1 = (pointLT6[m] - pointL6[m])*W[k];
                    Point3d TPoint3 = pointL6[m] + TVector1;
                    TPViewing6.Add(TPoint3);
                }
            }
            
            // Node (U[i+1], V[j+1]) again, for the upper face.
            List<Point3d> pointL7   = new List<Point3d>();
            List<Point3d> pointLT7  = new List<Point3d>();
            for (int i = 1; i < (U.Count); i++)
            {
                for (int j = 1; j < (V.Count); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL7.Add(TPoint1);
                    pointLT7.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing7 = new List<Point3d>();
            for (int k = 1; k < (W.Count); k++) 
            {
                for (int m = 0; m < pointL7.Count; m++)
                {
                    Vector3d TVector1 = (pointLT7[m] - pointL7[m])*W[k];
                    Point3d TPoint3 = pointL7[m] + TVector1;
                    TPViewing7.Add(TPoint3);
                }
            }
            
            // Node (U[i+1], V[j]) again, for the upper face.
            List<Point3d> pointL8   = new List<Point3d>();
            List<Point3d> pointLT8  = new List<Point3d>();
            for (int i = 1; i < (U.Count); i++)
            {
                for (int j = 0; j < (V.Count - 1); j++)
                {
                    Point3d TPoint1 = M.PointAt(U[i], V[j]);
                    Point3d TPoint2 = M1.PointAt(U[i], V[j]);

                    pointL8.Add(TPoint1);
                    pointLT8.Add(TPoint2);
                }
            }
            
            List<Point3d> TPViewing8 = new List<Point3d>();
            for (int k = 1; k < (W.Count); k++) 
            {
                for (int m = 0; m < pointL8.Count; m++)
                {
                    Vector3d TVector1 = (pointLT8[m] - pointL8[m])*W[k];
                    Point3d TPoint3 = pointL8[m] + TVector1;
                    TPViewing8.Add(TPoint3);
                }
            }
            
            // Every corner list holds (U.Count-1)*(V.Count-1)*(W.Count-1) points, so t walks all
            // of them in step, one box per index.
            for (int t = 0; t < TBCount; t++) 
            { 
                //assign each point to list 
                List<Point3d> TempPoint = new List<Point3d>();
                // Lower face first, going round the cell in parameter space: (i,j), (i+1,j),
                // (i+1,j+1), (i,j+1). This order must match what GH_TwistedBox expects for its
                // corners.
                TempPoint.Add(TPViewing[t]);
                TempPoint.Add(TPViewing4[t]);
                TempPoint.Add(TPViewing3[t]);
                TempPoint.Add(TPViewing2[t]);
                // Upper face in the same turning order as the lower face, so corner n and corner
                // n+4 are joined along the thickness.
                TempPoint.Add(TPViewing5[t]);
                TempPoint.Add(TPViewing8[t]);
                TempPoint.Add(TPViewing7[t]);
                TempPoint.Add(TPViewing6[t]);

				// Each box gets its own new corner list, so the boxes do not share point lists.
				GH_TwistedBox TBoxSrf = new GH_TwistedBox(TempPoint);
			    TBList.Add(TBoxSrf);
            }
           
            // Boxes are output in the same order as the corner lists: layer by layer, and within a
            // layer u cell first, then v cell.
            DA.SetDataList(0, TBList);
        }

		//Icon
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon drawn from the assembly's embedded resources.
                return Properties.Resources.PfTBoxsOnSrfIcon;
            }
        }
		//Exposure
		public override GH_Exposure Exposure => GH_Exposure.hidden;
        //Guid
        public override Guid ComponentGuid => new Guid("20387e35-f6f5-4a50-9af9-4af02825d834");
    }
}
