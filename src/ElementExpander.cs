/*
 * Collects the type bindings reachable from an element's source keys and yields them lazily in key
 * order. Invoke instructions expand through ExpandInvocation, and bind instructions are resolved
 * directly.
 */
using System.Collections.Generic;

internal sealed partial class ElementExpander
{
    private IEnumerable<TypeBinding> ExpandBindings(Node2 element)
    {
        // Null is passed for the options. Keys with any other opcode add nothing.
        SourceKey[] keys = GetContext().GetResolver().FindSourceKeys(element, (ExecutionOptions)null);
        foreach (SourceKey key in keys)
        {
            switch (key.Instruction.GetOpCode())
            {
                case OpCode2.Invoke:
                    foreach (TypeBinding binding in ExpandInvocation(key.Instruction))
                        yield return binding;
                    break;
                case OpCode2.Bind:
                    // Resolution starts at index 0 and is narrowed by the current binding filter.
                    IEnumerable<TypeBinding> bindings = GetContext().GetResolver().ResolveBindings(key.Instruction, 0, GetBindingFilter());
                    foreach (TypeBinding binding in bindings)
                        yield return binding;
                    break;
            }
        }
    }
}
