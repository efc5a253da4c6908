using Talrono.FX;
using Talrono.FX.Memory;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

/// <summary>
/// Extension helpers for comparing, hashing and converting assembly identities; both comparison
/// entry points defer to AssemblyIdentity5 so equality and hashing follow the same options.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
static class AssemblyExtensions
{
    #region AssemblyIdentity

    /// <summary>
    /// Determines whether the specified assembly identity is equal to another assembly identity.
    /// </summary>
    /// <param name="a">The first assembly identity to compare.</param>
    /// <param name="b">The second assembly identity to compare.</param>
    /// <returns>
    /// <see langword="true"/> when <paramref name="a"/> is equal to <paramref name="b"/>;
    /// otherwise, <see langword="false"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="a"/> is <see langword="null"/>.
    /// </exception>
    public static bool IsSameAssembly(
        this AssemblyInfo a,
        [NotNullWhen(true)] AssemblyInfo? b,
        ComparisonOptions by)
    {
        if (a is null)
            throw new ArgumentNullException(nameof(a));

        // A null b is passed through, so the result is false, which is what the NotNullWhen(true)
        // annotation promises callers.
        return AssemblyIdentity5.Equals(a, b, by);
    }

    /// <summary>
    /// Hash under the same options as IsSameAssembly so equal identities land in the same bucket; a
    /// is not null-checked here.
    /// </summary>
    public static int GetIdentityHash(
        this AssemblyInfo a,
        ComparisonOptions by)
    {
        return AssemblyIdentity5.GetHashCode(a, by);
    }

    public static AssemblyName ToAssemblyName(this AssemblyInfo a)
    {
        if (a is null)
            throw new ArgumentNullException(nameof(a));

        // A provider that already holds an AssemblyName returns it directly instead of having it
        // rebuilt from identity fields.
        if (a is AssemblyNameProvider fnA)
            return fnA.GetAssemblyName();

        return GetAssemblyName(a);
    }

    static AssemblyName GetAssemblyName(AssemblyInfo a)
    {
        // The unevaluated attributes are read once and reused both as name flags and to choose
        // which key form to store.
        var aAttrib = a.AttributesNoEvaluation;
        var fnB = new AssemblyName
        {
            Name = a.SimpleName,
            Version = a.Version,
            CultureInfo = a.CultureInfo,
            Flags = (AssemblyNameFlags)aAttrib,
            ContentType = (AssemblyContentType)a.ContentType
        };

        // An AssemblyName holds either a full public key or its token; the PublicKey flag decides
        // which of the two is written.
        if ((aAttrib & AssemblyFlags.PublicKey) == 0)
            fnB.SetPublicKeyToken(a.Token.ToNullableArray());
        else
            fnB.SetPublicKey(a.PublicKeyNoEvaluation.ToNullableArray());

        return fnB;
    }

    public static AssemblyInfo AsComparer(this AssemblyInfo a)
    {
        ExceptionPolyfills.ThrowIfNull(a);

        // A weak identity is returned as is; any other is reduced to an identity holding only its
        // simple name.
        if (AssemblyValidator.IsWeak(a))
            return a;
        else
            return new AssemblyIdentity5 { SimpleName = a.SimpleName };
    }

    #endregion
}
