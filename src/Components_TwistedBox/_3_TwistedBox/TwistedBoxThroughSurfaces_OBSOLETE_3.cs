/*
 * Builds a grid of twisted boxes that spans an ordered stack of surfaces. Surfaces of degree 2 or
 * lower in either direction are rebuilt to degree 3, and every surface becomes a NURBS copy with
 * unit domains. Each pair of values from the first and second division lists samples one point on
 * every surface, and a curve interpolated through those points is split where it meets each
 * surface. The third division list then picks a spot on those pieces as a whole surface index plus
 * a fractional length. Eight passes gather the eight corners of every cell into eight point lists
 * in the same order, and the final loop turns each index into one GH_TwistedBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// A Grasshopper component whose whole computation runs in SolveInstance, which reads inputs by
    /// the position they get in RegisterInputParams and writes one list of GH_TwistedBox items to
    /// its single output.
    /// </summary>
    public class TwistedBoxThroughSurfaces_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TwistedBoxThroughSurfaces_OBSOLETE_3 class.
        /// </summary>
        public TwistedBoxThroughSurfaces_OBSOLETE_3()
            : base("Twisted Box Through Surfaces", "TBoxThruSrfs", "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input 0 is read into SurfList; the list order of the surfaces sets the order the
            // interpolated curves run through them, and so the meaning of the through-surfaces
            // index.
            pManager.AddSurfaceParameter("Surface", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);

            // Input 1 is read into WList in SolveInstance, and its values are used directly as the
            // first surface parameter once the surface domains are reset to 0..1.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine +
                Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1.0 });

            // Input 2 is read into VList and used as the second surface parameter; the default of
            // five values gives four intervals.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine +
                Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1.0 });

            // Input 3 is read into UList and counts whole surfaces along the stack, so with 4
            // surfaces the useful range is 0 to 3; values outside it are clamped to the first or
            // last curve piece.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain (0.0 = {w}Surface at index 0, Index number of last surface = {w}Surface at last index)," +
                " unless Normalized is true" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.5, 1.0 });

            // When true, SolveInstance rescales the input 3 values from 0..1 onto 0..(surface
            // count - 1) before they are used.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use normalized {w} division parameters ({w} 0.0 = Surface at S start, {w} 1.0 = Surface at S end)", GH_ParamAccess.item, false);

            // Values outside 0..3 raise a warning in SolveInstance and fall back to 0; values 1 to
            // 3 index KnotTypes at Interpolation - 1.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output list is carried by a Parameter_TwistedBox, and SolveInstance fills it
            // with GH_TwistedBox items.
            Parameter_TwistedBox Param_TBox = new Parameter_TwistedBox();
            pManager.AddParameter(Param_TBox, "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //DECLARATIONS
            List<Surface> SurfList = new List<Surface>();
            // WList holds input 1, VList input 2 and UList input 3, following the GetDataList
            // indices below rather than the input names.
            List<double> WList = new List<double>();
            List<double> VList = new List<double>();
            List<double> UList = new List<double>();
            bool Normalized = false;
            int Interpolation = 0;


            //VARIABLES
            DA.GetDataList(0, SurfList);
            DA.GetDataList(1, WList);
            DA.GetDataList(2, VList);
            DA.GetDataList(3, UList);
            DA.GetData(4, ref Normalized);
            DA.GetData(5, ref Interpolation);
            
            // Only a count of exactly one is rejected here; every other count, zero included, goes
            // on to the else branch.
            if (SurfList.Count == 1)
            { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Between Surfaces requires atleast two surfaces."); }

            else
            {
                //PREP INPUT
                if (Interpolation < 0 || Interpolation > 3)
                {
                    // The bad value is replaced rather than rejected, so the component still
                    // produces boxes with degree 1 curves.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    Interpolation = 0;
                }

                // A single value becomes an interval starting at 0, for example {0.5} becomes {0,
                // 0.5}, so every direction has at least one cell and the count minus 1 used below
                // is at least 1.
                if (WList.Count == 1)
                { WList.Insert(0, 0); }

                if (VList.Count == 1)
                { VList.Insert(0, 0); }

                if (UList.Count == 1)
                { UList.Insert(0, 0); }

                //NORMALIZE W
                if (Normalized == true)
                {
                    // A linear remap of UList from the range 0..1 onto 0..(surface count - 1);
                    // with 4 surfaces, 0.5 becomes 0 + (0.5 - 0) * (3 - 0) / (1 - 0) = 1.5.
                    double SourceStart = 0;
                    double SourceEnd = 1;
                    double TargetStart = 0;
                    double TargetEnd = SurfList.Count - 1;

                    // Only UList, which holds the input 3 values, is rescaled; WList and VList
                    // stay as read.
                    for (int i = 0; i < UList.Count; i++)
                    { UList[i] = TargetStart + ((UList[i] - SourceStart) * (TargetEnd - TargetStart)) / (SourceEnd - SourceStart); }
                }

                //COUNTS
                double BoxCount = ((WList.Count - 1) * (VList.Count - 1) * (UList.Count - 1));

                //PREP SURFACES
                #region
                //REBUILD SURFACES IF DEGREE 2 OR LOWER IN EITHER DIRECTION
                List<NurbsSurface> NewSurfaceList = new List<NurbsSurface>();

                for (int i = 0; i < SurfList.Count; i++)
                {
                    // Degree(0) and Degree(1) are the two surface directions; a surface is rebuilt
                    // if either is 2 or lower, otherwise only converted to NURBS.
                    if (SurfList[i].Degree(0) <= 2 || SurfList[i].Degree(1) <= 2)
                    {
                        // Rebuilds to degree 3 in both directions with three times the control
                        // point count of its NURBS form, so a surface with 4 by 4 control points
                        // becomes 12 by 12.
                        NurbsSurface RebuiltSrf = SurfList[i].Rebuild(3, 3, SurfList[i].ToNurbsSurface().Points.CountU * 3, SurfList[i].ToNurbsSurface().Points.CountV * 3);
                        NewSurfaceList.Add(RebuiltSrf);
                    }
                    else
                    {
                        NurbsSurface DupeSrf = SurfList[i].ToNurbsSurface();
                        NewSurfaceList.Add(DupeSrf);
                    }
                }

                //SET SURFACE DOMAINS
                Interval dom = new Interval(0, 1);

                // After this both directions run 0..1 on every surface, so the WList and VList
                // values are passed straight to PointAt below as fractions of each surface's
                // domain.
                for (int i = 0; i < NewSurfaceList.Count; i++)
                {
                    NewSurfaceList[i].SetDomain(0, dom);
                    NewSurfaceList[i].SetDomain(1, dom);
                }
                #endregion

                #region curve collection setup

                // Maps Interpolation 1, 2 and 3 to indices 0, 1 and 2 of this list: Chord,
                // ChordSquareRoot and Uniform.
                List<CurveKnotStyle> KnotTypes = new List<CurveKnotStyle>();

                CurveKnotStyle KnotChord = CurveKnotStyle.Chord;
                CurveKnotStyle KnotSqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle KnotUni = CurveKnotStyle.Uniform;

                KnotTypes.Add(KnotChord);
                KnotTypes.Add(KnotSqrt);
                KnotTypes.Add(KnotUni);

                #endregion

                //down uper
                #region
                List<Point3d> CageDownMidFront = new List<Point3d>();

                // First corner pass, offsets (0, 0, 0): for each cell at WList index i and VList
                // index j, a curve through the stack is built and sampled at UList index k. Points
                // are added with i outermost, j next and k innermost, and all eight passes keep
                // this same order so one index means the same cell in every list.
                for (int i = 0; i < WList.Count - 1; i++)
                {
                    for (int j = 0; j < VList.Count - 1; j++)
                    {

                        // PointAts gets one point per surface, in SurfList order, all at the same
                        // surface parameters.
                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            // The surfaces share unit domains, so the same parameter pair picks
                            // the corresponding place on each surface even when they differ in
                            // size.
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        // The curve depends only on i and j, so every k in the inner loop samples
                        // the same curve.
                        Curve DynamicCurve;

                       

                        // Interpolation 0 gives a degree 1 curve with straight spans between
                        // consecutive surface points; 1 to 3 give a degree 3 curve with the
                        // matching knot style, for example 2 uses KnotTypes[1], ChordSquareRoot.
                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }
                            
                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            // Finds the curve parameter nearest each surface point, so the split
                            // below cuts the curve where it meets each surface.
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        

                        // The indexing below treats piece n as the span from surface n to surface
                        // n + 1, so at most surface count - 1 pieces are ever read.
                        Curve[] WSplits = DynamicCurve.Split(Params);

                        
                        // The range k from 0 to count - 2 takes the lower end of each UList
                        // interval, giving this pass offset 0 in the through-surfaces direction.
                        for (int k = 0; k < UList.Count - 1; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            // Converts a position in whole-surface units into a piece index and a
                            // fraction along it. With 3 surfaces: 0.25 gives piece 0 at 0.25, 1.0
                            // gives piece 1 at 0 (the same point as the end of piece 0), 2.0 or
                            // more gives piece 1 at 1, and anything at or below 0 gives piece 0 at
                            // 0.
                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            // Each piece's domain is reset to 0..1 before it is sampled.
                            WSplits[SplitIndex].Domain = SplitDom;

                            // The fraction is measured by arc length, so 0.5 is the midpoint of
                            // the piece by length even where the curve's parameterization is
                            // uneven.
                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageDownMidFront.Add(PointForTBox);
                        }
                    }
                }

                #endregion

                //down lower
                #region
                List<Point3d> CageDownMidBack = new List<Point3d>();

                // Second corner pass, offsets (0, +1, 0): j runs from 1 to the last VList index,
                // so each cell uses the far end of its VList interval and the near ends of the
                // other two.
                for (int i = 0; i < WList.Count - 1; i++)
                {
                    // Starting j at 1 and ending at the count keeps the same number of j steps as
                    // the first pass, so the list lengths and the cell order match.
                    for (int j = 1; j < VList.Count; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        
                        Curve[] WSplits = DynamicCurve.Split(Params);

                        // As in the first pass, the lower end of each UList interval is used here.
                        for (int k = 0; k < UList.Count - 1; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageDownMidBack.Add(PointForTBox);
                        }

                    }
                }
                #endregion


                //up lower
                #region
                List<Point3d> CageUpMidBack = new List<Point3d>();

                // Third corner pass, offsets (+1, +1, 0): both i and j start at 1, taking the far
                // ends of the WList and VList intervals with the near end of the UList interval.
                for (int i = 1; i < WList.Count; i++)
                {
                    for (int j = 1; j < VList.Count; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        for (int k = 0; k < UList.Count - 1; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            // Positions outside 0..(surface count - 1) clamp to the start of the
                            // first piece or the end of the last, so cells there flatten onto the
                            // first or last surface.
                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageUpMidBack.Add(PointForTBox);
                        }
                    }
                }
                #endregion

                //up upper
                #region
                List<Point3d> CageUpMidFront = new List<Point3d>();

                // Fourth corner pass, offsets (+1, 0, 0): the far end of the WList interval with
                // the near ends of the other two.
                for (int i = 1; i < WList.Count; i++)
                {
                    for (int j = 0; j < VList.Count - 1; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        for (int k = 0; k < UList.Count - 1; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }
                            
                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageUpMidFront.Add(PointForTBox);
                        }
                    }
                }
                #endregion


                //front right
                #region
                List<Point3d> CageFrontMidRight = new List<Point3d>();

                // Fifth corner pass, offsets (0, 0, +1): the same curves as the first pass, but
                // the inner loop below reads the far end of each UList interval.
                for (int i = 0; i < WList.Count - 1; i++)
                {
                    for (int j = 0; j < VList.Count - 1; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        // Starting k at 1 selects the upper bound of each UList interval, moving
                        // this corner one step further through the surface stack than the first
                        // four passes.
                        for (int k = 1; k < UList.Count; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageFrontMidRight.Add(PointForTBox);
                        }
                    }
                }
                #endregion

                //front left
                #region
                List<Point3d> CageFrontMidLeft = new List<Point3d>();

                // Sixth corner pass, offsets (0, +1, +1): far ends of the VList and UList
                // intervals, near end of the WList interval.
                for (int i = 0; i < WList.Count - 1; i++)
                {
                    for (int j = 1; j < VList.Count; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        for (int k = 1; k < UList.Count; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageFrontMidLeft.Add(PointForTBox);
                        }
                    }
                }
                #endregion

                //back right 
                #region
                List<Point3d> CageBackMidRight = new List<Point3d>();

                // Seventh corner pass, offsets (+1, +1, +1): far ends of all three intervals, the
                // corner diagonally opposite the first pass.
                for (int i = 1; i < WList.Count; i++)
                {
                    for (int j = 1; j < VList.Count; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        for (int k = 1; k < UList.Count; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageBackMidRight.Add(PointForTBox);

                        }
                    }
                }
                #endregion

                //back front
                #region
                List<Point3d> CageBackMidFront = new List<Point3d>();

                // Eighth corner pass, offsets (+1, 0, +1): far ends of the WList and UList
                // intervals, near end of the VList interval.
                for (int i = 1; i < WList.Count; i++)
                {
                    for (int j = 0; j < VList.Count - 1; j++)
                    {

                        List<Point3d> PointAts = new List<Point3d>();

                        for (int m = 0; m < NewSurfaceList.Count; m++)
                        { 
                            Point3d point = NewSurfaceList[m].PointAt(WList[i], VList[j]); 
                            PointAts.Add(point); 
                        }

                        Curve DynamicCurve;

                        if (Interpolation == 0)
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 1); }

                        else
                        { DynamicCurve = Curve.CreateInterpolatedCurve(PointAts, 3, KnotTypes[Interpolation - 1]); }

                        //curve points are offset from endpoints since splits are closest, not at
                        List<double> Params = new List<double>();

                        for (int k = 0; k < PointAts.Count; k++)
                        {
                            double depar = 0;
                            DynamicCurve.ClosestPoint(PointAts[k], out depar);
                            Params.Add(depar);
                        }
                        

                        Curve[] WSplits = DynamicCurve.Split(Params);

                        for (int k = 1; k < UList.Count; k++)
                        {

                            int SplitIndex = 0;
                            double NormalLength = 0;

                            if (UList[k] <= 0)
                            { SplitIndex = 0; NormalLength = 0; }
                            else if (UList[k] >= SurfList.Count - 1)
                            { SplitIndex = SurfList.Count - 2; NormalLength = 1; }
                            else
                            { SplitIndex = (int)Math.Floor(UList[k]); NormalLength = UList[k] % 1; }

                            Interval SplitDom = new Interval(0, 1);
                            WSplits[SplitIndex].Domain = SplitDom;

                            Point3d PointForTBox = WSplits[SplitIndex].PointAtNormalizedLength(NormalLength);

                            CageBackMidFront.Add(PointForTBox);
                        }
                    }
                }
                #endregion

                //make boxes
                #region
                List<GH_TwistedBox> FinalBoxes = new List<GH_TwistedBox>();

                // BoxCount is a double, so i is compared as a double, but its value equals the
                // length of each corner list.
                for (int i = 0; i < BoxCount; i++)
                {
                    // Points go in with offsets (i, j, k) in this order: (0,0,0), (1,0,0),
                    // (1,1,0), (0,1,0), then (0,0,1), (1,0,1), (1,1,1), (0,1,1), so the first four
                    // share the lower UList value and the last four the upper, each going round
                    // its face in the same direction.
                    List<Point3d> TempPts = new List<Point3d>();
                    TempPts.Add(CageDownMidFront[i]);
                    TempPts.Add(CageUpMidFront[i]);
                    TempPts.Add(CageUpMidBack[i]);
                    TempPts.Add(CageDownMidBack[i]);
                    TempPts.Add(CageFrontMidRight[i]);
                    TempPts.Add(CageBackMidFront[i]);
                    TempPts.Add(CageBackMidRight[i]);
                    TempPts.Add(CageFrontMidLeft[i]);
                    // The GH_TwistedBox constructor receives the eight corners in the order built
                    // above; changing that order changes which point takes which role in the box.
                    GH_TwistedBox TempTBox = new GH_TwistedBox(TempPts);
                    FinalBoxes.Add(TempTBox);
                }

                // Boxes come out as one flat list ordered by WList index, then VList index, then
                // UList index, the same order as the corner lists.
                DA.SetDataList(0, FinalBoxes);
                #endregion
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returns the bitmap stored in the project resources as the component icon.
                return Braravel.Properties.Resources.PfTBoxThruSrfsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to recognise the component in saved definitions, so
            // changing it stops existing files from finding it.
            get { return new Guid("96224659-36ac-4d6c-8704-620fc64e194c"); }
        }
        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar while definitions that already
        /// contain it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden  ;
    }
}
