/*
 * Builds a Grasshopper component that blends two twisted boxes corner by corner. Each of the eight
 * corners of A moves toward the same-numbered corner of B by the factor, and the resulting points
 * form one new twisted box. The factor is not clamped, so values outside 0 to 1 extend the blend
 * beyond A or B.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    /// <summary>
    /// Derived from GH_Component
    /// It implements the Grasshopper specific stuff such as:
    ///     the user interface exposure
    ///     ratified UUID
    ///     AddRuntimeMessage
    ///     The Grasshopper specific data matching algorithms
    /// </summary>
    public class TweenTwoTwistedBoxes : GH_Component
    {

        #region class constructors

        public TweenTwoTwistedBoxes()
            : base(
                    // Name
                    "Tween Two Twisted Boxes",
                    // Nickname
                    "Twn2TBoxs",
                    // Description
                    "Tween between two twisted boxes.",
                    // Category
                    "Braravel",
                    // Subcategory
                    "Twisted Box"
                  )
        { }
        
        #endregion
        
        #region GH_Component constructor

        /// <summary>
        /// Declares the inputs A, B and Factor, which SolveInstance reads back by index 0, 1 and 2.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBoxA = new Parameter_TwistedBox();
            pManager.AddParameter(tweenTBoxA, "Twisted Box A", "A", "Twisted Box to tween from", GH_ParamAccess.item);
            Parameter_TwistedBox tweenTBoxB = new Parameter_TwistedBox();
            pManager.AddParameter(tweenTBoxB, "Twisted Box B", "B", "Twisted Box to tween to", GH_ParamAccess.item);
            
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box A, 1.0 = Twisted Box B)", GH_ParamAccess.item, 0.5);
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBox = new Parameter_TwistedBox();
            pManager.AddParameter(tweenTBox, "Tween", "T", "Resulting tween twisted box", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads both boxes and the factor, interpolates each matching pair of corners, and outputs
        /// the resulting box.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_TwistedBox tBoxA = new GH_TwistedBox();
            DA.GetData(0, ref tBoxA);
            GH_TwistedBox tBoxB = new GH_TwistedBox();
            DA.GetData(1, ref tBoxB);
            double factor = 0;
            DA.GetData(2, ref factor);

            // Corners are collected in index order 0 to 7 for both boxes, so matching list
            // positions pair the same corner.
            List<Point3d> tBoxApoints = new List<Point3d>();
            tBoxApoints.Add(tBoxA.Corner(0));
            tBoxApoints.Add(tBoxA.Corner(1));
            tBoxApoints.Add(tBoxA.Corner(2));
            tBoxApoints.Add(tBoxA.Corner(3));
            tBoxApoints.Add(tBoxA.Corner(4));
            tBoxApoints.Add(tBoxA.Corner(5));
            tBoxApoints.Add(tBoxA.Corner(6));
            tBoxApoints.Add(tBoxA.Corner(7));
            
            List<Point3d> tBoxBpoints = new List<Point3d>();
            tBoxBpoints.Add(tBoxB.Corner(0));
            tBoxBpoints.Add(tBoxB.Corner(1));
            tBoxBpoints.Add(tBoxB.Corner(2));
            tBoxBpoints.Add(tBoxB.Corner(3));
            tBoxBpoints.Add(tBoxB.Corner(4));
            tBoxBpoints.Add(tBoxB.Corner(5));
            tBoxBpoints.Add(tBoxB.Corner(6));
            tBoxBpoints.Add(tBoxB.Corner(7));
            
            List<Point3d> tweenTBoxPoints = new List<Point3d>();
            for ( int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
            {
                // Factor 0 returns A's corner and 1 returns B's; with A at (0,0,0), B at (2,2,0)
                // and factor 0.5 the point is (1,1,0), while 1.5 gives (3,3,0).
                Vector3d tweenDirection = ( tBoxBpoints[tBoxPoint] - tBoxApoints[tBoxPoint] ) * factor;
                Point3d newPt = tBoxApoints[tBoxPoint] + tweenDirection;
                tweenTBoxPoints.Add(newPt);
            }
            // Points are passed in corner order, so the new box keeps the same corner numbering as
            // A and B.
            GH_TwistedBox tweenTBox = new GH_TwistedBox(tweenTBoxPoints);

            DA.SetData(0, tweenTBox);
         }
        #endregion

        #region more old schoool GH stuff
        
            protected override Bitmap Icon
        {
            get { return Properties.Resources.PfTwn2TBoxsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the secondary group of its subcategory panel.
            get { return GH_Exposure.secondary; }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed identity to match saved definitions to this component.
            get { return new Guid("81080d9c-7126-492f-b9db-649a16a35bda"); }
        }
        
        #endregion
    }
}
