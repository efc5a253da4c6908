/*
 * Hands out key generators, each built around a fresh RandomNumberGenerator from a stored factory.
 * Default takes its factory from the nested holder's single instance.
 */
using System;
using System.Security.Cryptography;

internal sealed partial class RandomNumberGeneratorSource : ILicenseCheck2
{
    private readonly Func<RandomNumberGenerator> factory;

    public RandomNumberGeneratorSource(Func<RandomNumberGenerator> factory)
    {
        this.factory = factory;
    }

    public static readonly RandomNumberGeneratorSource Default = new RandomNumberGeneratorSource(InstanceHolder.Instance.CreateRandomNumberGenerator);

    public bool IsSupported() => true;

    public bool IsValid() => false;

    public GeneratorKind GetKind() => GeneratorKind.Cryptographic;

    /// <summary>
    /// The factory runs on every call, so each generator gets its own RandomNumberGenerator.
    /// </summary>
    public IKeyGenerator CreateGenerator()
    {
        return new KeyGenerator(this, factory());
    }

    [Serializable]
    private sealed partial class InstanceHolder
    {
        public static readonly InstanceHolder Instance = new InstanceHolder();
    }
}
