using System.Collections.Generic;
using System.Linq;
using Talrono.FX.Scripting.Lisp;

abstract partial class LispCallable
{
	/// <summary>
	/// Evaluates the arguments in the caller's scope, then binds them to the parameter symbols in
	/// the body's scope.
	/// </summary>
	void BindArguments(object[] args, LispEnvironment bodyEnv)
	{
		var names = ((IEnumerable<object>)parameters).Cast<Symbol>().ToList();
		LispFunctions.CheckArgumentCount(args.Length, LispFunctions.ArityMode.Exactly, names.Count);

		var values = args.Select(x => LispEvaluator.EvaluateValue(x, bodyEnv.Parent)).ToList();
		for (int i = 0; i < names.Count; i++)
			bodyEnv.Define(names[i].GetName(), values[i]);
	}
}
