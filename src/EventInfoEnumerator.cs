/*
 * Supplies the event-specific rules for the generic member resolver: events come from a type's
 * declared events, and their visibility, static, virtual and new-slot flags and their equivalence
 * are all taken from the add accessor.
 */
using System.Collections.Generic;
using System.Reflection;

sealed class EventInfoEnumerator : MemberResolver<EventInfo> {
    public override IEnumerable<EventInfo> EnumerateMembers(TypeInfo runtimeTypeDefinition) {
        return runtimeTypeDefinition.DeclaredEvents;
    }

    public override IEnumerable<EventInfo> EnumerateMatches(RuntimeTypeProxy type, MemberLocator locator, RuntimeTypeProxy runtimeType) {
        return type.EnumerateEvents(locator, runtimeType);
    }

    public override bool IsAvailable {
        get { return false; }
    }

    public override void GetMethodFlags(EventInfo member, out MethodAttributes visibility, out bool isStatic, out bool isVirtual, out bool isNewSlot) {
        MethodInfo method = GetAccessorMethod(member);
        // An event without an add accessor is treated as a private, instance, non-virtual member
        // that starts a new slot.
        if (method == null) {
            visibility = MethodAttributes.Private;
            isStatic = false;
            isVirtual = false;
            isNewSlot = true;
        } else {
            MethodAttributes methodAttributes = method.Attributes;
            visibility = methodAttributes & MethodAttributes.MemberAccessMask;
            isStatic = (methodAttributes & MethodAttributes.Static) != 0;
            isVirtual = (methodAttributes & MethodAttributes.Virtual) != 0;
            isNewSlot = (methodAttributes & MethodAttributes.VtableLayoutMask) != 0;
        }
    }

    /// <summary>
    /// Scans indices from offset up to, but not including, count and returns true on the first
    /// event with the same name; the out value stays null in every case.
    /// </summary>
    public override bool TryFindMatch(EventInfo member, IReadOnlyList<EventInfo> members, int offset, int count, out EventInfo overloadedMember) {
        overloadedMember = null;
        for (int i = offset; i < count; i++) {
            if (members[i].Name == member.Name) {
                return true;
            }
        }
        return false;
    }

    public override bool AreEquivalent(EventInfo member, EventInfo otherMember) {
        MethodInfo methodInfo = GetAccessorMethod(member);
        MethodInfo otherMethodInfo = GetAccessorMethod(otherMember);
        // Equivalence is delegated to the method resolver, which compares the two add accessors.
        return MemberResolver<MethodInfo>.Instance.AreEquivalent(methodInfo, otherMethodInfo);
    }

    public override bool AreCompatible(EventInfo member, EventInfo otherMember) {
        return false;
    }

    MethodInfo GetAccessorMethod(EventInfo member) {
        return member.AddMethod;
    }
}
