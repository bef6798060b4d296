/*
 * For every consecutive pair of input 2D domains, produces one tweened domain per factor by
 * blending the four interval endpoints linearly. SolveInstance optionally appends the first domain
 * to close the loop. It pads the shorter of the U and V factor lists with its last value and
 * splits each domain into four parallel endpoint lists, then walks every pair against every
 * factor. U endpoints use U factors and V endpoints use V factors, so the two directions can be
 * tweened by different amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Domain._5_Domain
{
    public class TweenConsecutiveDomains2 : GH_Component
    {
        public TweenConsecutiveDomains2()
          : base("Tween Consecutive Domains²", "TwnConDoms²",
              "Tween consecutively between a set of domain²s.",
              "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain²s", "I²", "Set of domain²s to tween between", GH_ParamAccess.list);
            // List access lets one pair yield several tweens, one per factor; the 0.5 default
            // gives the midpoint.
            pManager.AddNumberParameter("Factor U", "uF", "Tween factor {u} (0.0 = Domain² {u} at I², 1.0 = Domain² {u} at I² +1)", GH_ParamAccess.list, 0.5d);
            pManager.AddNumberParameter("Factor V", "vF", "Tween factor {v} (0.0 = Domain² {v} at I², 1.0 = Domain² {v} at I² +1)", GH_ParamAccess.list, 0.5d);
            // False by default, so an open chain of n domains gives n - 1 pairs.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Tween", "T", "Resulting tween domain²s", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<UVInterval> uvis = new List<UVInterval>();
            DA.GetDataList(0, uvis);
            List<double> tfsOfI2s = new List<double>();
            DA.GetDataList(1, tfsOfI2s);
            List<double> tfsOfI2sV = new List<double>();
            DA.GetDataList(2, tfsOfI2sV);
            bool loopback = false;
            DA.GetData(3, ref loopback);
            List<UVInterval?> tweenUVIs = new List<UVInterval?>();

            // A single domain has no pair to tween; this branch reports an error and does not
            // reach SetDataList.
            if (uvis.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Domains² requires atleast two domain²s. Tweens will be null in lists containing only one domain².");
                tweenUVIs.Add(null);
            }
            else
            {
                if (loopback == true)
                {
                    // Appending the first domain makes the last pair run from the final domain
                    // back to the first, so n domains give n pairs instead of n - 1; UVInterval is
                    // a struct, so the appended element is a copy.
                    uvis.Add(uvis[0]);
                }

                int count = tfsOfI2s.Count;
                int countV = tfsOfI2sV.Count;
                // Padding example: uF {0.2, 0.4, 0.6} and vF {0.5} differ by 2, so vF becomes
                // {0.5, 0.5, 0.5} and both lists can be indexed by the same k.
                double countDifference = Math.Abs(count - countV);
                if (count > countV)
                {
                    for (int p = 0; p < countDifference; p++)
                    {
                        tfsOfI2sV.Add(tfsOfI2sV[countV - 1]);
                    }
                }
                if (countV > count)
                {
                    for (int v = 0; v < countDifference; v++)
                    {
                        tfsOfI2s.Add(tfsOfI2s[count - 1]);
                    }
                }
                // The larger original count, which equals both lists' length after padding, sets
                // how many tweens each pair yields.
                double adjT = count > countV ? count : countV;

                List<double> u0s = new List<double>(){};
                List<double> u1s = new List<double>(){};
                List<double> v0s = new List<double>(){};
                List<double> v1s = new List<double>(){};
                
                // Endpoints are stored as given, so a decreasing interval such as [10, 0] is
                // tweened endpoint by endpoint, not reordered.
                for (int j = 0; j < uvis.Count; j++)
                {
                    double t0U = uvis[j].U.T0;
                    double t1U = uvis[j].U.T1;
                    double t0V = uvis[j].V.T0;
                    double t1V = uvis[j].V.T1;
                    u0s.Add(t0U);
                    u1s.Add(t1U);
                    v0s.Add(t0V);
                    v1s.Add(t1V);
                }
                
                for (int n = 0; n < uvis.Count - 1; n++)
                {
                    // Each endpoint moves as a + (b - a) * factor: U from [0, 10] to [4, 20] at
                    // 0.5 gives [2, 15]. With 3 domains, no loopback and 2 factors, the output
                    // holds 2 pairs × 2 = 4 domains, with all of pair 0's tweens first.
                    for (int k = 0; k < adjT; k++)
                    {
                        double u0diff = (u0s[n + 1] - u0s[n]) * tfsOfI2s[k];
                        double u0tween = u0s[n] + u0diff;
                        double u1diff = (u1s[n + 1] - u1s[n]) * tfsOfI2s[k];
                        double u1tween = u1s[n] + u1diff;
                        double v0diff = (v0s[n + 1] - v0s[n]) * tfsOfI2sV[k];
                        double v0tween = v0s[n] + v0diff;
                        double v1diff = (v1s[n + 1] - v1s[n]) * tfsOfI2sV[k];
                        double v1tween = v1s[n] + v1diff;
                        Interval iU = new Interval(u0tween, u1tween);
                        Interval iV = new Interval(v0tween, v1tween);
                        UVInterval tweenUVI = new UVInterval(iU, iV);
                        tweenUVIs.Add(tweenUVI);
                    }
                }
  
                DA.SetDataList(0, tweenUVIs);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConDoms2Icon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("1d273a87-8801-4e6c-a52d-654fdee4fa81"); }
        }
    }
}
