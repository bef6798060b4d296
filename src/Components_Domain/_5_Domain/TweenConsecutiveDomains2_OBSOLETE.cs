/*
 * Tweens 2D domains pair by pair, like the current consecutive component, but has no loopback
 * input, so n domains always yield n - 1 pairs. Domains are split into four endpoint lists. The U
 * and V factor lists are evened out in length by repeating the shorter one's last value, and each
 * pair is blended once per factor, U endpoints by U factors and V endpoints by V factors. Output
 * is flat: every tween for pair 0, then pair 1, and so on.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Domain._5_Domain
{
    /// <summary>
    /// Shares its name and nickname with TweenConsecutiveDomains2; only the GUID and the hidden
    /// exposure tell them apart.
    /// </summary>
    public class TweenConsecutiveDomains2_OBSOLETE : GH_Component
    {
        public TweenConsecutiveDomains2_OBSOLETE()
          : base("Tween Consecutive Domains²", "TwnConDoms²",
              "Tween consecutively between a set of domain²s.",
              "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain²s", "I²", "Set of domain²s to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor U", "uF", "Tween factor {u} (0.0 = Domain² {u} at I², 1.0 = Domain² {u} at I² +1)", GH_ParamAccess.list, 0.5d);
            pManager.AddNumberParameter("Factor V", "vF", "Tween factor {v} (0.0 = Domain² {v} at I², 1.0 = Domain² {v} at I² +1)", GH_ParamAccess.list, 0.5d);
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
            List<UVInterval?> tweenUVIs = new List<UVInterval?>();

            // A single domain leaves no pair; an error is shown and no output list is set.
            if (uvis.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Domains² requires atleast two domain²s. Tweens will be null in lists containing only one domain².");
                tweenUVIs.Add(null);
            }
            else
            {
                int count = tfsOfI2s.Count;
                int countV = tfsOfI2sV.Count;
                // Example: 1 U factor and 4 V factors differ by 3, so the lone U value is appended
                // three times and both lists reach length 4.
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
                // Number of tweens per pair; equals both factor lists' length once padding is
                // done.
                double adjT = count > countV ? count : countV;

                List<double> u0s = new List<double>(){};
                List<double> u1s = new List<double>(){};
                List<double> v0s = new List<double>(){};
                List<double> v1s = new List<double>(){};
                
                // Index j in each of the four lists holds the matching endpoint of domain j, so n
                // and n + 1 below address neighbouring domains.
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
                
                // Outer loop walks pairs (n, n + 1); inner loop applies every factor index to that
                // pair. V example: domain V [0, 1] to [0, 3] at 0.25 gives [0 + 0 * 0.25, 1 + 2 *
                // 0.25] = [0, 1.5].
                for (int n = 0; n < uvis.Count - 1; n++)
                {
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
                // Hidden keeps it off the toolbar while definitions saved with its GUID can still
                // load it.
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("89b31f5d-7cbe-40ff-810c-9d162f58282e"); }
        }
    }
}
