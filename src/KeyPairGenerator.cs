/*
 * Creates a key pair from stored parameters: a random Zr secret, the parameters' generator raised
 * to that secret, and two holders. One holder keeps the parameters with the normalized power, the
 * other keeps them with the secret.
 */
using System;

sealed class KeyPairGenerator
{
  private TypeBinding2 parameters;

  public KeyPairGenerator(TypeBinding2 parameters)
  {
    // Parameters are checked once here, so Generate can read them without a null check.
    if (parameters == null)
    {
      throw new ArgumentNullException(StringTable4.Get(-661682063));
    }

    this.parameters = parameters;
  }

  public KeyPair Generate()
  {
    TypeBinding2 value = parameters;
    IFieldContext context = value.Source;
    CipherContext generator = value.Target;

    CipherContext secret = context.Zr.NewRandomElement();
    CipherContext element = ((AsyncQuery)generator).Pow(secret);

    var result = new KeyPair();

    var result1 = new ValueHolder3();
    result1.Value = value;
    result1.SetValue(element.Normalize());

    result.SetPublic((IValueOwner)result1);

    var result2 = new IEncodingSettings();
    result2.Value = value;
    result2.SetKey(secret.ToBigNumber());

    result.SetPrivate((IValueOwner)result2);

    return result;
  }
}
