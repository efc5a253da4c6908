using System;

namespace Talrono.FX.Threading
{
	/// <summary>
	/// Makes an <see cref="EvaluateOnce{T}"/> with its type taken from the factory.
	/// </summary>
	public static class EvaluateOnce
	{
		public static EvaluateOnce<T> Create<T>(Func<T> factory)
		{
			return new EvaluateOnce<T>(factory);
		}
	}
}
