/// <summary>
/// Holds a key pair's public and private parts, each set independently and null until its setter is
/// called.
/// </summary>
sealed class KeyPair
{
  private IValueOwner publicPart;
  private IValueOwner privatePart;

  public IValueOwner GetPublic()
  {
    return publicPart;
  }

  public void SetPublic(IValueOwner value)
  {
    publicPart = value;
  }

  public IValueOwner GetPrivate()
  {
    return privatePart;
  }

  public void SetPrivate(IValueOwner value)
  {
    privatePart = value;
  }
}
