/// <summary>
/// Abstract IOptionSink base; its constructor is protected, so only subclasses can create
/// instances.
/// </summary>
internal abstract class AbstractHandler : IOptionSink {
    protected AbstractHandler() {
    }
}
