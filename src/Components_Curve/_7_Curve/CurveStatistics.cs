using System;
using System.Linq;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._7_Curve
{
    /// <summary>
    /// Braravel Curve Statistics
    /// </summary>
    public class CurveStatistics : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveStatistics class.
        /// </summary>
        public CurveStatistics()
          : base("Curve Statistics", "CrvStats",
              "Get statistics about a curve such as control point count, edit point count, kink point count, segment count, span count, and knot vector count.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddCurveParameter("Curve", "C", "Curve to get statistics of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddIntegerParameter("Control Point Count", "C", "Number of curve control points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edit Point Count", "E", "Number of curve edit points", GH_ParamAccess.item);
            // The short names "K" and "S" are each used twice, so outputs must be told apart by
            // index or full name.
            pManager.AddIntegerParameter("Kink Point Count", "K", "Number of curve kink points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Segment Count", "S", "Number of curve segments", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Span Count", "S", "Number of curve spans", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Knot Vector Count", "K", "Number of curve knot vectors", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Holds the raw goo so IsValid can be checked before any geometry call; an empty or
            // invalid input ends the solve with every output left unset.
            GH_Curve iGhC = null;
            // set input (with if statements to make sure data is correct)
            if (!DA.GetData(0, ref iGhC)) return;
			if (!iGhC.IsValid) return;
            
            Curve iCrv = null;
            // The cast fills iCrv, and the second GetData on the same input index fills it again,
            // so both steps yield the same input curve.
            iGhC.CastTo(out iCrv);
            DA.GetData(0, ref iCrv);
            
			// Point, span, knot and kink counts below are read from the NURBS form, so they describe
			// that representation; the segment count is read from the original curve.
			NurbsCurve nCrv = iCrv.ToNurbsCurve();
            
            // do work
            Point3dList editPts = nCrv.GrevillePoints();
			// Each segment boundary is counted as a kink, so a single-segment curve reports no
			// kinks.
			Curve[] crvSegs = nCrv.DuplicateSegments();
			int kinkCount = 0;
			if (crvSegs.Length <= 1)
			{
				kinkCount = 0;
			}
			else if (crvSegs.Length > 1 && nCrv.IsClosed)
			{
				// On a closed curve the seam between the last and first segment is also a
				// boundary, so the kink count equals the segment count; for example, 4 segments
				// give 4 kinks.
				kinkCount = crvSegs.Length;	
			}
			else
			{
				// An open curve has one boundary fewer than it has segments; for example, 3
				// segments give 2 kinks.
				kinkCount = crvSegs.Length - 1;
			}
			
            // set output
            DA.SetData(0, nCrv.Points.Count);
            // Edit points are counted as the Greville points of the NURBS form, so this count
            // always equals the control point count.
            DA.SetData(1, editPts.Count);
			DA.SetData(2, kinkCount);
            DA.SetData(3, iCrv.DuplicateSegments().Length);
            DA.SetData(4, nCrv.SpanCount);
            DA.SetData(5, nCrv.Knots.Count);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            // Every component in this group shares the septenary panel row.
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Gets the icon for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return  Properties.Resources.PfCrvStatsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("d087ea60-3f9b-4957-91c1-d88db926f67e"); }
        }
    }
}
