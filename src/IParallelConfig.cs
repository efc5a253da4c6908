/*
 * Adjusts ParallelOptions in two ways, each returning the options to use.
 */
using System.Threading.Tasks;

internal interface IParallelConfig
{
	ParallelOptions ConfigureParallel(ParallelOptions options);

	ParallelOptions ConfigureParallelAlt(ParallelOptions options);
}
