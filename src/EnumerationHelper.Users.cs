using System.Collections.Generic;
using Microsoft.Win32;

// The rest of EnumerationHelper (src/EnumerationHelper.cs): the registry roots of the
// users.
static partial class EnumerationHelper
{
	/// <summary>
	/// With <see cref="ItemSource.Users"/>, the writable root of each user loaded under HKEY_USERS;
	/// the caller disposes them.
	/// </summary>
	public static IEnumerable<RegistryKey> EnumerateKeys(ItemSource source)
	{
		if ((source & ItemSource.Users) == 0)
			yield break;

		foreach (var name in Registry.Users.GetSubKeyNames())
		{
			var key = Registry.Users.OpenSubKey(name, true);
			if (key != null)
				yield return key;
		}
	}
}
