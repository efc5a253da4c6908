using System;

/// <summary>
/// Thrown where an item that must be there (a location, a platform entry) is not found.
/// </summary>
sealed class ItemNotFoundException : Exception
{
	public ItemNotFoundException(string message)
		: base(message)
	{
	}
}
