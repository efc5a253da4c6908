/*
 * Decides whether a context should get a warning. It skips some contexts, resolves a runtime type
 * through the imported resolver, and reports a warning when that type has the required name,
 * attribute and member shape or the forbidden one.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Talrono.FX.Linq;

internal sealed class ReflectedMemberSource : IRecord4
{
	[Import]
	private IDependencyHost typeResolver;

	[Import]
	private IAttributeResolver attributeChecker;

	[Import]
	private System.Lazy<ILogWriter> reporter;

	public override bool __n86a6ebfddbb4277dadbd43d7(ILicense ctx)
	{
		// && binds tighter than ||, so shared contexts are skipped only when the second call also
		// returns true.
		if (ctx.IsPerpetual() || ctx.IsShared() && ctx.__nfee4178877c9c378049c34fa())
			return false;

		var type = typeResolver.GetRuntimeType(ctx);
		if (type == null)
			return false;

		if (IsRequiredShape(type) || IsForbiddenShape(type))
		{
			// The writer is lazy, so it is created only when the first warning is reported.
			reporter.Value.__n4dcabc8c251442db2ace1c7c(ctx, AttributeTarget.Warning, StringTable4.airm(-662018637));
			return true;
		}
		else
		{
			return false;
		}
	}

	private bool IsRequiredShape(Type t)
	{
		if (string.CompareOrdinal(t.Name, StringTable4.airm(-662018456)) != 0)
			return false;

		if (!attributeChecker.MatchesType((AttributeKey)StringTable4.airm(-662376057), t, MemberLookupFlags.Implemented))
			return false;

		var members = EnumerateMembers(t);
		// Passes only if every public instance field or method has an empty name or one not
		// starting with a letter; a type with none passes.
		if (!members.Where(m => m is (FieldInfo or MethodInfo)).All(m => m is not (FieldInfo or MethodBase) || m.Name.Length == 0 || !char.IsLetter(m.Name[0])))
			return false;

		return true;
	}

	private bool IsForbiddenShape(Type t)
	{
		if (string.CompareOrdinal(t.Name, StringTable4.airm(-662018448)) != 0)
			return false;

		if (!attributeChecker.MatchesType((AttributeKey)StringTable4.airm(-662376057), t, MemberLookupFlags.Implemented))
			return false;

		var members = EnumerateMembers(t);
		// A single public instance field or method is enough to fail this shape.
		if (members.Where(m => m is (FieldInfo or MethodInfo)).CountIsAtLeast(1))
			return false;

		return true;
	}

	private System.Collections.Generic.IEnumerable<MemberInfo> EnumerateMembers(Type t)
	{
		const BindingFlags kBindingFlags =
			BindingFlags.Public |
			BindingFlags.Instance;

		// Static and non-public members are not returned, so neither shape check sees them.
		return t.GetMembers(kBindingFlags);
	}
}
