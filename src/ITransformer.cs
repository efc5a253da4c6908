/// <summary>
/// Transforms values; the null sentinel is one that stands for no value.
/// </summary>
internal interface ITransformer
{
}
