// Stand-in for the Grasshopper host's component server, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Holds the category icons and symbols plug-ins register, and loads plug-in assemblies.
    /// </summary>
    public class GH_ComponentServer
    {
        public IDictionary<string, Bitmap> CategoryIcons { get; } = new Dictionary<string, Bitmap>();

        public IDictionary<string, char> CategorySymbols { get; } = new Dictionary<string, char>();

        public List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();

        public void AddCategoryIcon(string category, Bitmap icon)
        {
            CategoryIcons[category] = icon;
        }

        public void AddCategorySymbolName(string category, char symbol)
        {
            CategorySymbols[category] = symbol;
        }

        /// <summary>
        /// Loads a plug-in assembly: reads its GH_AssemblyInfo, runs every GH_AssemblyPriority
        /// (an Abort loads nothing), then creates every public non-abstract GH_Component with its
        /// parameterless constructor, in type-name order. A component whose constructor throws is
        /// left out, with a line on the error stream, as the host skips it with a loading error.
        /// </summary>
        public List<GH_Component> LoadAssembly(Assembly asm)
        {
            List<Type> types = asm.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .OrderBy(t => t.Name, StringComparer.Ordinal)
                .ThenBy(t => t.FullName, StringComparer.Ordinal)
                .ToList();

            foreach (Type t in types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)))
            {
                Libraries.Add((GH_AssemblyInfo)Activator.CreateInstance(t));
            }

            foreach (Type t in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
            {
                GH_AssemblyPriority priority = (GH_AssemblyPriority)Activator.CreateInstance(t);
                if (priority.PriorityLoad() == GH_LoadingInstruction.Abort)
                {
                    return new List<GH_Component>();
                }
            }

            List<GH_Component> components = new List<GH_Component>();
            foreach (Type t in types)
            {
                if (!t.IsVisible || !typeof(GH_Component).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                try
                {
                    components.Add((GH_Component)Activator.CreateInstance(t));
                }
                catch (TargetInvocationException ex)
                {
                    Exception inner = ex.InnerException ?? ex;
                    Console.Error.WriteLine("Could not create " + t.FullName + ": " + inner.Message);
                }
            }
            return components;
        }
    }
}
