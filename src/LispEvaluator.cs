/*
 * Translates Lisp forms into LINQ expression trees and runs them against a LispEnvironment.
 * EvaluateValue is the entry loop: delegates are called, expression trees are compiled through
 * Evaluate and called, and anything else goes through Parse and is retried. The EvalExpression
 * overloads build the trees, and call sites inside them hand target, boxed arguments and
 * environment to Eval, which dispatches on the kind of target when the tree runs. Every tree
 * refers to the one shared EnvironmentParameter. Compiled delegates are cached per environment
 * with a 60-second sliding expiry.
 */
using Talrono.FX;
using Talrono.FX.Linq;
using Talrono.FX.Linq.Expressions;
using Talrono.FX.Runtime.Caching;
using Talrono.FX.Scripting.Lisp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Caching;

static partial class LispEvaluator
{
    #region Cache

    /// <summary>
    /// One shared policy: an entry not read for 60 seconds is evicted, and each read restarts the
    /// window.
    /// </summary>
    static readonly CacheItemPolicy CachePolicy = new CacheItemPolicy
    {
        SlidingExpiration = TimeSpan.FromSeconds(60)
    };

    /// <summary>
    /// Hands the shared policy to ObjectCacheDictionary.GetOrAdd, which takes a factory rather than
    /// a policy instance.
    /// </summary>
    static readonly Func<CacheItemPolicy> CachePolicyFactory = () => CachePolicy;

    /// <summary>
    /// Every generated tree refers to this one parameter, and Evaluate compiles its lambdas over
    /// the same instance, so trees built by different methods can be nested and still bind to the
    /// environment passed at call time; a fresh parameter per tree would be unbound and fail to
    /// compile.
    /// </summary>
    static readonly ParameterExpression EnvironmentParameter = Expression.Parameter(typeof(LispEnvironment));

    #endregion

    #region Eval

    /// <summary>
    /// Parse returns either an expression tree or a compiled delegate, so the loop ends on its
    /// second pass at most; a symbol, for example, is parsed into a tree and run on the next pass.
    /// </summary>
    public static object EvaluateValue(object expression, LispEnvironment e)
    {
        while (true)
        {
            // Delegates are tested first, which covers the compiled result Parse returns when
            // constant folding is on.
            var delegateExpression = expression as Func<LispEnvironment, object>;
            if (delegateExpression != null)
                return delegateExpression(e);

            var linqExpression = expression as Expression;
            if (linqExpression != null)
            {
                var fn = Evaluate(linqExpression, e);
                return fn(e);
            }

            expression = Parse(expression, e);
        }
    }

    public static object EvaluateLenient(object expression, LispEnvironment e)
    {
        return EvalCore(expression, false, e);
    }

    public static object EvaluateStrict(object expression, LispEnvironment e)
    {
        return EvalCore(expression, true, e);
    }

    /// <summary>
    /// A sequence is treated as a body of forms and yields the last form's value, e.g. [a, b, c]
    /// runs a, b and c and returns c's value; a string is IEnumerable&lt;char&gt;, not
    /// IEnumerable&lt;object&gt;, so it goes to EvaluateValue as one expression.
    /// </summary>
    static object EvalCore(object expression, bool strict, LispEnvironment e)
    {
        var sequence = expression as IEnumerable<object>;
        if (sequence != null)
        {
            if (EnumerableExtensions.HasAnyElement(sequence))
                return sequence.Select(x => EvaluateValue(x, e)).ToList().Last();

            // An empty body throws in strict mode and yields null in lenient mode.
            if (strict)
                throw new LispException(ResourceStrings.GetString(-1465056043));

            return null;
        }

        return EvaluateValue(expression, e);
    }

    static bool GetConstantFoldingOption(LispEnvironment e)
    {
        // A missing key or a non-bool value means folding is off.
        return e[ResourceStrings.GetString(-1465056117)] as bool? ?? false;
    }

    static object Parse(object expression, LispEnvironment e)
    {
        var linqExpression = expression as Expression;
        if (linqExpression != null)
            return Evaluate(linqExpression, e);

        // With folding on, the tree is compiled at once so the caller receives a delegate instead
        // of a tree.
        linqExpression = EvalExpression(expression, e);
        if (GetConstantFoldingOption(e))
            return Evaluate(linqExpression, e);

        return linqExpression;
    }

    #endregion

    #region Eval Expression

