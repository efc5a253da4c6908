using System;

/// <summary>
/// A setup tool that RuntimeInstaller runs failed to start or reported a failure.
/// </summary>
sealed class InstallException : Exception
{
	public InstallException(string? message) : base(message)
	{
	}

	public InstallException(string? message, Exception? innerException) : base(message, innerException)
	{
	}
}
