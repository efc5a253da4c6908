/*
 * Yields the value of each public instance field declared directly on EmitContext, cast to
 * ConfigEntry2, in the order reflection returns the fields.
 */
using System.Collections.Generic;
using System.Reflection;

internal static class FieldValueReader {
    internal static IEnumerable<ConfigEntry2> GetFieldValues(EmitContext context) {
        FieldInfo[] fields = typeof(EmitContext).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
        for (int i = 0; i < fields.Length; i++) {
            yield return (ConfigEntry2)fields[i].GetValue(context);
        }
    }
}