    static Expression EvalExpression(object expression, LispEnvironment e)
    {
        return EvalExpression(expression, e, FunctionArgumentMode.Default);
    }

    /// <summary>
    /// Order matters: existing trees pass through, primitives, LispValues and delegates become
    /// constants, symbols are looked up by name, and sequences become list forms; any other object
    /// is a syntax error.
    /// </summary>
    static Expression EvalExpression(object expression, LispEnvironment e, FunctionArgumentMode argumentMode)
    {
        {
            var linqExpression = expression as Expression;
            if (linqExpression != null)
                return linqExpression;
        }

        if (LispPrimitives.IsPrimitive(expression))
        {
            return Expression.Constant(expression);
        }

        {
            var symbol = expression as Symbol;
            if (symbol != null)
                return EvalExpression(symbol.GetName(), e, argumentMode);
        }

        {
            var list = expression as IEnumerable<object>;
            if (list != null)
                return EvalListExpression(list, e);
        }

        {
            var value = expression as LispValue;
            if (value != null)
                return Expression.Constant(value);
        }

        {
            var dlg = expression as Delegate;
            if (dlg != null)
                return Expression.Constant(dlg);
        }

        throw new LispSyntaxException(ResourceStrings.GetString(-1465056081));
    }

    /// <summary>
    /// Only unbound names are compared with the three resource-string names, so a binding in the
    /// environment shadows them. The first becomes constant true, the second constant false, and
    /// the third is accepted only in Splat mode (as true). Every other name becomes a GetSymbol
    /// call that reads the value when the tree runs, not now.
    /// </summary>
    static Expression EvalExpression(string s, LispEnvironment e, FunctionArgumentMode argumentMode)
    {
        if (!e.Contains(s))
        {
            if (s == ResourceStrings.GetString(-1465055920))
                return Expression.Constant(true);
            if (s == ResourceStrings.GetString(-1465055929))
                return Expression.Constant(false);
            if (s == ResourceStrings.GetString(-1465055874))
            {
                if (argumentMode == FunctionArgumentMode.Splat)
                    return Expression.Constant(true);
                else
                    throw new LispSyntaxException(string.Format(LispFormatting.GetSyntaxErrorFormat(), ResourceStrings.GetString(-1465055874)));
            }
        }

        var p1 = Expression.Parameter(typeof(string), ResourceStrings.GetString(-1465055885));
        var p2 = Expression.Parameter(typeof(LispEnvironment), ResourceStrings.GetString(-1465055894));
        // The static call is wrapped in an inner lambda and invoked with the constant name and the
        // shared environment parameter.
        return Expression.Invoke(Expression.Lambda<Func<string, LispEnvironment, object>>(
            Expression.Call(null, typeof(LispFunctions).GetMethod("GetSymbol", new[]
            {
                typeof(string),
                typeof(LispEnvironment)
            }), p1, p2), p1, p2), Expression.Constant(s), EnvironmentParameter);
    }

    /// <summary>
    /// Builds a call site that passes the target, the argument values and the environment to Eval
    /// when the tree runs; GetMethod with NonPublic and these exact parameter types selects the
    /// private Eval below.
    /// </summary>
    static Expression EvalExpression(Expression target, IEnumerable<Expression> arguments)
    {
        var args = new Expression[]
        {
            target,
            Expression.NewArrayInit(typeof(object), arguments.Select(x => AdaptExpressionResult(x))),
            EnvironmentParameter
        };

        var p1 = Expression.Parameter(typeof(object), ResourceStrings.GetString(-1465055885));
        var p2 = Expression.Parameter(typeof(object[]), ResourceStrings.GetString(-1465055894));
        var p3 = Expression.Parameter(typeof(LispEnvironment), ResourceStrings.GetString(-1465055863));

        return Expression.Invoke(Expression.Lambda<Func<object, object[], LispEnvironment, object>>(
            Expression.Call(null, typeof(LispEvaluator).GetMethod("Eval", BindingFlags.Static | BindingFlags.NonPublic, null, new[]
            {
                typeof(object),
                typeof(object[]),
                typeof(LispEnvironment),
            }, null), p1, p2, p3), p1, p2, p3),
            args);
    }

