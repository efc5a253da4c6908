/*
 * Module with MEF-imported AssemblyHost, ILicenseWriter and bgl fields, plus one static
 * composable-part predicate shared by all instances.
 */
using System;
using System.ComponentModel.Composition;

internal sealed class ResourceProvider : ModuleBase
{
	[Import]
	private AssemblyHost pathProvider;

	[Import]
	private ILicenseWriter engine;

	[Import]
	private bgl logger;

	private static class Filters
	{
		public static Func<ComposablePart, bool> predicate;
	}
}
