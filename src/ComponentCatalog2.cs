/*
 * Declares a cache item holding two symbol lists, an imported registry and a concurrent work bag,
 * with start-up bias 310.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;

sealed class ComponentCatalog2 : CacheItem
{
    List<SymbolNode3> m_CookiesWithActions;
    List<SymbolNode3> m_CookiesWoActions;
    [Import]
    IRegistry m_Cryptography;
    ConcurrentBag<Work> m_Secrets;

    public ComponentCatalog2()
    {
        SetStartUpBias(310);
    }
}
