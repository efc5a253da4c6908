using Talrono.FX.Scripting.Lisp;

sealed partial class BooleanEnvironment
{
	public BooleanEnvironment(LispEnvironment parentEnvironment)
		: base(parentEnvironment)
	{
	}
}