    /// <summary>
    /// The condition is normalised to bool: bool stays, an object-typed condition goes through
    /// LispConvert.ToBoolean at run time, a null Symbol constant is false, and any other static
    /// type is fixed to true, e.g. the literal 1 (type int) always takes the consequence.
    /// </summary>
    static Expression EvalExpression(object condition, object consequence, object alternative, LispEnvironment e)
    {
        var condEx = EvalExpression(condition, e);
        if (condEx.Type != typeof(bool))
        {
            if (condEx.Type == typeof(object))
            {
                var p = Expression.Parameter(typeof(object), ResourceStrings.GetString(-1465055885));
                condEx = Expression.Invoke(Expression.Lambda<Func<object, bool>>(
                    Expression.Call(null, typeof(LispConvert).GetMethod("ToBoolean", new[] { typeof(object) }), p), p), condEx);
            }
            else if (condEx.Type == typeof(Symbol) && ((ConstantExpression)condEx).Value == null)
            {
                condEx = Expression.Constant(false);
            }
            else
            {
                condEx = Expression.Constant(true);
            }
        }

        Expression consequenceEx = EvalExpression(consequence, e);
        // Without an alternative the false branch yields null.
        Expression alternativeEx = alternative != null ? EvalExpression(alternative, e) : Expression.Constant(null);

        //
        // Handle inlined IFs
        //

        if (GetConstantFoldingOption(e))
        {
            // Only a compile-time bool constant folds; a ToBoolean call is not a
            // ConstantExpression, so it stays a runtime conditional. A folded branch is returned
            // without boxing.
            var v = (condEx as ConstantExpression)?.Value as bool?;
            if (v.HasValue)
            {
                if (v.Value)
                    return consequenceEx;
                else
                    return alternativeEx;
            }
        }

        // Expression.Condition needs both branches of one type; boxing both to object lets, say,
        // an int consequence pair with a null alternative.
        return Expression.Condition(condEx, AdaptExpressionResult(consequenceEx), AdaptExpressionResult(alternativeEx));
    }

    /// <summary>
    /// Converts every non-object type, reference types included, so the result fits a lambda
    /// returning object.
    /// </summary>
    private static Expression AdaptExpressionResult(Expression expression)
    {
        if (expression.Type != typeof(object))
            expression = Expression.Convert(expression, typeof(object));
        return expression;
    }

    /// <summary>
    /// Unlike AdaptExpressionResult, only value types are converted; reference-typed expressions
    /// keep their static type.
    /// </summary>
    private static Expression BoxValueTypeResult(Expression expression)
    {
        if (expression.Type != typeof(object))
        {
            if (expression.Type.IsValueType)
                expression = Expression.Convert(expression, typeof(object));
        }

        return expression;
    }

    static Expression EvalQuasiquoteExpression(IEnumerable<object> list, LispEnvironment e)
    {
        // The template is expanded now at depth 1; FillQuasiquote fills it with the environment
        // when the tree runs.
        object template = ExpandQuasiquote(1, list.First(), e);

        var p1 = Expression.Parameter(typeof(object), ResourceStrings.GetString(-1465055885));
        var p2 = Expression.Parameter(typeof(LispEnvironment), ResourceStrings.GetString(-1465055894));
        return Expression.Invoke(Expression.Lambda<Func<object, LispEnvironment, object>>(
            Expression.Call(null, typeof(LispFunctions).GetMethod(nameof(LispFunctions.FillQuasiquote), new[]
            {
                typeof(object),
                typeof(LispEnvironment)
            }), p1, p2), p1, p2), Expression.Constant(template, typeof(object)), EnvironmentParameter);
    }

    /// <summary>
    /// Walks a template while tracking nesting depth; an element reached at depth 0 is translated
    /// into an expression tree. A list whose head matches the first name lowers depth and is tagged
    /// ReservedSymbol3, one matching the second name does the same only at depth 1 with
    /// ReservedSymbol4, and one matching the third raises depth with ReservedSymbol2. E.g. at depth
    /// 1 a list headed by the first name has its operand expanded at depth 0, i.e. translated.
    /// </summary>
    static object ExpandQuasiquote(int depth, object expression, LispEnvironment e)
    {
        if (depth == 0)
            return EvalExpression(expression, e);

