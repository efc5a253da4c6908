/*
 * Caches ExpressionNode values per reflected member and ModuleDescriptor values per module in weak
 * tables, so an entry lives only as long as its key object. The module table is created on first
 * use. Reads go through Lookup, which casts to the subtype the caller requests. Writes go through
 * SetOrReplace, which overwrites any earlier entry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

sealed class ReflectionCache
{
    readonly AssemblyTypeContext m_Context;

    readonly ConditionalWeakTable<MemberInfo, ExpressionNode> m_MemberTable =
        new();

    ConditionalWeakTable<Module, ModuleDescriptor>? m_ModuleTable;

    public ReflectionCache(AssemblyTypeContext context)
    {
        m_Context = context;
    }

    public bool TryGetMember<T>(MemberInfo item, [NotNullWhen(true)] out T? value)
        where T : class, ExpressionNode =>
        Lookup(m_MemberTable, item, out value);

    public void SetMember<T>(MemberInfo item, T value)
        where T : class, ExpressionNode =>
        SetOrReplace<MemberInfo, ExpressionNode>(m_MemberTable, item, value);

    ConditionalWeakTable<Module, ModuleDescriptor> GetModuleTable() =>
        LazyInitializer.EnsureInitialized(ref m_ModuleTable)!;

    public bool TryGetModule<T>(Module m, [NotNullWhen(true)] out T? settings)
        where T : class, ModuleDescriptor =>
        Lookup(GetModuleTable(), m, out settings);

    public void SetModule<T>(Module m, T module)
        where T : class, ModuleDescriptor =>
        SetOrReplace<Module, ModuleDescriptor>(GetModuleTable(), m, module);

    static bool Lookup<TKey, TValue, TOutValue>(ConditionalWeakTable<TKey, TValue> table, TKey key, [NotNullWhen(true)] out TOutValue result)
        where TKey : class
        where TValue : class
        where TOutValue : TValue
    {
        if (table.TryGetValue(key, out var value))
        {
            // If the stored value is a different subtype from the one requested, this throws
            // InvalidCastException instead of returning false.
            result = (TOutValue)value;
            return true;
        }
        else
        {
            result = default!;
            return false;
        }
    }

    static void SetOrReplace<TKey, TValue>(ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
        where TKey : class
        where TValue : class
    {
        // Add throws on an existing key, so Remove and Add are paired under a lock on the table to
        // stop concurrent setters from interleaving.
        lock (table)
        {
            table.Remove(key);
            table.Add(key, value);
        }
    }
}
