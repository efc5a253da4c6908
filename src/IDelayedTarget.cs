/// <summary>
/// The target of a <see cref="DelayedWorker"/>: called on the worker's thread when its delay passes
/// without a signal, and again at the next signal.
/// </summary>
interface IDelayedTarget
{
	void OnTriggered();

	void OnRelease();
}
