using System;

namespace Talrono.FX.ComponentModel
{
	/// <summary>
	/// Base for a class that frees its resources once, on <see cref="Dispose()"/>.
	/// </summary>
	public abstract class DisposableBase : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
