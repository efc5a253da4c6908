// DictionaryConverterBase's `using Talrono.Evsatia.NET.Portability` line names this namespace; the
// file calls nothing from it, so the namespace holds no type of its own yet.
namespace Talrono.Evsatia.NET.Portability
{
}
