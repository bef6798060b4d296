/*
 * Supplies the metadata Grasshopper reads to identify and describe this plugin assembly: its name,
 * icon, description, GUID, author details and version.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Braravel.Properties;

namespace Braravel
{
  public class BraravelInfo : GH_AssemblyInfo
  {
    public override string Name => "Braravel";

    public override Bitmap Icon => Resources.PfHelpIcon;

    public override string Description => "Components for Tweens, Blends, Morphs, Averages, Interpolations, & Transformations - essentially Shape Changing.";

    /// <summary>
    /// Each read builds a new Guid, but always from the same fixed string, so the assembly's Id
    /// never changes.
    /// </summary>
    public override Guid Id => new Guid("1c9de8a1-315f-4c56-af06-8f69fee80a7a");

    public override string AuthorName => "Jane Doe";

    public override string AuthorContact => "jane.doe@mail.example";

    public override string Version => "3.0.0.0";
  }
}
