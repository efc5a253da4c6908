/// <summary>
/// LoaderException subtype whose three internal constructors pass the message and inner exception
/// straight to the base.
/// </summary>
internal sealed class InternalException : LoaderException
{
  internal InternalException()
  {
  }

  internal InternalException(string message)
    : base(message)
  {
  }

  internal InternalException(string message, System.Exception innerException)
    : base(message, innerException)
  {
  }
}
