/*
 * Remaps the start values and the end values of a list of intervals, each set on its own, to the
 * range 0 to 1 or, with Invert, 1 to 0. Starts and ends are split into two lists. Each list is
 * rescaled linearly by its own minimum and maximum when its switch is on, and the two are then
 * zipped back into intervals by index. The ranges the starts and ends covered before rescaling are
 * output as well.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._3_Domain
{
    public class ReparameterizeDomains : GH_Component
    {
        public ReparameterizeDomains()
            : base("Reparameterize Domains", "ReparamDoms", "Reparameterize a set of domains to have a start and end value range from 0 to 1, or an inverted start and end value range from 1 to 0.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to reparameterize", GH_ParamAccess.list);
            // Both switches default to true; turning one off leaves that end of every interval
            // unchanged.
            pManager.AddBooleanParameter("Starts", "S", "Reparameterize the domain sets start values", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Ends", "E", "Reparameterize the domain sets end values", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Invert", "I", "Invert the start and end value range to be from 1 to 0 instead of 0 to 1", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Reparameterized", "R", "Resulting reparameterized set of domains", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Original S", "sO", "The original start value range of the set of domains", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original E", "eO", "The original end value range of the set of domains", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> domains = new List<Interval>();
            DA.GetDataList(0, domains);
            bool reparamStart = false;
            DA.GetData(1, ref reparamStart);
            bool reparamEnd = false;
            DA.GetData(2, ref reparamEnd);
            bool invert = false;
            DA.GetData(3, ref invert);

            List<Interval> reparameterized = new List<Interval>();
            List<double> valuesStart = new List<double>();
            List<double> valuesEnd = new List<double>();
            // Separate start and end lists let each be rescaled against its own minimum and
            // maximum rather than a shared range.
            for (int i = 0; i < domains.Count; i++)
            {
                valuesStart.Add(domains[i].T0);
                valuesEnd.Add(domains[i].T1);
            }
            // These ranges are taken before any rescaling, so they describe the input; for
            // example, starts 2,4,6 give [2,6].
            Interval origStart = new Interval(valuesStart.Min(), valuesStart.Max());
            Interval origEnd = new Interval(valuesEnd.Min(), valuesEnd.Max());
            if (reparamStart)
            {
                // When all starts are equal, the rescale below would divide by zero. Each value is
                // instead clamped into 0 to 1: 3 becomes 1, -2 becomes 0 and 0.4 stays 0.4. Invert
                // has no effect in this case.
                if (valuesStart.Min() == valuesStart.Max())
                {
                    for (int i = 0; i < valuesStart.Count; i++)
                    {
                        if(valuesStart[i] >= 1)
                        {
                            valuesStart[i] = 1;
                        }
                        else if(valuesStart[i] <= 0)
                        {
                            valuesStart[i] = 0;
                        }
                        else
                        {
                            valuesStart[i] = valuesStart[i];
                        }
                    }
                }
                else
                {
                    double currominS = valuesStart.Min();
                    double currommaxS = valuesStart.Max();
                    double newminS = 0;
                    double newmaxS = 0;
                    // Invert swaps the target ends, which makes the scale factor negative, so the
                    // smallest value maps to 1 and the largest to 0.
                    if (!invert)
                    {
                        newminS = 0;
                        newmaxS = 1;
                    }
                    else
                    {
                        newminS = 1;
                        newmaxS = 0;
                    }
                    for (int i = 0; i < valuesStart.Count; i++)
                    {
                        // Linear map from [min,max] to [newmin,newmax]: starts 2,4,6 give 0, 0.5
                        // and 1, or 1, 0.5 and 0 with Invert.
                        valuesStart[i] = newminS + (valuesStart[i] - currominS) * (newmaxS - newminS) / (currommaxS - currominS);
                    }
                }
            }
            if (reparamEnd)
            {
                // When every end value is equal, the ends are clamped into 0 to 1 in the same way
                // as the starts.
                if (valuesEnd.Min() == valuesEnd.Max())
                {
                    for (int i = 0; i < valuesEnd.Count; i++)
                    {
                        if (valuesEnd[i] >= 1)
                        {
                            valuesEnd[i] = 1;
                        }
                        else if (valuesEnd[i] <= 0)
                        {
                            valuesEnd[i] = 0;
                        }
                        else
                        {
                            valuesEnd[i] = valuesEnd[i];
                        }
                    }
                }
                else
                {
                    double currominE = valuesEnd.Min();
                    double currommaxE = valuesEnd.Max();
                    double newminE = 0;
                    double newmaxE = 0;
                    if (!invert)
                    {
                        newminE = 0;
                        newmaxE = 1;
                    }
                    else
                    {
                        newminE = 1;
                        newmaxE = 0;
                    }
                    for (int i = 0; i < valuesEnd.Count; i++)
                    {
                        // Same linear map as for the starts, but using the end values' own range:
                        // ends 10 and 20 give 0 and 1 whatever range the starts covered.
                        valuesEnd[i] = newminE + (valuesEnd[i] - currominE) * (newmaxE - newminE) / (currommaxE - currominE);
                    }
                }
            }
            for (int i = 0; i < domains.Count; i++)
            {
                // Each output pairs the i-th new start with the i-th new end, so an interval can
                // come out reversed, e.g. start 1 and end 0 when the largest start shares an
                // interval with the smallest end.
                reparameterized.Add(new Interval(valuesStart[i], valuesEnd[i]));
            }

            DA.SetDataList(0, reparameterized);
            DA.SetData(1, origStart);
            DA.SetData(2, origEnd);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfReparamDomsIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("9efa41ad-5a8c-4845-a75f-b13e0be0e045"); }
        }
    }
}
