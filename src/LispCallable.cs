/*
 * Holds a callable Lisp value as its parameter list and body. It runs that value by opening a
 * child scope of the caller's environment, binding the arguments there and strictly evaluating the
 * body in that scope. Two callables compare by structure. Equals and GetHashCode both go through
 * one recursive comparer, so nested sequences are matched element by element and the two methods
 * stay consistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Talrono.FX;
using Talrono.FX.Scripting.Lisp;

abstract partial class LispCallable : LispValue
{
    object parameters;
    object body;

    public LispCallable(
        object parameters,
        object body)
    {
        this.parameters = parameters;
        this.body = body;
    }

    public object Invoke(
        object[] args,
        LispEnvironment env)
    {
        // Arguments are bound into the fresh scope rather than into env, so that scope has to be
        // created before BindArguments runs.
        var bodyEnv = CreateEnvironment(env);
        BindArguments(args, bodyEnv);

        // Evaluate a list of body instructions.
        return LispEvaluator.EvaluateStrict(body, bodyEnv);
    }

    /// <summary>
    /// Subclasses can override this to choose the scope type; by default the caller's environment
    /// becomes the parent of the new scope.
    /// </summary>
    protected virtual LispEnvironment CreateEnvironment(LispEnvironment parentEnvironment)
    {
        LispEnvironment environment = parentEnvironment;

        return new BooleanEnvironment(environment);
    }

    IEnumerable<object> GetComponents()
    {
        return new[] { parameters, body };
    }

    public override bool Equals(object obj)
    {
        var other = obj as LispCallable;

        if (other == null)
            return false;

        return GetComponents().SequenceEqual(other.GetComponents(), LispCallable.SequenceComparer.Instance);
    }

    public override int GetHashCode()
    {
        return HashCodeEx.SequenceCombine(GetComponents(), LispCallable.SequenceComparer.Instance);
    }

    /// <summary>
    /// Compares components by value. Two distinct List&lt;object&gt; instances each holding "x" are
    /// equal because their elements are compared recursively, and strings are compared ordinally.
    /// Anything else uses its own Equals, so a boxed 1 and a boxed 1.0 differ. Strings need their
    /// own branch because they are not IEnumerable&lt;object&gt;.
    /// </summary>
    sealed class SequenceComparer : System.Collections.Generic.IEqualityComparer<object>
    {
        public static LispCallable.SequenceComparer Instance { get; } = new LispCallable.SequenceComparer();

        public new bool Equals(
            object x,
            object y)
        {
            if (x == y)
                return true;

            if (x == null || y == null)
                return false;

            var xe = x as IEnumerable<object>;
            if (xe != null)
            {
                var ye = y as IEnumerable<object>;
                if (ye != null)
                    return xe.SequenceEqual(ye, this);
            }

            var xh = x as string;
            if (xh != null)
            {
                var yh = y as string;
                if (yh != null)
                    return String.Equals(xh, yh, StringComparison.Ordinal);
            }

            return EqualityComparer<object>.Default.Equals(x, y);
        }

        public int GetHashCode(object x)
        {
            if (x == null)
                return 0;

            var xe = x as IEnumerable<object>;
            if (xe != null)
                return HashCodeEx.SequenceCombine(xe, this);

            var xh = x as string;
            if (xh != null)
                return StringComparer.Ordinal.GetHashCode(xh);

            return EqualityComparer<object>.Default.GetHashCode(x);
        }
    }
}
