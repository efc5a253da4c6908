/*
 * Computes the control-flow successors of a node from the flow category of its opcode, so a
 * sequence of nodes can be walked.
 */
using System.Collections.Generic;

internal sealed partial class NodeSequence
{
    private static IEnumerable<Node2> EnumerateSuccessors(Node2 node)
    {
        ItemMetadata2 flow = SymbolExtensions.ItemMetadataOf(node.GetOpCode());
        // An unconditional branch yields only its target and never falls through to the next node.
        if (flow == ItemMetadata2.Branch)
        {
            Node2 target = node.GetOperand() as Node2;
            if (target != null)
                yield return target;
            yield break;
        }
        if (flow == ItemMetadata2.ConditionalBranch)
        {
            // A switch carries an array of targets, and null entries in it are skipped.
            // Conditional branches then also fall through to the next node below.
            if (node.GetOpCode() == OpCode2.Switch)
            {
                Node2[] targets = node.GetOperand() as Node2[];
                if (targets != null)
                {
                    foreach (Node2 target in targets)
                    {
                        if (target != null)
                            yield return target;
                    }
                }
            }
            else
            {
                Node2 target = node.GetOperand() as Node2;
                if (target != null)
                    yield return target;
            }
        }
        else if (flow == ItemMetadata2.Return || flow == ItemMetadata2.Throw)
        {
            // Returns and throws end the path and have no successors.
            yield break;
        }
        if (node.GetNext() != null)
            yield return node.GetNext();
    }
}
