/*
 * Orders an array in place by ascending ActionExecutionPriority and keeps the original order among
 * equal priorities.
 */
using System;
using Talrono.Components.G1206.Wizard.BuildingBlocks;

internal static class PrioritySorter
{
    /// <summary>
    /// Sorts actions by executing priority.
    /// </summary>
    public static void SortByPriority<T>(T[] actions)
    {
        var count = actions.Length;
        var keys = new long[count];

        for (int i = 0; i < count; ++i)
        {
            int priority;

            if (actions[i] is IActionExecutionPrioritySupplier supplier)
                priority = supplier.ActionExecutionPriority;
            else
                priority = 0;

            // The index in the low part breaks ties, so the sort stays stable while there are
            // fewer than 16384 items. Priorities [5,0,0] give keys [81920,1,2], so the order
            // becomes items 1, 2, 0; items without the interface count as priority 0.
            keys[i] = i + priority * 16384;
        }

        Array.Sort(keys, actions);
    }
}
