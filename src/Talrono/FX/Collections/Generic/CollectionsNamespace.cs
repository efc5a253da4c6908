// The files' `using Talrono.FX.Collections.Generic` lines name this namespace. The collection
// helpers they call from it (IReadOnlyDictionary.GetValueOrDefault and the like) come from the
// Polyfill package on net48; the namespace's own types stand beside this file.
namespace Talrono.FX.Collections.Generic
{
}
