/*
 * Counts, copies, enumerates or picks the members of an IMemberSource2 that pass its alzp test for
 * the given binding flags, without building an intermediate list. The source is scanned up to alzm
 * entries when DeclaredOnly is set and up to alzl entries otherwise.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// A filtered view over a member source.
/// </summary>
struct MemberCollection<T> where T : MemberInfo
{
    public MemberCollection(BindingFlags bindingFlags, IMemberSource2<T> source)
    {
        m_Count = 0;
        m_BindingFlags = bindingFlags;
        m_Source = source;
    }

    readonly BindingFlags m_BindingFlags;
    int m_Count;
    IMemberSource2<T> m_Source;

    public MemberEnumerator GetEnumerator()
    {
        return new MemberEnumerator(this);
    }

    /// <summary>
    /// A zero m_Count means not yet counted, so an empty result is rescanned unless m_Source was
    /// cleared; clearing it makes later calls return at once. Because this is a struct, the cached
    /// values live only in the copy this method ran on.
    /// </summary>
    public int CountMatches()
    {
        int count = m_Count;
        if (count == 0)
        {
            if (m_Source == null)
                return 0;

            int sourceCount = GetSourceCount();
            for (int i = 0; i < sourceCount; i++)
            {
                if (m_Source.alzp(i, m_BindingFlags))
                    count++;
            }

            if (count == 0)
                m_Source = null;
            m_Count = count;
        }
        return count;
    }

    public T[] ToArray()
    {
        int count = CountMatches();
        if (count == 0)
            return Array.Empty<T>();

        var result = new T[count];
        CopyMatches(result, 0);
        return result;
    }

    /// <summary>
    /// The caller must supply room for CountMatches items from index onward; a T[] can be passed
    /// because of array covariance.
    /// </summary>
    public void CopyMatches(MemberInfo[] array, int index)
    {
        if (m_Source == null)
            return;

        int sourceCount = GetSourceCount();
        for (int i = 0; i < sourceCount; i++)
        {
            if (m_Source.alzp(i, m_BindingFlags))
                array[index++] = m_Source[i];
        }
    }

    public T FindSingle()
    {
        if (m_Source == null)
            return default;

        int sourceCount = GetSourceCount();
        T match = default;
        for (int i = 0; i < sourceCount; i++)
        {
            if (m_Source.alzp(i, m_BindingFlags))
            {
                // A later match is allowed only when a different type declares it and
                // MemberResolver judges it compatible with the first. The first match is then
                // kept, so source order decides the result.
                if (match != null)
                {
                    var candidate = m_Source[i];
                    if (match.DeclaringType.Equals(candidate.DeclaringType))
                        throw new AmbiguousMatchException();
                    if (!MemberResolver<T>.Instance.AreCompatible(match, candidate))
                        throw new AmbiguousMatchException();
                }
                else
                {
                    match = m_Source[i];
                }
            }
        }
        return match;
    }

    int GetSourceCount()
    {
        if ((m_BindingFlags & BindingFlags.DeclaredOnly) != 0)
            return m_Source.alzm();
        return m_Source.alzl();
    }

    internal struct MemberEnumerator
    {
        public MemberEnumerator(MemberCollection<T> collection)
        {
            m_BindingFlags = collection.m_BindingFlags;
            // The count is read once here; a null source gives 0, so MoveNext stops at once
            // without reading m_Source.
            m_Count = collection.m_Source == null ? 0 : collection.GetSourceCount();
            m_Source = collection.m_Source;
            m_Index = -1;
        }

        int m_Index;
        readonly int m_Count;
        readonly BindingFlags m_BindingFlags;
        readonly IMemberSource2<T> m_Source;

        public bool MoveNext()
        {
            do
            {
                m_Index++;
                if (m_Index >= m_Count)
                    break;
            }
            while (!m_Source.alzp(m_Index, m_BindingFlags));

            if (m_Index < m_Count)
                return true;

            // Clamping to m_Count keeps repeated MoveNext calls returning false.
            m_Index = m_Count;
            return false;
        }

        /// <summary>
        /// Valid only after MoveNext returned true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T CurrentMember()
        {
            return m_Source[m_Index];
        }
    }
}
