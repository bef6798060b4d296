using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Point._2_Point
{
    /// <summary>
    /// Divides a curve into equal lengths close to a target length.
    /// </summary>
    public class PointDivideCurveTargetLength : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PointDivideCurveTargetLength class.
        /// </summary>
        public PointDivideCurveTargetLength()
            : base("Point Divide Curve Target Length", "PtDivCrvTarg",
                "Divide a curve into equal lengths that are as close as possible to a target length.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Target", "T", "Target length of curve divisions", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Division Type", "D", "Determines which closest division length is used" +
                Environment.NewLine+Environment.NewLine+
                "0 = Nearest (The closest length to the target length)"+Environment.NewLine+
                "1 = Floor (The closest length smaller than or equal to the target length)"+Environment.NewLine+
                "2 = Ceiling (The closest length larger than or equal to the target length)",GH_ParamAccess.item,0);
            pManager.AddBooleanParameter("End Point", "E", "If the curve is closed, include the end point (point that is duplicate with the start point)", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Division points at equal lengths along the curve", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Length","L","The length value used for the divisions", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean","R","True if the target length was smaller than the curve length, False if the target length was larger than the curve length",GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve ghCurve = null;
            if (!DA.GetData(0, ref ghCurve) || !ghCurve.IsValid) return;
                              
           
            Curve crv = null;
            ghCurve.CastTo(out crv);
            DA.GetData(0, ref crv);

            // Divide length instructions
            double targetLength = 0;
            int divType = 0;
            bool includeEndPoint = false;

            DA.GetData(1, ref targetLength);
            DA.GetData(2, ref divType);
            DA.GetData(3, ref includeEndPoint);

            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> tans = new List<Vector3d>();
            List<double> pars = new List<double>();

            // Validate the division type
            if (divType < 0 || divType > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid division type values are 0,1,2. Nearest division type will be used because the current division value is not in this range.");
                divType = 0;
            }

            // Get the curve length
            double crvLength = crv.GetLength();

            // Reported on output R. It becomes false only when the target exceeds the curve
            // length.
            bool targetLessThanCurveLength = true;

            // If the target length is more than HALF the full curve length we need to start checking things!

            if (targetLength > (crvLength*0.5))
            {
                // If the target length is GREATER than the length of the curve let's just avoid making divisions
                
                if (targetLength > crvLength)
                {
                    // A target longer than the curve is clamped to the curve length. The ratio
                    // then becomes 1, giving a single division.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Target length shouldn't be larger than the length of the curve to divide.");

                    // Set the target length the same as the curve length to guarentee only ONE division
                    targetLength = crvLength;

                    // The target length was larger than the curve length

                    targetLessThanCurveLength = false;


                }

                else if (targetLength >= (crvLength*0.75))
                {
                    // If the division types allow for smaller lengths than the target, set the target length to the curve 
                    // length to guarentee the division count of equal to 1, otherwise set the target length to HALF the 
                    // full curve length to guarentee the division count of 2
                    if (divType == 0 || divType == 2)
                    {
                        // Between 0.75 and 1.0 of the curve length, the ratio lies between 1 and
                        // 1.33. Types 0 and 2 map this to one division. Example: length 10 and
                        // target 8 give a ratio of 1.25.
                        targetLength = crvLength;
                    }

                    else
                    {
                        // Type 1 instead takes half the curve length, so the ratio is exactly 2
                        // and the result is two divisions.
                        targetLength = crvLength * 0.5;
                    }
                }

                else
                {
                    // Else you can set the target length to half the curve length (but not less than)
                    // to guarentee division count is equal to or more than 1. Type 2 needs a length
                    // not below the target, so it uses the full curve length for one division.
                    targetLength = (divType == 2) ? crvLength : crvLength * 0.5;
                }

            }

            // A zero or negative target would make the ratio infinite or negative, so it is reset
            // to the whole length, which gives one division. The half-length block above never
            // fires for these values.
            if (targetLength <= 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Target length shouldn't be less than or equal to zero.");
                targetLength = crvLength;

            }


            // Do the calculation
            // O/Length = Div #.
            double length = crvLength/targetLength;

            // The ratio of curve length to target is the division count before rounding. Type 0
            // rounds halves up: length 10 with target 4 gives 2.5, which becomes 3. Type 1 applies
            // Math.Ceiling (3) and type 2 applies Math.Floor (2).
            if (divType == 0)
            {
                // Nearest
               length = Math.Round(length, MidpointRounding.AwayFromZero);
            }

            else if (divType == 1)
            {
                // Floor
                length = Math.Ceiling(length);
            }

            else //divType == 2
            {
                // Ceiling
                length = Math.Floor(length);
            }


            // Pull the points and params from the DivideByCount method.
            Point3d[] ptsArr;
            // With ends included, DivideByCount returns count+1 points on an open curve. On a
            // closed curve it returns count points, because the end would duplicate the start.
            double[] parsArr = crv.DivideByCount((int)length, true, out ptsArr);

            // Convert the point and param arrays to lists.
            pts = ptsArr.ToList();
            pars = parsArr.ToList();

            // Loop through the params list to pull the tangents from the baseline curve. 
            for (int i = 0; i < pars.Count; i ++ )
            {
                tans.Add(crv.TangentAt(pars[i]));
            }
           

            // Make sure to add the end point if it was asked
            if (includeEndPoint && crv.IsClosed)
            {
                pts.Add(crv.PointAtEnd);
                // Domain.T1 is the end parameter, so the appended seam point is paired with its
                // exact parameter and tangent.
                pars.Add(crv.Domain.T1);
                tans.Add(crv.TangentAt(crv.Domain.T1));
            }

            DA.SetDataList(0, pts);
            DA.SetDataList(1, tans);
            DA.SetDataList(2, pars);
            // This is the length actually used, not the target. Example: curve length 10 with 3
            // divisions gives about 3.333.
            DA.SetData(3, (crvLength/length));
            DA.SetData(4, targetLessThanCurveLength);

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfPtDivCrvTargIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7c01a057-bbaa-42e1-b74e-ca20b4388f66"); }
        }
    }
}
