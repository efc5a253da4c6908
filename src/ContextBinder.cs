/// <summary>
/// Keeps the owning BaseBinder and the HostContext that its zjs() returns.
/// </summary>
internal sealed class ContextBinder : ComponentBase2
{
  private BaseBinder binder;
  private HostContext host;

  public ContextBinder(BaseBinder assembly)
  {
    this.binder = assembly;
    this.host = this.binder.zjs();
  }
}
