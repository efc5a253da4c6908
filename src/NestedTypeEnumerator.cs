/*
 * Supplies the nested-type rules for the generic member resolver: nested types are always reported
 * as static, non-virtual and not new-slot, and none is ever treated as equivalent to, matching or
 * compatible with another.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

sealed class NestedTypeEnumerator : MemberResolver<Type> {
    public override IEnumerable<Type> EnumerateMembers(TypeInfo runtimeTypeDefinition) {
        return runtimeTypeDefinition.DeclaredNestedTypes;
    }

    public override IEnumerable<Type> EnumerateMatches(RuntimeTypeProxy type, MemberLocator locator, RuntimeTypeProxy runtimeType) {
        return type.EnumerateNestedTypes(locator);
    }

    public override bool IsAvailable {
        get { return true; }
    }

    public override void GetMethodFlags(Type member, out MethodAttributes visibility, out bool isStatic, out bool isVirtual, out bool isNewSlot) {
        isStatic = true;
        isVirtual = false;
        isNewSlot = false;
        // Only nested-public counts as public; every other nesting visibility maps to Private.
        visibility = member.IsNestedPublic ? MethodAttributes.Public : MethodAttributes.Private;
    }

    public override bool AreEquivalent(Type member, Type otherMember) {
        return false;
    }

    public override bool TryFindMatch(Type member, IReadOnlyList<Type> members, int offset, int count, out Type overloadedMember) {
        overloadedMember = null;
        return false;
    }

    public override BindingFlags NormalizeFlags(BindingFlags bindingFlags) {
        // Keeps only Public, NonPublic and IgnoreCase from the caller and forces DeclaredOnly and
        // Static; for example Public|Instance|FlattenHierarchy becomes Public|DeclaredOnly|Static.
        return
            (bindingFlags & (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase)) |
            BindingFlags.DeclaredOnly |
            BindingFlags.Static;
    }

    public override bool AreCompatible(Type member, Type otherMember) {
        return false;
    }
}
