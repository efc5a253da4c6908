/*
 * Both methods build a TypeBinding2 from a config. CryptoFactory.zqk makes a field context with no
 * random generator, and that context yields a cipher context, from the given key in BuildKeyed or
 * from a call without arguments in BuildDefault. The binding takes the context as source and a
 * value from the cipher as target.
 */
using System.Security.Cryptography;

internal static class EnvelopeBuilder
{
    public static TypeBinding2 BuildKeyed(ConfigSource2 config, byte[] key)
    {
        IFieldContext context = CryptoFactory.zqk(config, (RandomNumberGenerator?)null);
        CipherContext symmetricCipher = context.__n859415f5c6ec21e66c22601d().__n605846bdad20dbf636deea6e(key);

        var parameters = new TypeBinding2();
        parameters.Source(context);
        parameters.Target(symmetricCipher.__n10e86a78754a26462f508987());

        return parameters;
    }

    public static TypeBinding2 BuildDefault(ConfigSource2 config)
    {
        IFieldContext context = CryptoFactory.zqk(config, (RandomNumberGenerator?)null);
        CipherContext symmetricCipher = context.__n859415f5c6ec21e66c22601d().__ne87c06052f8c946dd42c9024();

        var parameters = new TypeBinding2();
        parameters.Source(context);
        parameters.Target(symmetricCipher.__n10e86a78754a26462f508987());

        return parameters;
    }
}
