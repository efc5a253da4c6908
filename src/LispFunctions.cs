/*
 * Built-in functions for a Lisp interpreter. Symbol definition, assignment and lookup go through a
 * LispEnvironment. Arithmetic stays in Int32 when every argument is Int32 and otherwise falls back
 * to Double, except that integer division goes through Decimal and LispConvert.Simplify. List
 * access treats any IEnumerable<Object> as a list. Output resolves a TextWriter from an argument
 * or from an environment entry and hands it to a LispWriter. Most functions first call
 * CheckArgumentCount or Confirm, so the later positional indexing into args is within range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Talrono.FX;
using Talrono.FX.Linq;
using Talrono.FX.Scripting.Lisp;

static partial class LispFunctions
{
    /// <summary>
    /// The value expression is evaluated in the same environment before it is bound, so the
    /// environment stores the result, not the unevaluated form.
    /// </summary>
    public static void DefineSymbol(String x, Object value, LispEnvironment lispEnvironment)
    {
        value = LispEvaluator.EvaluateValue(value, lispEnvironment);

        lispEnvironment.Define(x, value);
    }

    /// <summary>
    /// The value is evaluated before the reserved-name check, so its side effects happen even when
    /// the assignment is then rejected.
    /// </summary>
    public static void SetSymbol(String x, Object value, LispEnvironment lispEnvironment)
    {
        value = LispEvaluator.EvaluateValue(value, lispEnvironment);

        // The reserved-name check applies only when the environment does not already define x, so
        // a reserved name that is already defined can still be assigned.
        if (!lispEnvironment.Defines(x))
        {
            if (ReservedNames.IsReserved(x))
                throw new LispException(ResourceStrings.GetString(-1465051743));
        }

        lispEnvironment.Set(x, value);
    }

    /// <summary>
    /// A null name is never defined. Reserved names count as defined even when the environment
    /// holds no entry for them.
    /// </summary>
    public static Boolean IsDefined(String x, LispEnvironment lispEnvironment)
    {
        if (x == null)
            return false;

        if (ReservedNames.IsReserved(x))
            return true;

        return lispEnvironment.Contains(x);
    }

    public static Object GetSymbol(String x, LispEnvironment scope)
    {
        Object v;
        if (scope.TryGetValue(x, out v))
            return v;

        // The error message is built from a shared format with the missing name inserted, so
        // failed lookups report which symbol was missing.
        throw new LispException(String.Format(LispFormatting.GetUndefinedSymbolFormat(), x));
    }

    /// <summary>
    /// With no arguments the result is Int32 0. Any non-Int32 argument switches the whole sum to
    /// Double; for example, (1, 2.5) gives 3.5.
    /// </summary>
    public static Object Add(Object[] args)
    {
        if (args.Length == 0)
            return 0;

        if (args.All(o => o is Int32))
            return args.Cast<Int32>().Aggregate((a, b) => a + b);

        return args.Select(LispConvert.ToDouble).Aggregate((a, b) => a + b);
    }

    /// <summary>
    /// A single argument is negated, so (5) gives -5. Otherwise the values fold from the left: (10,
    /// 3, 2) gives 10 - 3 - 2 = 5.
    /// </summary>
    public static Object Subtract(Object[] args)
    {
        if (args.Length == 0)
            return 0;

        if (args.All(o => o is Int32))
        {
            if (args.Length == 1)
                return -(Int32)args[0];

            return args.Cast<Int32>().Aggregate((a, b) => a - b);
        }

        if (args.Length == 1)
            return -LispConvert.ToDouble(args[0]);

        return args.Select(LispConvert.ToDouble).Aggregate((a, b) => a - b);
    }

    /// <summary>
    /// There is no length check because All is true for an empty array, so zero arguments yield
    /// Int32 1. A mixed list such as (2, 0.5) yields Double 1.0.
    /// </summary>
    public static Object Multiply(Object[] args)
    {
        if (args.All(o => o is Int32))
        {
            Int32 r = 1;

            foreach (Int32 n in args)
                r *= n;

            return r;
        }
        else
        {
            Double r = 1;

            foreach (Object n in args)
                r *= LispConvert.ToDouble(n);

            return r;
        }
    }

    public static Object Divide(Object[] args)
    {
        if (args.Length == 0)
            throw new LispException(ResourceStrings.GetString(-1465051582));

        // All-Int32 input is divided as Decimal so that (1, 3) does not truncate to 0. Simplify
        // then decides the returned form. A zero divisor throws DivideByZeroException from
        // Decimal, whereas the Double branch yields infinity or NaN.
        if (args.All(o => o is Int32))
        {
            Decimal r;
            // A single argument is treated as its reciprocal, so (4) gives 0.25.
            if (args.Length == 1)
                r = 1 / Convert.ToDecimal(args.First());
            else
                r = args.Select(Convert.ToDecimal).Aggregate((a, b) => a / b);

            return LispConvert.Simplify(r);
        }
        else
        {
            if (args.Length == 1)
                return 1 / LispConvert.ToDouble(args.First());

            return args.Select(LispConvert.ToDouble).Aggregate((a, b) => a / b);
        }
    }

    /// <summary>
    /// Int32 % keeps the sign of the dividend, so (-7, 3) gives -1.
    /// </summary>
    public static Object Remainder(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 2);

        if (args.All(o => o is Int32))
            return (Int32)args[0] % (Int32)args[1];
        else
            return LispConvert.ToDouble(args[0]) % LispConvert.ToDouble(args[1]);
    }

    /// <summary>
    /// Only args[0] is inspected. Index is the minimum element count the caller needs, and Count()
    /// enumerates the whole sequence to check it. For example, index 2 on a one-element list
    /// throws.
    /// </summary>
    static IEnumerable<Object> SequenceArg(Object[] args, Int32 index)
    {
        var sequence = args[0] as IEnumerable<Object>;
        if (sequence == null || sequence.Count() < index)
            throw new LispException(ResourceStrings.GetString(-1465051549));

        return sequence;
    }

    /// <summary>
    /// A null cdr builds a one-element list. A ChainedList cdr becomes the shared tail of the new
    /// node.
    /// </summary>
    public static Object Cons(Object car, Object cdr)
    {
        if (cdr == null)
        {
            return new ChainedList(car);
        }
        else
        {
            var c = cdr as ChainedList;
            if (c != null)
            {
                return new ChainedList(car, c);
            }

            var e = cdr as IEnumerable<Object>;
            if (e != null)
            {
                // Other sequences are prepended lazily with Concat, so the result is not a
                // ChainedList.
                return new Object[] { car }.Concat(e);
            }

            // An atom cdr produces a two-element list (car cdr).
            return new ChainedList(car, new ChainedList(cdr));
        }
    }

    /// <summary>
    /// SequenceArg guarantees at least top elements, and then Skip drops them lazily. For example,
    /// RestOfRest on (a b c) gives (c).
    /// </summary>
    static Object CoreCXR(Object[] args, Int32 top)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return SequenceArg(args, top).Skip(top);
    }

    public static Object Rest(Object[] args) => CoreCXR(args, 1);
    public static Object RestOfRest(Object[] args) => CoreCXR(args, 2);
    public static Object RestOfRestOfRest(Object[] args) => CoreCXR(args, 3);
    public static Object RestOfRestOfRestOfRest(Object[] args) => CoreCXR(args, 4);

    public static Object First(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return SequenceArg(args, 1).First();
    }

    /// <summary>
    /// The inner result is wrapped in a one-element array because First reads its list from
    /// args[0].
    /// </summary>
    public static Object FirstOfFirst(Object[] args) => First(new Object[] { First(args) });

    public static Object FirstOfFirstOfFirst(Object[] args) => First(new Object[] { FirstOfFirst(args) });

    public static Object FirstOfFirstOfFirstOfFirst(Object[] args) => First(new Object[] { FirstOfFirstOfFirst(args) });

    /// <summary>
    /// Zero arguments give true. Otherwise the first falsy argument stops the scan with false; if
    /// none is falsy, the last argument itself is returned, so (1 2 3) gives 3.
    /// </summary>
    public static Object And(Object[] args)
    {
        if (args.Length == 0)
            return true;

        foreach (Object n in args)
        {
            if (!LispConvert.ToBoolean(n))
                return false;
        }

        return args.Last();
    }

    /// <summary>
    /// Returns the first truthy argument. If none is truthy, it returns the last argument, which is
    /// falsy, or false when there are no arguments.
    /// </summary>
    public static Object Or(Object[] args)
    {
        if (args.Length == 0)
            return false;

        foreach (Object n in args)
        {
            if (LispConvert.ToBoolean(n))
                return n;
        }

        return args.Last();
    }

    public static Object Not(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);

        return !LispConvert.ToBoolean(args.First());
    }

    public static String ConcatenateStrings(Object[] args)
    {
        if (args.Length == 0)
            return String.Empty;
        
        var r = new StringBuilder();
        foreach (var i in args)
        {
            // The as-cast makes a null argument fail the same way as a non-string argument.
            var s = i as String;
            if (s == null)
                throw new LispException(ResourceStrings.GetString(-1465051631));
            r.Append(s);
        }
        return r.ToString();
    }

    /// <summary>
    /// Exactly and AtLeast are the only modes checked. Any other mode accepts every count.
    /// </summary>
    public static void CheckArgumentCount(Int32 count, ArityMode type, Int32 expected)
    {
        switch (type)
        {
            case ArityMode.Exactly:
                if (count != expected)
                    throw new LispException(String.Format(ResourceStrings.GetString(-1465051587), expected, count));
                break;
            case ArityMode.AtLeast:
                if (count < expected)
                    throw new LispException(String.Format(ResourceStrings.GetString(-1465051452), expected, count));
                break;
            default: break;
        }
    }

    /// <summary>
    /// Both bounds are inclusive, so Confirm(n, 1, 2) accepts 1 and 2.
    /// </summary>
    static void Confirm(Int32 count, Int32 min, Int32 max)
    {
        if (count < min || count > max)
            throw new LispException(String.Format(ResourceStrings.GetString(-1465051518), min, max, count));
    }

    public static Object IsEqual(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 2);

        return DeepEquals(args[0], args[1]);
    }

    /// <summary>
    /// Two sequences are compared element by element through SequenceEqualityComparer, which calls
    /// back into DeepEquals, so nested lists compare structurally. If that comparison fails,
    /// a.Equals still gets a chance.
    /// </summary>
    internal static Boolean DeepEquals(Object a, Object b)
    {
        if (a == b)
            return true;
        if (a == null || b == null)
            return false;

        var le1 = a as IEnumerable<Object>;
        var le2 = b as IEnumerable<Object>;
        if (le1 != null && le2 != null && le1.SequenceEqual(le2, SequenceEqualityComparer.Instance))
            return true;

        if (a.Equals(b))
            return true;

        return false;
    }

    /// <summary>
    /// The counter lives in the environment under a fixed key and starts at 1 on the first call.
    /// Each call writes the incremented value back, so repeated calls yield distinct suffixes.
    /// </summary>
    public static Object GenerateSymbol(Object[] args, LispEnvironment lispEnvironment)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 0);

        var k = lispEnvironment[ResourceStrings.GetString(-1465051267)] as Int32?;
        k = (k ?? 0) + 1;
        lispEnvironment[ResourceStrings.GetString(-1465051267)] = k;

        // Invariant formatting keeps the digits of the symbol name independent of the current
        // culture.
        return Symbol.Create(ResourceStrings.GetString(-1465051365) + k.Value.ToString(NumberFormatInfo.InvariantInfo));
    }

    /// <summary>
    /// The forms are evaluated in order and only the last value is kept. An empty sequence returns
    /// null.
    /// </summary>
    public static Object EvaluateAll(IEnumerable<Object> e, LispEnvironment lispEnvironment)
    {
        Object d = null;

        foreach (Object n in e)
            d = LispEvaluator.EvaluateValue(n, lispEnvironment);

        return d;
    }

    // Sin
    public static Object Sine(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return Math.Sin(LispConvert.ToDouble(args[0]));
    }

    // Cos
    public static Object Cosine(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return Math.Cos(LispConvert.ToDouble(args[0]));
    }

    // Tan
    public static Object Tangent(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return Math.Tan(LispConvert.ToDouble(args[0]));
    }

    // ArcTan
    public static Object ArcTangent(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);
        return Math.Atan(LispConvert.ToDouble(args[0]));
    }
   
    /// <summary>
    /// Zero arguments give null and one argument is returned unchanged. More than one throws
    /// NotSupportedException.
    /// </summary>
    public static Object ReturnSingle(Object[] args)
    {
        switch (args.Length)
        {
            case 0: return null;
            case 1: return args[0];
            default: throw new NotSupportedException();
        }
    }

    /// <summary>
    /// All arguments except the last are prepended to the last one, which is converted to a
    /// sequence, and the combined list is evaluated as one form. For example, (f 1 (2 3)) is
    /// evaluated as (f 1 2 3).
    /// </summary>
    public static Object Apply(Object[] args, LispEnvironment lispEnvironment)
    {
        Int32 len = args.Length;
        CheckArgumentCount(len, ArityMode.AtLeast, 2);
        var bindings = args.Take(len - 1);
        var body = LispConvert.ToSequence(args.Last());
        return LispEvaluator.EvaluateValue(bindings.Concat(body).ToList(), lispEnvironment);
    }

    public static Object ReturnNull(Object[] args)
    {
        return null;
    }

    public static Object IsNull(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.Exactly, 1);

        return args[0] == null;
    }

    public static Object RaiseError(Object[] args)
    {
        CheckArgumentCount(args.Length, ArityMode.AtLeast, 1);
        throw new LispException(ConcatenateStrings(args));
    }

    /// <summary>
    /// A null argument falls back to an environment entry. A Delegate is called by evaluating it as
    /// a one-element form, and its result must be a TextWriter. Any other non-null value throws. A
    /// null result tells callers to write nothing.
    /// </summary>
    static TextWriter ResolveOutputArgs(Object streamArg, LispEnvironment lispEnvironment)
    {
        if (streamArg == null)
            streamArg = lispEnvironment[ResourceStrings.GetString(-1465057177)];

        var w = streamArg as TextWriter;
        if (w != null)
            return w;

        var d = streamArg as Delegate;
        if (d != null)
            return (TextWriter)LispEvaluator.EvaluateValue(new[] { d }, lispEnvironment);

        if (streamArg != null)
            throw new LispException(String.Format(ResourceStrings.GetString(-1465051351), typeof(TextWriter).FullName));

        return null;
    }

    public static Object WriteNewline(Object[] args, LispEnvironment lispEnvironment)
    {
        Confirm(args.Length, 0, 1);
        var tw = ResolveOutputArgs(args.ElementAtOrDefault(0), lispEnvironment);
        if (tw != null)
            tw.WriteLine();

        return null;
    }

    /// <summary>
    /// Quote mode is always off. Mode true turns off string escaping, which is how the Print
    /// functions differ from the Write functions. The writer is returned so that the line variants
    /// can append a newline only when output was resolved.
    /// </summary>
    static TextWriter WriteCore(Object[] args, LispEnvironment lispEnvironment, Boolean mode)
    {
        Confirm(args.Length, 1, 2);

        var tw = ResolveOutputArgs(args.ElementAtOrDefault(1), lispEnvironment);
        if (tw != null)
        {
            var value = args[0];
            var writer = new LispWriter();
            writer.SetQuoteMode(false);
            writer.SetEscapeStrings(!mode);
            writer.SetOutput(tw);
            writer.Write2(value);
        }

        return tw;
    }

    public static Object WriteValue(Object[] args, LispEnvironment lispEnvironment)
    {
        WriteCore(args, lispEnvironment, false);

        return null;
    }

    public static Object WriteValueLine(Object[] args, LispEnvironment lispEnvironment)
    {
        var tw = WriteCore(args, lispEnvironment, false);
        if (tw != null)
            tw.WriteLine();

        return null;
    }

    public static Object PrintValue(Object[] args, LispEnvironment lispEnvironment)
    {
        WriteCore(args, lispEnvironment, true);

        return null;
    }

    public static Object PrintValueLine(Object[] args, LispEnvironment lispEnvironment)
    {
        WriteCore(args, lispEnvironment, true)?.WriteLine();

        return null;
    }

    /// <summary>
    /// Anything that is not an IEnumerable&lt;Object&gt;, null included, is not an empty list.
    /// </summary>
    public static Boolean IsEmptyList(Object obj)
    {
        if (obj is IEnumerable<Object> e)
            return !EnumerableExtensions.HasAnyElement(e);
        return false;
    }

    /// <summary>
    /// Null and every sequence, including an empty one, are not atoms here.
    /// </summary>
    public static Boolean IsAtom(Object obj)
    {
        if (obj != null)
            return !(obj is IEnumerable<Object>);

        return false;
    }

    public static Boolean IsNonEmptyList(Object obj)
    {
        if (obj is IEnumerable<Object> e)
            return EnumerableExtensions.HasAnyElement(e);
        return false;
    }

    /// <summary>
    /// A custom test is rejected. Duplicates are found with deep equality, either on the elements
    /// or on key(element), keeping the first occurrence. The result is materialized with ToList.
    /// </summary>
    public static IEnumerable<Object> RemoveDuplicates(IEnumerable<Object> l, Func<Object, Object, Boolean> test = null, [LispOptionalArgument("key")]Func<Object, Object> key = null)
    {
        if (test != null)
            throw new NotSupportedException();

        if (key != null)
            return l.DistinctBy(key, SequenceEqualityComparer.Instance).ToList();

        return l.Distinct(SequenceEqualityComparer.Instance).ToList();
    }

    /// <summary>
    /// Returns the first element whose key equals the key of an earlier element, so (1 2 1) returns
    /// the second 1. With no duplicate, the result is defaultValue() if given, otherwise false.
    /// </summary>
    public static Object FindFirstDuplicate(IEnumerable<Object> l, Func<Object, Object, Boolean> test = null, [LispOptionalArgument("key")]Func<Object, Object> key = null, [LispOptionalArgument("default")] Func<Object> defaultValue = null)
    {
        Object v = default(Object);

        if (test != null)
            throw new NotSupportedException();

        HashSet<Object> c = new HashSet<Object>(SequenceEqualityComparer.Instance);
        foreach (Object nv in l)
        {
            v = nv;
            Object k = key != null ? key(v) : v;
            if (!c.Add(k))
                return nv;
        }

        if (defaultValue != null)
            return defaultValue();

        return false;
    }

    /// <summary>
    /// The hash code must agree with DeepEquals. Sequences are therefore hashed by combining their
    /// element hashes through this same comparer, recursively, null hashes to 0, and other values
    /// use their own GetHashCode.
    /// </summary>
    sealed class SequenceEqualityComparer : IEqualityComparer<Object>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly IEqualityComparer<Object> Instance = new SequenceEqualityComparer();

        public bool Equals(Object a, Object b) => DeepEquals(a, b);

        public Int32 GetHashCode(Object a)
        {
            if (a == null)
                return 0;

            var e = a as IEnumerable<Object>;
            if (e != null)
                return HashCodeEx.SequenceCombine(e, this);

            return a.GetHashCode();
        }
    }
}
