using System;

namespace Talrono.FX
{
	/// <summary>
	/// Marks a parameter whose type is annotated for nullability while the method still refuses
	/// null at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class NullableAnnotationAttribute : Attribute
	{
	}
}
