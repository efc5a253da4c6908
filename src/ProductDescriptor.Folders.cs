using System;

/// <summary>
/// The descriptors that <see cref="LoadFailureAnalysis.WrapException"/> makes: one for a special
/// folder, and one for a path that an exception names.
/// </summary>
sealed partial class ProductDescriptor
{
	public ProductDescriptor(Environment.SpecialFolder folder)
		: this(Environment.GetFolderPath(folder), ReferenceOptions.None)
	{
	}

	/// <param name="tempSentinel">True marks the path to be left unmasked.</param>
	public ProductDescriptor(string name, bool tempSentinel)
		: this(name, tempSentinel ? ReferenceOptions.TempSentinel : ReferenceOptions.None)
	{
	}
}
