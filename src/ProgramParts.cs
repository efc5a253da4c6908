using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

/// <summary>
/// The program's own MEF composition: a container over the parts that the program's assembly
/// exports, so that each [Import] is filled by one of the program's [Export]s. The container is
/// exported as itself too: Master imports a CompositionContainer to compose its pages, and
/// ProjectInfo imports an ICompositionService to compose what it creates.
/// </summary>
static class ProgramParts
{
	public static CompositionContainer CreateContainer()
	{
		var container = new CompositionContainer(new AssemblyCatalog(typeof(ProgramParts).Assembly));
		var batch = new CompositionBatch();
		batch.AddExportedValue(container);
		batch.AddExportedValue<ICompositionService>(container);
		container.Compose(batch);
		return container;
	}
}
