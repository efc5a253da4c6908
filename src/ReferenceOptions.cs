using System;

/// <summary>
/// How a <see cref="ProductDescriptor"/>'s path is treated when reports are masked: a path with no
/// option is masked, one marked <see cref="TempSentinel"/> is left as it is.
/// </summary>
[Flags]
enum ReferenceOptions
{
	None = 0,

	TempSentinel = 1,
}
