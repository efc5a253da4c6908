/// <summary>
/// Plain pair of internal integers: a start and a length.
/// </summary>
struct PointPair
{
    internal int Start;
    internal int Length;
}
