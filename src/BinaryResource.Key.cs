// The rest of BinaryResource (src/BinaryResource.cs): the setter of its public key or
// token.
internal sealed partial class BinaryResource
{
  void SetPublicKey(byte[] value) => publicKey = value;
}
