/// <summary>
/// Delivers an event from a sender to a target with untyped arguments.
/// </summary>
internal interface IEventDispatcher
{
	void Dispatch(object sender, object target, object args);
}
