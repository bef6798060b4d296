using System.Collections.Generic;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Braravel.Tests
{
    /// <summary>
    /// Reads what a component solved through the runner gives: an output's items, in path order,
    /// cast as a component downstream would take them, and its messages.
    /// </summary>
    public static class Solved
    {
        public static List<T> Items<T>(this GH_Component component, int output)
        {
            var data = component.Params.Output[output].VolatileData;
            var items = new List<T>();
            foreach (var path in data.Paths)
                foreach (Grasshopper.Kernel.Types.IGH_Goo goo in data.get_Branch(path))
                    items.Add(goo != null && goo.CastTo(out T value) ? value : default);
            return items;
        }

        /// <summary>
        /// A document holding each geometry under its name, for inputs "NICK=@NAME".
        /// </summary>
        public static File3dm Doc(params (string name, GeometryBase geometry)[] objects)
        {
            var doc = new File3dm();
            foreach (var (name, geometry) in objects)
                doc.Objects.Add(geometry, new ObjectAttributes { Name = name });
            return doc;
        }
    }
}
