// The runner: the host's part. It loads Braravel.dll as the host does, lists its components, or
// solves one component with inputs given as text or read from a .3dm file, and bakes its outputs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Braravel.Run
{
    /// <summary>
    /// Static entry point shared by Main and by callers that drive Run or Solve directly. Its state
    /// is global: the lazily loaded component list, and the tolerances that every Solve writes into
    /// Instances and leaves there for later calls. Print and Bake read only the output data that
    /// Solve produced, so Solve must run first.
    /// </summary>
    public static class Runner
    {
        /// <summary>
        /// Printed after the message of every ArgumentException that Run catches.
        /// </summary>
        private const string Usage =
            "usage: Braravel.Run.exe [COMPONENT [--doc IN.3dm] [--bake OUT.3dm] [INPUT=VALUE | INPUT{0;1}=VALUE | INPUT=@NAME | INPUT=vector:X,Y,Z | #INDEX=VALUE ...]]";

        /// <summary>
        /// LoadAssembly runs on first access to Components only. The Lazy is built with a factory
        /// and no mode, so it is thread-safe, and an exception thrown while loading is cached and
        /// rethrown on every later access.
        /// </summary>
        private static readonly Lazy<IList<GH_Component>> components =
            new Lazy<IList<GH_Component>>(() => Instances.ComponentServer.LoadAssembly(Assembly.Load("Braravel")));

        /// <summary>
        /// Every component of Braravel.dll, loaded once through the component server.
        /// </summary>
        public static IList<GH_Component> Components => components.Value;

        /// <summary>
        /// The return value is the process exit code: 0 on success, 1 on a caught
        /// ArgumentException.
        /// </summary>
        public static int Main(string[] args) => Run(args, Console.Out);

        public static int Run(string[] args, TextWriter output)
        {
            // Input text and printed numbers then use '.' as the decimal separator whatever the
            // machine locale. The setting stays on the calling thread after Run returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // With no arguments, the runner lists the components and exits with 0.
            if (args.Length == 0)
            {
                List(output);
                return 0;
            }
            try
            {
                // args[0] is always the component. Flags may appear anywhere after it, and a
                // repeated flag keeps its last path. A trailing "--doc" with no path falls through
                // to inputs, then fails in Solve as "expected INPUT=VALUE", because it has no '='.
                string docPath = null, bakePath = null;
                var inputs = new List<string>();
                for (int i = 1; i < args.Length; i++)
                {
                    if ((args[i] == "--doc" || args[i] == "--bake") && i + 1 < args.Length)
                    {
                        if (args[i] == "--doc") docPath = args[++i]; else bakePath = args[++i];
                    }
                    else inputs.Add(args[i]);
                }
                File3dm doc = null;
                if (docPath != null)
                {
                    // A missing file and a null result from Read both end in the same
                    // ArgumentException.
                    doc = File.Exists(docPath) ? File3dm.Read(docPath) : null;
                    if (doc == null) throw new ArgumentException("cannot read " + docPath);
                }
                var component = Solve(args[0], doc, inputs.ToArray());
                Print(component, output);
                // Baking comes after printing, so the listing is already written if writing the
                // file then fails.
                if (bakePath != null) Bake(component, bakePath, output);
                return 0;
            }
            catch (ArgumentException e)
            {
                // Only ArgumentException becomes exit code 1 with the usage line. Any other
                // exception, such as one from Activator in Solve, escapes Run.
                output.WriteLine("error: " + e.Message);
                output.WriteLine(Usage);
                return 1;
            }
        }

        /// <summary>
        /// Solves a fresh instance of COMPONENT with inputs "NICK=VALUE" or "NICK{0;1}=VALUE".
        /// Throws ArgumentException when the component is unknown or an input is wrong.
        /// </summary>
        public static GH_Component Solve(string component, params string[] inputs) => Solve(component, null, inputs);

        /// <summary>
        /// The same, with "NICK=@NAME" taking the objects of the document so named, and the document's
        /// tolerances (Rhino's defaults without one).
        /// </summary>
        public static GH_Component Solve(string name, File3dm doc, params string[] inputs)
        {
            // Lookup order: first a shown component whose nickname matches, then a class matching
            // by short or full type name. The second step also reaches hidden components. Within
            // each step the first match in load order wins.
            var found = Components.FirstOrDefault(c => c.NickName == name && c.Exposure != GH_Exposure.hidden)
                ?? Components.FirstOrDefault(c => c.GetType().Name == name || c.GetType().FullName == name)
                ?? throw new ArgumentException("unknown component " + name);
            // Both tolerances are set globally before the instance exists, so components that read
            // them while solving see the document's values. With no document they fall back to
            // 0.001 and one degree in radians.
            Instances.DocumentTolerance = doc?.Settings.ModelAbsoluteTolerance ?? 0.001;
            Instances.DocumentAngleTolerance = doc?.Settings.ModelAngleToleranceRadians ?? Math.PI / 180.0;
            // A new instance is made from the found type, so solving never touches the instance
            // held in Components. This needs a parameterless constructor.
            var component = (GH_Component)Activator.CreateInstance(found.GetType());
            // Counts the next item index for each input name and path. For example, "A=1 A=2" puts
            // 1 at index 0 and 2 at index 1 of branch {0}.
            var counts = new Dictionary<string, int>();
            foreach (string input in inputs)
            {
                int eq = input.IndexOf('=');
                // eq is -1 when there is no '=' and 0 when the name is empty, and both are
                // rejected. Only the first '=' splits, so the value may contain more.
                if (eq < 1) throw new ArgumentException("expected INPUT=VALUE: " + input);
                string nick = input.Substring(0, eq), value = input.Substring(eq + 1);
                // Inputs without a path go to branch {0}.
                var path = new GH_Path(0);
                int brace = nick.IndexOf('{');
                // brace > 0 requires a name before the brace. For example, "P{0;1}=3" gives nick
                // "P" and path {0;1}.
                if (brace > 0)
                {
                    if (!GH_Path.TryParse(nick.Substring(brace), out path)) throw new ArgumentException("bad path in " + input);
                    nick = nick.Substring(0, brace);
                }
                // "#i" names the input by its index, for inputs that share a nickname.
                var param = (nick.StartsWith("#") && int.TryParse(nick.Substring(1), out int at) && at >= 0 && at < component.Params.Input.Count
                        ? component.Params.Input[at] : component.Params.Input.FirstOrDefault(p => p.NickName == nick))
                    ?? throw new ArgumentException($"{component.NickName} has no input {nick}");
                // One argument can add several items: an @NAME that matches three objects appends
                // three consecutive indices.
                foreach (object data in Values(value, doc))
                {
                    // The key joins name and path text, for example "P{0;1}", so each branch of
                    // each input counts separately.
                    string key = nick + path;
                    counts.TryGetValue(key, out int index);
                    counts[key] = index + 1;
                    // AddVolatileData converts the text, point or geometry to the parameter's
                    // type. A false result means it could not convert, and that becomes an
                    // ArgumentException naming the parameter's type.
                    if (!param.AddVolatileData(path, index, data))
                        throw new ArgumentException($"input {nick} ({param.TypeName}) cannot take {value}");
                }
            }
            // Problems during the solve do not throw here. They stay on the component as runtime
            // messages, which Print lists.
            component.ComputeData();
            return component;
        }

        /// <summary>
        /// @NAME: the geometry of every object of the document so named, in file order; vector:X,Y,Z:
        /// that vector, as a wired Vector parameter hands it on; else the text.
        /// </summary>
        private static IEnumerable<object> Values(string value, File3dm doc)
        {
            // For example, "vector:1,2,3" hands "1,2,3" (after the 7-character prefix) to
            // GH_Vector.CastFrom. A failed parse is an ArgumentException.
            if (value.StartsWith("vector:"))
            {
                var vector = new GH_Vector();
                if (!vector.CastFrom(value.Substring(7))) throw new ArgumentException("expected vector:X,Y,Z: " + value);
                return new object[] { vector };
            }
            // Plain text is passed on unchanged, and the parameter converts it when the data is
            // added.
            if (!value.StartsWith("@")) return new object[] { value };
            if (doc == null) throw new ArgumentException(value + " needs --doc IN.3dm");
            // Names match exactly and case-sensitively. A point object is handed on as its Point3d
            // location, and other objects as their geometry.
            var named = doc.Objects.Where(o => o.Attributes.Name == value.Substring(1))
                .Select(o => o.Geometry is Point p ? (object)p.Location : o.Geometry).ToList();
            if (named.Count == 0) throw new ArgumentException("no object named " + value.Substring(1) + " in the document");
            return named;
        }

        private static void List(TextWriter output)
        {
            var server = Instances.ComponentServer;
            // Counts and shown/hidden status come from Components alone, so each library line
            // repeats the same totals.
            int hidden = Components.Count(c => c.Exposure == GH_Exposure.hidden);
            foreach (var library in server.Libraries)
                output.WriteLine($"{library.Name} {library.Version}: {Components.Count} components, {Components.Count - hidden} shown, {hidden} hidden");
            // A null icon prints as "icon x", with both sizes empty.
            foreach (var icon in server.CategoryIcons)
                output.WriteLine($"category {icon.Key}: icon {icon.Value?.Width}x{icon.Value?.Height}");
            foreach (var symbol in server.CategorySymbols)
                output.WriteLine($"category {symbol.Key}: symbol '{symbol.Value}'");
            foreach (var c in Components)
            {
                // One row per component, with nickname, name, subcategory, exposure and class
                // name, then its inputs and outputs.
                output.WriteLine($"{c.NickName} | {c.Name} | {c.SubCategory} | {(c.Exposure == GH_Exposure.hidden ? "hidden" : "shown")} | {c.GetType().Name}");
                output.WriteLine("    in:  " + Describe(c.Params.Input));
                output.WriteLine("    out: " + Describe(c.Params.Output));
            }
        }

        /// <summary>
        /// Each parameter prints as, for example, "N Number item optional": nickname, type name,
        /// access, and the word optional only when it applies.
        /// </summary>
        private static string Describe(IEnumerable<IGH_Param> parameters) =>
            string.Join(", ", parameters.Select(p => $"{p.NickName} {p.TypeName} {p.Access}{(p.Optional ? " optional" : "")}"));

        private static void Print(GH_Component component, TextWriter output)
        {
            output.WriteLine($"{component.Name} ({component.NickName})");
            foreach (var message in component.AllRuntimeMessages)
                output.WriteLine($"{message.Key}: {message.Value}");
            foreach (var param in component.Params.Output)
            {
                // DataCount is the total over all branches, and the items follow branch by branch
                // with their index inside the branch.
                var data = param.VolatileData;
                output.WriteLine($"{param.NickName} ({param.Name}): {data.DataCount} items");
                foreach (var path in data.Paths)
                {
                    output.WriteLine("  " + path);
                    // An item that is not goo prints as "<null>", the same as a null item.
                    var branch = data.get_Branch(path);
                    for (int i = 0; i < branch.Count; i++)
                        output.WriteLine($"    {i}: {Show(branch[i] as IGH_Goo)}");
                }
            }
        }

        private static string Show(IGH_Goo goo)
        {
            if (goo == null) return "<null>";
            var geometry = Geometry(goo);
            // Items that are not geometric, points, and geometric items without Rhino geometry
            // print as their own text. Everything else gets its geometry type and bounding box.
            if (!(goo is IGH_GeometricGoo shape) || geometry == null || geometry is Point) return goo.ToString();
            var box = shape.Boundingbox;
            string text = $"{goo} [{geometry.GetType().Name}, box {box.Min} to {box.Max}]";
            // Curves also show their end points, and meshes their vertex and face counts.
            if (geometry is Curve curve) text += $" start {curve.PointAtStart} end {curve.PointAtEnd}";
            if (geometry is Mesh mesh) text += $" {mesh.Vertices.Count} vertices {mesh.Faces.Count} faces";
            return text;
        }

        /// <summary>
        /// The Rhino geometry of a geometric item (null for the others, vectors and planes).
        /// </summary>
        private static GeometryBase Geometry(IGH_Goo goo)
        {
            // Only geometric goo is converted; every other item gives null.
            if (!(goo is IGH_GeometricGoo)) return null;
            // ScriptVariable gives the underlying value. GeometryBase passes through as it is, and
            // value types such as lines, circles, rectangles and boxes become curves or breps that
            // can be measured and baked.
            switch (goo.ScriptVariable())
            {
                case GeometryBase g: return g;
                case Point3d p: return new Point(p);
                case Line l: return new LineCurve(l);
                case Circle c: return new ArcCurve(c);
                case Arc a: return new ArcCurve(a);
                case Polyline pl: return new PolylineCurve(pl);
                case Rectangle3d r: return r.ToNurbsCurve();
                case Box b: return b.ToBrep();
            }
            // Last resort: a cast to any GeometryBase, then to Brep. If both fail, the item gives
            // null and is neither measured nor baked.
            return goo.CastTo(out GeometryBase geometry) ? geometry : goo.CastTo(out Brep brep) ? brep : null;
        }

        private static void Bake(GH_Component component, string path, TextWriter output)
        {
            // Only output items that Geometry turns into Rhino geometry are written. Each object
            // is named by output, path and index, for example "C {0} 2".
            var file = new File3dm();
            foreach (var param in component.Params.Output)
                foreach (var branchPath in param.VolatileData.Paths)
                {
                    var branch = param.VolatileData.get_Branch(branchPath);
                    for (int i = 0; i < branch.Count; i++)
                    {
                        var geometry = branch[i] is IGH_Goo goo ? Geometry(goo) : null;
                        if (geometry != null)
                            file.Objects.Add(geometry, new ObjectAttributes { Name = $"{param.NickName} {branchPath} {i}" });
                    }
                }
            // Version 0 asks File3dm to write its current file version. A failed write exits with
            // 1, after the results have already been printed.
            if (!file.Write(path, 0)) throw new ArgumentException("cannot write " + path);
            output.WriteLine($"baked {file.Objects.Count} objects to {path}");
        }
    }
}
