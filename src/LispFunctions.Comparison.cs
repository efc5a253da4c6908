using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Talrono.FX.Scripting.Lisp;

static partial class LispFunctions
{
	/// <summary>
	/// How CheckArgumentCount compares a count with the expected one.
	/// </summary>
	public enum ArityMode
	{
		Exactly,
		AtLeast
	}

	/// <summary>
	/// Fills a quasiquote template at run time: the compiled unquoted parts are evaluated, the
	/// spliced ones spread into their list, and a nested quasiquote keeps its form.
	/// </summary>
	public static object FillQuasiquote(object template, LispEnvironment e)
	{
		var list = template as IEnumerable<object>;
		if (list == null)
			return template;

		var items = list.ToList();
		if (items.Count == 2)
		{
			if (items[0] == ReservedSymbols.ReservedSymbol3)
			{
				if (items[1] is Expression unquoted)
					return LispEvaluator.EvaluateValue(unquoted, e);
				return new List<object> { Symbol.Intern(ReservedNames.Unquote), FillQuasiquote(items[1], e) };
			}

			if (items[0] == ReservedSymbols.ReservedSymbol2)
				return new List<object> { Symbol.Intern(ReservedNames.Quasiquote), FillQuasiquote(items[1], e) };
		}

		var result = new List<object>();
		foreach (object item in items)
		{
			var splice = item as object[];
			if (splice != null && splice.Length == 2 && splice[0] == ReservedSymbols.ReservedSymbol4)
				result.AddRange(LispConvert.ToSequence(LispEvaluator.EvaluateValue(splice[1], e)));
			else
				result.Add(FillQuasiquote(item, e));
		}

		return result;
	}

	/// <summary>
	/// Evaluates its argument, a form given as data, once more.
	/// </summary>
	public static object Evaluate(object[] args, LispEnvironment lispEnvironment)
	{
		CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
		return LispEvaluator.EvaluateValue(args[0], lispEnvironment);
	}

	public static object LessThan(object[] args) => Compare(args, c => c < 0);

	public static object LessThanOrEqual(object[] args) => Compare(args, c => c <= 0);

	public static object GreaterThan(object[] args) => Compare(args, c => c > 0);

	public static object GreaterThanOrEqual(object[] args) => Compare(args, c => c >= 0);

	public static object NumericallyEqual(object[] args) => Compare(args, c => c == 0);

	/// <summary>
	/// True when each number stands in the relation to the next one, e.g. (< 1 2 3).
	/// </summary>
	static object Compare(object[] args, Func<int, bool> relation)
	{
		CheckArgumentCount(args.Length, ArityMode.AtLeast, 1);

		var numbers = args.Select(LispConvert.ToDouble).ToList();
		for (int i = 1; i < numbers.Count; i++)
		{
			if (!relation(numbers[i - 1].CompareTo(numbers[i])))
				return false;
		}
		return true;
	}
}
