// Stand-in for the obfuscator's runtime (Runtime2), which is not in the tree. It decodes nothing:
// the entry handle is the entry point of the running program, and InvokeMethod calls the method
// behind a handle with the given parameters; the method's hidden name is not read.

using System;
using System.Reflection;

sealed class Runtime2
{
	static readonly Runtime2 s_Current = new Runtime2();

	public static Runtime2 Current() => s_Current;

	public static MethodBase GetEntryHandle() =>
		(Assembly.GetEntryAssembly() ?? throw new InvalidOperationException()).EntryPoint ??
		throw new InvalidOperationException();

	public object InvokeMethod(MethodBase handle, string name, object[] parameters)
	{
		try
		{
			return handle.Invoke(null, parameters);
		}
		catch (TargetInvocationException exception) when (exception.InnerException != null)
		{
			throw exception.InnerException;
		}
	}
}
