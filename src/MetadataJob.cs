using System;
using System.IO;

/// <summary>
/// The <c>metadata</c> job: opens an assembly with <see cref="PeMetadataReader"/> and writes its
/// name and version, the assemblies it references, and its types with their fields and methods.
/// </summary>
static class MetadataJob
{
    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length != 1)
            throw new ArgumentException("metadata: give the path of one assembly.");

        using (var reader = new PeMetadataReader(arguments[0]))
        {
            foreach (Box assembly in reader.GetAssemblies())
                output.WriteLine("assembly " + reader.ReadStringFromHeap(assembly.Flags) + " " + new Version(assembly.Top, assembly.Right, assembly.Bottom, assembly.Padding));
            foreach (Grid reference in reader.GetAssemblyRefs())
                output.WriteLine("reference " + reader.ReadStringFromHeap(reference.Padding) + " " + new Version(reference.Width, reference.Height, reference.Depth, reference.Stride));

            RenderState[] types = reader.GetTypeDefs();
            Texture[] fields = reader.GetFields();
            Node[] methods = reader.GetMethods();
            for (int i = 0; i < types.Length; i++)
            {
                RenderState type = types[i];
                output.WriteLine("type " + (type.Name.Length == 0 ? type.Path : type.Name + "." + type.Path));
                // A type's fields and methods run from its own first row (1-based) to the next type's.
                int fieldEnd = i + 1 < types.Length ? types[i + 1].Flags : fields.Length + 1;
                for (int field = type.Flags; field < fieldEnd; field++)
                    output.WriteLine("  field " + reader.ReadStringFromHeap(fields[field - 1].Height));
                int methodEnd = i + 1 < types.Length ? types[i + 1].Count : methods.Length + 1;
                for (int method = type.Count; method < methodEnd; method++)
                    output.WriteLine("  method " + reader.ReadStringFromHeap(methods[method - 1].Mode));
            }
        }
        return 0;
    }
}
