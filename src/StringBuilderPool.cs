/*
 * Keeps up to five reusable StringBuilders in a lock-guarded array. Renting takes the first filled
 * slot or allocates a new builder, then empties it and grows it to the requested capacity;
 * returning stores the builder in the first empty slot.
 */
using System.Text;

internal static class StringBuilderPool
{
    private static StringBuilder[] ourCachedStringBuilders = new StringBuilder[5];
    private static object ourCachedStringBuildersLock = new object();

    public static StringBuilder RentBuilder()
    {
        return RentBuilderWithCapacity(128);
    }

    public static StringBuilder RentBuilderWithCapacity(int capacity)
    {
        StringBuilder result = null;
        lock (ourCachedStringBuildersLock)
        {
            for (int i = 0; i < ourCachedStringBuilders.Length; i++)
                if (ourCachedStringBuilders[i] != null)
                {
                    result = ourCachedStringBuilders[i];
                    ourCachedStringBuilders[i] = null;
                    break;
                }
        }

        if (result == null) result = new StringBuilder(capacity);
        result.Length = 0;
        result.EnsureCapacity(capacity);
        return result;
    }

    public static void ReturnBuilder(ref StringBuilder sb)
    {
        // Builders that grew to 4096 characters or more are not kept, and when all five slots are
        // full the returned builder is simply dropped.
        if (sb != null && sb.Capacity < 4096)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter((ourCachedStringBuildersLock), ref lockTaken);
                {
                    for (int i = 0; i < ourCachedStringBuilders.Length; i++)
                    {
                        if (ourCachedStringBuilders[i] == null)
                        {
                            ourCachedStringBuilders[i] = sb;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit((ourCachedStringBuildersLock));
            }
        }

        // The caller's reference is cleared in every case, so it cannot keep using a builder that
        // another renter may now hold.
        sb = null;
    }
}
