/*
 * Traces the edge loops that pass through one vertex of a quad mesh and outputs them as polylines.
 * SolveInstance stores each vertex's naked status in the naked field and collects the chosen
 * vertex's neighbours. It then calls meshloop once per neighbour to walk straight across the quads
 * in that direction. Finally, deleteSame drops any loop that repeats an earlier one traced the
 * other way round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Mesh._5_Curve
{
    public class MeshLoopEdges : GH_Component
    {
        /// <summary>
        /// Holds the naked status of each vertex, by index; it is refilled on every solve before
        /// meshloop, which reads it, is called.
        /// </summary>
        List<Boolean> naked = new List<bool>();

        public MeshLoopEdges()
            : base("Mesh Loop Edges", "MshLoopEdgs",
                "Extract the egde loop polylines of a quad mesh at a specified mesh vertice index." + System.Environment.NewLine + 
                System.Environment.NewLine +  
                System.Environment.NewLine +
                "-base methods by Alex Sample",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Quad mesh to extract edge loop polylines from", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "i", "Index of the mesh vertice to extract edge loop polylines at", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Loops", "L", "Resulting mesh edge loop polylines", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            int index = 0;
            DA.GetData(1, ref index);

            List<Polyline> looppls = new List<Polyline>();

            // An index outside 0..Count-1 raises an error and nothing is output; with an empty
            // mesh, every index fails here.
            if(index < 0 || index > mesh.Vertices.Count - 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is no mesh vertice at the input index.");
                return;
            }

            naked.Clear();
            naked.AddRange(mesh.GetNakedEdgePointStatus());

            List<int> neis = new List<int>();
            neis.AddRange(mesh.Vertices.GetConnectedVertices(index));
            // Removing the vertex's own index keeps neis in step with the cleaned list that
            // meshloop builds, so position i means the same neighbour in both.
            clean(ref neis, index);


            for (int i = 0; i <= neis.Count - 1; i++)
            {
                looppls.Add(meshloop(mesh, index, i));
            }

            DA.SetDataList(0, deleteSame(looppls));
        }

        /// <summary>
        /// Keeps each polyline except a later one j whose second point equals the second-to-last
        /// point of an earlier i with the same point count, which is how a closed loop walked in
        /// reverse appears. A del value of true means keep.
        /// </summary>
        public List<Polyline> deleteSame(List<Polyline> pl)
        {
            List<Polyline> newPl = new List<Polyline>();
            List<Boolean> del = new List<Boolean>();
            for (int i = 0; i <= pl.Count - 1; i++)
                del.Add(true);

            for (int i = 0; i <= pl.Count - 1; i++)
            {
                for (int j = 0; j <= pl.Count - 1; j++)
                {
                    if (i < j)
                    {
                        Polyline plI = pl[i];
                        Polyline plJ = pl[j];
                        if (plI[plI.Count - 2] == plJ[1] & plI.Count == plJ.Count)
                            del[j] = false;
                    }
                }
            }
            for (int i = 0; i <= pl.Count - 1; i++)
            {
                if (del[i])
                    newPl.Add(pl[i]);
            }

            return newPl;
        }
        /// <summary>
        /// Walks from fI through its n-th neighbour, adding one vertex per pass. It stops when the
        /// walk comes back next to fI (closing with fI), when an interior vertex lacks 4 neighbours
        /// or a naked vertex lacks 3, or after 100 passes. Because status stays false, only these
        /// cases end the walk.
        /// </summary>
        public Polyline meshloop(Mesh msh, int fI, int n)
        {

            Polyline pl = new Polyline();
            List<int> neis = new List<int>(msh.Vertices.GetConnectedVertices(fI));
            clean(ref neis, fI);
            Boolean status = false;
            int counter = 0;
            int pre = fI;
            int act = neis[n];
            pl.Add(msh.Vertices[pre]);
            pl.Add(msh.Vertices[act]);
            while (!status & counter < 100)
            {
                List<int> vNeis = new List<int>(msh.Vertices.GetConnectedVertices(act));
                List<int> pVNeis = new List<int>();
                pVNeis.AddRange(prevVneis(msh, pre, act));
                clean(ref vNeis, act);
                if (vNeis.Contains(fI) & counter > 0 & pl.Count > 2)
                {
                    pl.Add(msh.Vertices[fI]);
                    break;
                }
                if (vNeis.Count != 4 & !naked[act])
                    break;

                if (vNeis.Count != 3 & naked[act])
                    break;

                // Takes the first neighbour of act that is not adjacent to any of pre's other
                // neighbours. On a regular quad grid, that leaves only the vertex straight across.
                // If none qualifies, pre and act stay put and each later pass repeats until
                // counter reaches 100.
                for (int i = 0; i <= vNeis.Count - 1; i++)
                {
                    int vn = vNeis[i];
                    if (!pVNeis.Contains(vn))
                    {
                        pl.Add(msh.Vertices[vn]);
                        pre = act;
                        act = vn;
                        break;
                    }
                }
                counter++;
            }
            return pl;
        }
        /// <summary>
        /// Removes every occurrence of del, walking backwards so that RemoveAt does not skip items;
        /// the return value is always true.
        /// </summary>
        public Boolean clean(ref List<int> neis, int del)
        {
            for (int i = neis.Count - 1; i >= 0; i += -1)
            {
                if (neis[i] == del)
                    neis.RemoveAt(i);
            }
            return true;
        }
        /// <summary>
        /// Gathers the neighbours of each neighbour of ind except omit, duplicates included. This
        /// normally includes ind itself, which stops the walk from stepping back to pre.
        /// </summary>
        public List<int> prevVneis(Mesh msh, int ind, int omit)
        {
            List<int> mVI = new List<int>(msh.Vertices.GetConnectedVertices(ind));
            List<int> pVNeis = new List<int>();
            for (int i = 0; i <= mVI.Count - 1; i++)
            {
                if (mVI[i] != omit)
                    pVNeis.AddRange(msh.Vertices.GetConnectedVertices(mVI[i]));
            }
            return pVNeis;
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfMshEdgLoopsIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        public override Guid ComponentGuid { get { return new Guid("f782993f-59b2-40ba-800f-22c839f328a8"); } }
    }

}
