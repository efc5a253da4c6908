// The files' `using Talrono.FX.Text` lines name this namespace. The string helpers they call from
// it (char overloads of StartsWith/EndsWith and the like) come from the Polyfill package on net48,
// and its own type is StringEditor.
namespace Talrono.FX.Text
{
}