        var list = expression as IEnumerable<object>;
        if (list != null)
        {
            string name = (list.FirstOrDefault() as Symbol)?.GetName();

            if (name == ResourceStrings.GetString(-1465055817))
                return new object[] { ReservedSymbols.ReservedSymbol3, ExpandQuasiquote(depth - 1, LispFunctions.First(new object[] { LispFunctions.Rest(new object[] { expression }) }), e) };

            if (depth == 1 && name == ResourceStrings.GetString(-1465055831))
                return new object[] { ReservedSymbols.ReservedSymbol4, ExpandQuasiquote(depth - 1, LispFunctions.First(new object[] { LispFunctions.Rest(new object[] { expression }) }), e) };

            if (name == ResourceStrings.GetString(-1465055762))
                return new object[] { ReservedSymbols.ReservedSymbol2, ExpandQuasiquote(depth + 1, LispFunctions.First(new object[] { LispFunctions.Rest(new object[] { expression }) }), e) };

            // ToList performs the expansion now rather than deferring it to each enumeration of
            // the template.
            return list.Select(x => ExpandQuasiquote(depth, x, e)).ToList();
        }

        return expression;
    }

    /// <summary>
    /// Accepts exactly one non-null element and embeds it unevaluated as an object constant; two or
    /// more elements, an empty list or a null element all throw the same error.
    /// </summary>
    static Expression EvalSingleExpression(IEnumerable<object> list)
    {
        if (list.CountIsAtLeast(2))
        {
            throw new LispException(ResourceStrings.GetString(-1465055662));
        }

        var target = list.FirstOrDefault();
        if (target == null)
            throw new LispException(ResourceStrings.GetString(-1465055662));

        return Expression.Constant(target, typeof(object));
    }

    static Expression EvalTarget(IEnumerable<object> list, LispEnvironment e)
    {
        // An empty list yields a null constant; otherwise the list itself is embedded and
        // LispFunctions.EvaluateAll processes it when the tree runs.
        if (!list.Any())
            return Expression.Constant(null);

        var p1 = Expression.Parameter(typeof(IEnumerable<object>), ResourceStrings.GetString(-1465055885));
        var p2 = Expression.Parameter(typeof(LispEnvironment), ResourceStrings.GetString(-1465055894));
        return Expression.Invoke(Expression.Lambda<Func<IEnumerable<object>, LispEnvironment, object>>(
            Expression.Call(null, typeof(LispFunctions).GetMethod("EvaluateAll", new[]
            {
                typeof(IEnumerable<object>),
                typeof(LispEnvironment)
            }), p1, p2), p1, p2), Expression.Constant(list), EnvironmentParameter);
    }

    private static Expression EvalSetExpression(Symbol target, object value, LispEnvironment e, bool assignExisting)
    {
        var name = target.GetName();
        // The closure captures the name, the value as given and the mode; at run time it assigns
        // an existing symbol or defines a new one, and the form yields null.
        Func<LispEnvironment, object> assign = env =>
        {
            if (assignExisting)
                LispFunctions.SetSymbol(name, value, env);
            else
                LispFunctions.DefineSymbol(name, value, env);

            return null;
        };

        // Invoking the closure with the environment parameter lets the environment be chosen at
        // run time.
        return Expression.Invoke(Expression.Constant(assign), EnvironmentParameter);
    }

    static Expression EvalDefinitionsExpression(IEnumerable<object> list, LispEnvironment e)
    {
        // Exactly one argument, which must be a string or a Symbol; the resulting tree has type
        // bool, from IsDefined.
        LispFunctions.CheckArgumentCount(list.Count(), LispFunctions.ArityMode.Exactly, 1);

        string name;
        var target = list.First();
        var target1 = target as string;
        if (target1 != null)
            name = target1;
        else
        {
            var target2 = target as Symbol;
            if (target2 == null)
                throw new LispSyntaxException();

            name = target2.GetName();
        }

        var p1 = Expression.Parameter(typeof(string), ResourceStrings.GetString(-1465055725));
        var p2 = Expression.Parameter(typeof(LispEnvironment), ResourceStrings.GetString(-1465055735));
        return Expression.Invoke(Expression.Lambda<Func<string, LispEnvironment, bool>>(
            Expression.Call(null, typeof(LispFunctions).GetMethod("IsDefined", new[]
            {
                typeof(string),
                typeof(LispEnvironment)
            }), p1, p2), p1, p2), Expression.Constant(name), EnvironmentParameter);
    }

    static IEnumerable<Expression> EvalExpressions(IEnumerable<object> items, LispEnvironment e)
    {
        // Select is deferred, so translation happens only when the result is enumerated and
        // repeats on each enumeration.
        return items.Select(x => EvalExpression(x, e));
    }

