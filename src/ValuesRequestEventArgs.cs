using System;

/// <summary>
/// The request that a <see cref="ValuesProvider"/> answers with candidate values.
/// </summary>
sealed class ValuesRequestEventArgs : EventArgs
{
}
