using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Talrono.FX.Scripting.Lisp;

static partial class LispEvaluator
{
	/// <summary>
	/// Where a name is read: a plain position, or the spread arguments of a call.
	/// </summary>
	enum FunctionArgumentMode
	{
		Default,
		Splat
	}

	/// <summary>
	/// Compiles a list: a special form by its head name, else a call of the head with the other
	/// items as raw argument forms (lambdas evaluate them themselves, Eval does it for the rest).
	/// </summary>
	static Expression EvalListExpression(IEnumerable<object> list, LispEnvironment e)
	{
		if (!list.Any())
			return Expression.Constant(list, typeof(object));

		object head = list.First();
		var rest = list.Skip(1).ToList();

		string name = (head as Symbol)?.GetName();
		if (name == ReservedNames.Quote)
			return EvalSingleExpression(rest);

		if (name == ReservedNames.Quasiquote)
			return EvalQuasiquoteExpression(rest, e);

		if (name == ReservedNames.If)
		{
			if (rest.Count < 2 || rest.Count > 3)
				throw new LispSyntaxException(string.Format(LispFormatting.GetSyntaxErrorFormat(), name));
			return EvalExpression(rest[0], rest[1], rest.ElementAtOrDefault(2), e);
		}

		if (name == ReservedNames.Define || name == ReservedNames.Set)
		{
			if (rest.Count != 2 || !(rest[0] is Symbol target))
				throw new LispSyntaxException(string.Format(LispFormatting.GetSyntaxErrorFormat(), name));
			return EvalSetExpression(target, rest[1], e, name == ReservedNames.Set);
		}

		if (name == ReservedNames.Lambda)
		{
			if (rest.Count < 2 || !(rest[0] is IEnumerable<object> parameters) || !parameters.All(x => x is Symbol))
				throw new LispSyntaxException(string.Format(LispFormatting.GetSyntaxErrorFormat(), name));
			return Expression.Constant(new LispLambda(rest[0], rest.Skip(1).ToList()), typeof(object));
		}

		if (name == ReservedNames.Progn)
			return EvalTarget(rest, e);

		if (name == ReservedNames.Defined)
			return EvalDefinitionsExpression(rest, e);

		return EvalExpression(
			AdaptExpressionResult(EvalExpression(head, e)),
			rest.Select(x => (Expression)Expression.Constant(x, typeof(object))));
	}
}
