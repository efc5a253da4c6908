using System;
using System.Collections.Generic;
using System.Threading;

namespace Talrono.FX
{
	/// <summary>
	/// Tells exceptions that steer the flow of a program (a thread abort or interrupt, a
	/// cancellation) from those that report a failure.
	/// </summary>
	public static class ExceptionExtensions
	{
		public static bool IsControlFlowException(this Exception exception)
		{
			if (exception is null)
				throw new ArgumentNullException(nameof(exception));

			return
				exception is ThreadAbortException ||
				exception is ThreadInterruptedException ||
				exception is OperationCanceledException;
		}

		public static void RethrowControlFlowException(this Exception exception)
		{
			if (exception.IsControlFlowException())
				throw exception;
		}

		/// <summary>
		/// The exception itself, then its inner exceptions, innermost last.
		/// </summary>
		public static IEnumerable<Exception> SelfAndInnerExceptions(this Exception exception)
		{
			for (var i = exception; i != null; i = i.InnerException)
				yield return i;
		}

		/// <summary>
		/// The inner exceptions of the exception, from the outermost to the innermost; the exception
		/// itself is not among them.
		/// </summary>
		public static IEnumerable<Exception> InnerExceptions(this Exception exception)
		{
			for (var i = exception.InnerException; i != null; i = i.InnerException)
				yield return i;
		}
	}
}
