using System.Threading.Tasks;

namespace Talrono.FX
{
	/// <summary>
	/// Shared empty values.
	/// </summary>
	public static class Empty
	{
		/// <summary>
		/// A task that has already completed.
		/// </summary>
		public static readonly System.Threading.Tasks.Task Task = System.Threading.Tasks.Task.FromResult(0);
	}
}
