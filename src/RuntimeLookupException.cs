using System;

/// <summary>
/// No installation of the runtime was found (ReleaseCatalog).
/// </summary>
sealed class RuntimeLookupException : Exception
{
	public RuntimeLookupException(string? message) : base(message)
	{
	}
}
