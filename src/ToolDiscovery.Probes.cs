using System;
using System.Collections;
using System.Collections.Generic;

// The rest of ToolDiscovery (src/ToolDiscovery.cs, ToolDiscovery.ProbeEnumerator.cs): the probe
// catalogs and the enumerator plumbing around ProbeEnumerator.MoveNext.
static partial class ToolDiscovery
{
	static partial class ProbeSet
	{
		public static partial class ProbeCatalog
		{
			public static IEnumerable<IInstallRoot> EnumerateLinuxProbes() => new ProbeEnumerator(-2);

			internal sealed partial class ProbeEnumerator
			{
				int state;
				readonly int threadId;
				IInstallRoot current;

				IInstallRoot IEnumerator<IInstallRoot>.Current => current;

				object IEnumerator.Current => current;

				void IEnumerator.Reset() => throw new NotSupportedException();

				void IDisposable.Dispose()
				{
				}

				/// <summary>
				/// The first enumeration on the creating thread uses this object; any other gets a
				/// fresh one.
				/// </summary>
				IEnumerator<IInstallRoot> IEnumerable<IInstallRoot>.GetEnumerator()
				{
					if (state == -2 && threadId == Environment.CurrentManagedThreadId)
					{
						state = 0;
						return this;
					}
					return new ProbeEnumerator(0);
				}

				IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<IInstallRoot>)this).GetEnumerator();
			}
		}

		public static class OsxProbeCatalog
		{
			public static IEnumerable<IInstallRoot> EnumerateOsxProbes() => new ProbeCatalog.ProbeEnumerator(-2);
		}
	}
}
