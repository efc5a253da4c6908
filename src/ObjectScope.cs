using System;
using System.Collections.Generic;

internal sealed class ObjectScope : IDisposable
{
	[ThreadStatic]
	private static HashSet<object> current;

	private bool ownsRoot;

	private HashSet<object> addedItems;

	private HashSet<object> savedCopy;

	private HashSet<object> suspendedSet;

	/// <summary>
	/// The first scope on a thread creates the set and discards it on dispose, whatever its mode.
	/// For nested scopes, default removes only the items it added, Snapshot restores a copy, and
	/// Isolate swaps in an empty set until disposed.
	/// </summary>
	public ObjectScope(CacheMode mode)
	{
		if (current == null)
		{
			current = new HashSet<object>();
			ownsRoot = true;
			return;
		}
		if (mode == default(CacheMode))
		{
			addedItems = new HashSet<object>();
			return;
		}
		if (mode == CacheMode.Snapshot)
		{
			savedCopy = new HashSet<object>(current);
			return;
		}
		if (mode == CacheMode.Isolate)
		{
			suspendedSet = current;
			current = new HashSet<object>();
		}
	}

	public void Dispose()
	{
		if (ownsRoot)
		{
			current = null;
			return;
		}
		if (addedItems != null)
		{
			if (current != null)
			{
				foreach (object item in addedItems)
				{
					current.Remove(item);
				}
			}
		}
		else
		{
			if (savedCopy != null)
			{
				current = savedCopy;
				return;
			}
			if (suspendedSet != null)
			{
				current = suspendedSet;
			}
		}
	}

	public static ObjectScope TryStartRoot()
	{
		if (current == null)
		{
			return new ObjectScope(default(CacheMode));
		}
		return null;
	}

	public bool TryTrack(object item)
	{
		// Requires an active scope on this thread. False means the item is already tracked.
		if (!current.Add(item))
		{
			return false;
		}
		if (addedItems != null)
		{
			addedItems.Add(item);
		}
		return true;
	}
}