    #endregion

    #region Evaluation

    /// <summary>
    /// Runs a call site: a LispLambda receives the arguments unevaluated and its result is
    /// evaluated further, while every other target gets evaluated arguments. Then LispCallable,
    /// known delegate shapes, reflective invocation and expression trees are tried in order;
    /// anything else throws a LispException naming the target.
    /// </summary>
    static object Eval(object target, object[] arguments, LispEnvironment e)
    {
        {
            var lambda = target as LispLambda;
            if (lambda != null)
                return EvaluateValue(lambda.Invoke(arguments, e), e);
        }

        {
            if (arguments.Length > 0)
            {
                // A new array keeps the caller's array unchanged; an empty array is reused as is.
                var a = new object[arguments.Length];
                for (int i = 0; i < a.Length; i++)
                {
                    a[i] = EvaluateValue(arguments[i], e);
                }

                arguments = a;
            }
        }

        {
            var callable = target as LispCallable;
            if (callable != null)
                return callable.Invoke(arguments, e);
        }

        var d = target as Delegate;
        if (d != null)
        {
            {
                var dd = d as Func<object[], object>;
                if (dd != null)
                {
                    // Contravariance lets, say, a Func<object, object> pass the cast above, so the
                    // first parameter's type is checked to be sure the delegate really takes the
                    // array; otherwise it falls through and receives the arguments spread out.
                    if (d.Method?.GetParameters()?[0]?.ParameterType == typeof(object[]))
                        return dd(arguments);
                }
            }

            {
                var dd = d as Func<object[], LispEnvironment, object>;
                if (dd != null)
                {
                    if (d.Method?.GetParameters()?[0]?.ParameterType == typeof(object[]))
                        return dd(arguments, e);
                }
            }

            // Zero-parameter shapes are tried only when there are no arguments.
            if (arguments.Length == 0)
            {
                {
                    var dd = d as Func<object>;
                    if (dd != null)
                        return dd();
                }

                {
                    var dd = d as Func<LispEnvironment, object>;
                    if (dd != null)
                        return dd(e);
                }
            }

            try
            {
                var method = d.Method;
                if (method != null)
                {
                    var ps = method.GetParameters();
                    int parameterCount = ps.Length;
                    int argumentCount = arguments.Length;
                    // With fewer arguments than parameters and defaults on every missing one, the
                    // array is padded with Type.Missing, which MethodInfo.Invoke replaces by the
                    // defaults, e.g. f(a, b = 2) called with x becomes [x, Missing] and b = 2.
                    if (parameterCount > argumentCount)
                    {
                        if (ps.Skip(argumentCount).All(x => x.HasDefaultValue))
                        {
                            Array.Resize(ref arguments, parameterCount);
                            for (int i = argumentCount; i < parameterCount; i++)
                                arguments[i] = Type.Missing;

                            return method.Invoke(d.Target, arguments);
                        }
                    }

                    // Otherwise the counts must match exactly before DynamicInvoke.
                    LispFunctions.CheckArgumentCount(argumentCount, LispFunctions.ArityMode.Exactly, parameterCount);
                }

                return d.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so callers see the exception the invoked method
                // threw.
                throw ex.InnerException;
            }
        }

        var expr = target as Expression;
        if (expr != null)
            return Evaluate(expr, e)(e);

        throw new LispException(string.Format(ResourceStrings.GetString(-1465055681), target));
    }

    static Func<LispEnvironment, object> Evaluate(Expression expression, LispEnvironment e)
    {
        if (expression == null)
            return null;

        // Boxing the body lets it fit Func<LispEnvironment, object> whatever its type.
        expression = AdaptExpressionResult(expression);

        // The lambda defers compilation until fn is called, either directly below or by the cache.
        var fn = Fn.Delegate(() => Expression.Lambda<Func<LispEnvironment, object>>(expression, EnvironmentParameter).Compile());

        // Without a cache for this environment, the tree is compiled on every call.
        var cache = CacheManager.GetCache(e);
        if (cache == null)
            return fn();

        // ExpressionEqualityComparer.Default makes structurally equal trees share one entry, so an
        // identical form built again reuses the compiled delegate.
        return ObjectCacheDictionary.GetOrAdd(cache, expression, fn, CachePolicyFactory,
            ResourceStrings.GetString(-1465056032), ExpressionEqualityComparer.Default);
    }

    #endregion
}
