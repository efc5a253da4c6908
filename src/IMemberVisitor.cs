/*
 * Visits reflected members one at a time.
 */
using System.Reflection;

interface IMemberVisitor
{
    void Visit(MemberInfo member);
}
