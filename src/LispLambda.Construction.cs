sealed partial class LispLambda
{
	public LispLambda(object parameters, object body)
		: base(parameters, body)
	{
	}
}
