using System;

/// <summary>
/// The event of an IChangeNotifier.
/// </summary>
internal sealed class ChangeEventArgs : EventArgs
{
}
