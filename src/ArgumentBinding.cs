/*
 * Binds the tokens matched for one command-line argument to a value of type T. ConvertValue picks
 * a parser from T: booleans, strings, arrays, IList types, or any other scalar through
 * Convert.ChangeType. It writes the result into the caller's ref value and then notifies the
 * handlers registered through AddValueChanged. Scalar parsers refuse a value that is already set,
 * while arrays and lists grow across repeated calls. The flag accessors and the explicit
 * IBindableArgument members expose settings, and Execute hands the final value to Callback.
 */
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Talrono.FX;
using Talrono.FX.Text;

[Serializable]
class ArgumentBinding<T> : ArgumentBase<T>, IBindableArgument
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Optional<T> _defaultValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string? _format;

    private bool _isHidden;
    private bool _isReadOnly;
    private bool _isRequired;
    private bool _isSealed;
    private bool _isInternal;

    private EventHandler<ArgumentWrapper>? _valueChanged;

    /// <summary>
    /// Boxes the default so interface callers see it as object; it is None when no default was
    /// given.
    /// </summary>
    Optional<object> IBindableArgument.Value => _defaultValue.HasValue ? Optional.Some((object)_defaultValue.Value!) : Optional<object>.None;

    public Optional<T> DefaultValue { get => _defaultValue; init => _defaultValue = value; }

    /// <summary>
    /// Without an explicit format, the getter falls back to the default value's ToString result.
    /// </summary>
    public string? Format { get => _format ?? _defaultValue.ToString(); init => _format = value; }

    public Action<T>? Callback { get; set; }

    public bool IsHidden() => _isHidden;

    public void SetHidden(bool value) => _isHidden = value;

    public bool IsReadOnly() => _isReadOnly;

    public void SetReadOnly(bool value) => _isReadOnly = value;

    public bool IsRequired() => _isRequired;

    public void SetRequired(bool value) => _isRequired = value;

    public bool IsSealed() => _isSealed;

    public void SetSealed(bool value) => _isSealed = value;

    public bool IsInternal() => _isInternal;

    public void SetInternal(bool value) => _isInternal = value;

    string IBindableArgument.GetFormat()
    {
        // A non-empty format is appended after the Defaults2.beux() prefix, set off by a dash and
        // closed with a period; a null or empty format yields the prefix alone.
        var s = Format;

        if (!string.IsNullOrEmpty(s))
            return Defaults2.beux() + "- " + s + ".";
        else
            return Defaults2.beux();
    }

    int IBindableArgument.EnableArgumentSubstitution
    {
        get
        {
            // Optional arguments report 1 and required ones report 0.
            if (!IsRequired())
                return 1;
            else
                return 0;
        }
    }

    int IBindableArgument.EnableArgumentFormatting
    {
        get
        {
            // Read-only takes precedence: a read-only argument reports int.MaxValue even when it
            // is also required. Otherwise required gives 0 and everything else 1.
            if (IsReadOnly())
                return int.MaxValue;
            else if (IsRequired())
                return 0;
            else
                return 1;
        }
    }

    private static string EnsureSingleStringToken(MatchOptions options, bool allowEmpty)
    {
        // Exactly one include token is returned as is and more than one always throws. Zero tokens
        // give an empty string only when allowEmpty is set.
        var s = options.GetIncludes();
        if (s.Count > 1)
            throw new CommandLineException("Cannot bind the primary string format argument because it has multiple tokens.");

        if (s.Count == 1)
            return s[0];

        // Phantom singleton

        if (allowEmpty)
            return string.Empty;
        else
            throw new CommandLineException("Cannot bind the primary format argument to a scalar value because it is not a singleton.");
    }

    private static void VerifyTokenCount(object? value, MatchOptions options)
    {
        // A non-null value means an earlier call already bound this scalar. The message depends on
        // whether GetPreference returns true.
        if (value is not null)
        {
            if (options.GetPreference() == true)
                throw new CommandLineException(string.Format("Cannot bind the primary format argument #{0} to a scalar value because it is not a singleton.", options));
            else
                throw new CommandLineException(string.Format("Cannot bind the primary format argument #{0} to a scalar value because it has already been bound.", options));
        }
    }

    /// <summary>
    /// Scalars other than bool need a real token, so a missing one throws instead of binding an
    /// empty string.
    /// </summary>
    private static string GetRequiredStringToken(MatchOptions options) => EnsureSingleStringToken(options, false);

    private static void ParseBoolean(ref object? value, MatchOptions options)
    {
        VerifyTokenCount(value, options);

        // An empty token is allowed so that a bare flag with no token binds to true.
        var s = EnsureSingleStringToken(options, true);
        // Lowercasing makes every comparison below case-insensitive. Text that matches neither
        // list throws.
        var key = s.ToLowerInvariant();

        bool result;
        if (key.Length == 0 ||
            key == "1" ||
            key == StringTable4.airm(-662469244) ||
            key == StringTable4.airm(-662218965) ||
            key == StringTable4.airm(-661683146))
        {
            result = true;
        }
        else if (key == "0" ||
            key == StringTable4.airm(-662237033) ||
            key == StringTable4.airm(-661683137) ||
            key == StringTable4.airm(-662218974))
        {
            result = false;
        }
        else
        {
            throw new CommandLineException(StringTable4.airm(-662455227) + s + StringTable4.airm(-661682996));
        }

        value = result;
    }

    private static void ParseString(ref object? value, MatchOptions options)
    {
        VerifyTokenCount(value, options);

        var s = GetRequiredStringToken(options);

        // Strips one matching pair of outer quotes, so 'abc' or "abc" becomes abc. A mismatched
        // pair such as 'abc" is kept as it is, and the length check stops a lone quote from
        // counting as both ends.
        if (s.Length >= 2 &&
            (s.StartsWith('\'') && s.EndsWith('\'') || s.StartsWith('"') && s.EndsWith('"')))
            value = s.Substring(1, s.Length - 1 - 1);
        else
            value = s;
    }

    private static void CreateList(ref object? value, MatchOptions options)
    {
        // The element type comes from T's single generic argument, so List<int> converts each
        // token to int. A non-generic list such as ArrayList receives strings.
        var t = typeof(T);
        var gas = t.GetGenericArguments();
        Type elementType;
        if (gas.Length == 1)
            elementType = gas[0];
        else
            elementType = typeof(string);

        // A list left by an earlier call is reused, so tokens accumulate instead of replacing
        // earlier ones.
        if (value is null)
            value = Activator.CreateInstance(t);

        var l = (IList)value!;

        {
            var i = options.GetIncludes().GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    var j = i.Current;
                    l.Add(ConvertStringUntyped(options, j, elementType));
                }
            }
            finally { if (i != null) i.Dispose(); }
        }
    }

    private static void CreateArray(ref object? value, MatchOptions options)
    {
        var l = options.GetIncludes();
        var elementType = typeof(T).GetElementType()!;

        Array a;
        int j;
        if (value is null)
        {
            var newValue = Array.CreateInstance(elementType, l.Count);
            value = newValue;
            a = newValue;
            j = 0;
        }
        else
        {
            a = (Array)value;
            // Existing arrays grow by copying. With 2 existing elements and 3 tokens, a 5-element
            // array is made, the first 2 are copied, and the tokens go to indices 2 to 4.
            j = a.Length;

            var b = Array.CreateInstance(elementType, j + l.Count);
            Array.Copy(a, b, j);

            a = b;
            value = b;
        }

        foreach (var i in l)
        {
            a.SetValue(
                ConvertStringUntyped(options, i, elementType), j);

            j++;
        }
    }

    private static object ConvertString(MatchOptions options, string s) => ConvertStringUntyped(options, s, typeof(T));

    private static object ConvertStringUntyped(MatchOptions options, string s, Type t)
    {
        try
        {
            // Format and cast failures become CommandLineException; any other exception from
            // ChangeType propagates unchanged.
            return Convert.ChangeType(s, t)!;
        }
        catch (FormatException)
        {
            throw CreateError(options, s);
        }
        catch (InvalidCastException)
        {
            throw CreateError(options, s);
        }
    }

    private static void CreateSingleton(ref object? value, MatchOptions options)
    {
        VerifyTokenCount(value, options);
        // Scalars such as int or double bind once, from the single required token.
        value = ConvertString(options, GetRequiredStringToken(options));
    }

    public virtual void ConvertValue(ref object? value, MatchOptions options)
    {
        var r = typeof(T);
        var tc = Type.GetTypeCode(r);
        // String arrays have TypeCode.Object, so they reach the default branch rather than
        // ParseString. Arrays are tested before IList because arrays also implement IList.
        switch (tc)
        {
            case TypeCode.Boolean:
                ParseBoolean(ref value, options);
                break;

            case TypeCode.String:
                ParseString(ref value, options);
                break;

            default:
                {
                    if (r.IsArray)
                        CreateArray(ref value, options);
                    else if (typeof(IList).IsAssignableFrom(r))
                        CreateList(ref value, options);
                    else
                        CreateSingleton(ref value, options);
                }
                break;
        }

        // Handlers receive the value after conversion, including an array or list that has
        // accumulated over earlier calls.
        _valueChanged?.Invoke(this, new ArgumentWrapper(options, value));
    }

    public void AddValueChanged(EventHandler<ArgumentWrapper> handler) => _valueChanged += handler;

    public void RemoveValueChanged(EventHandler<ArgumentWrapper> handler) => _valueChanged -= handler;

    void IBindableArgument.Execute(object? value)
    {
        // Reading the property once into a local avoids a second read. Without a callback,
        // execution does nothing.
        var e = Callback;
        if (e is null)
            return;

        e((T)value!);
    }

    [DoesNotReturn]
    internal static Exception CreateError(MatchOptions options, string value) =>
        new CommandLineException(string.Format("Cannot bind the primary format argument #{0} to a {1} value.", value, options));
}
