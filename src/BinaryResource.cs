internal sealed partial class BinaryResource : ManagedMethodBase
{
  private byte[] publicKey;

  public BinaryResource(string name, NameSource flags)
    : base(name, flags)
  {
  }

  public BinaryResource(string name, NameSource flags, byte[] publicKeyOrToken)
    : base(name, flags)
  {
    // The key or token is stored through SetPublicKey rather than assigned directly.
    SetPublicKey(publicKeyOrToken);
  }
}
