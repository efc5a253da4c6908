/*
 * Holds a name, an arity, an index and a set of calling-convention flags as plain mutable state.
 * The constructor stores them through the same public setters callers use later, and nothing here
 * checks the values or relates them to one another.
 */
using System.IO.Compression;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

sealed class MemberReference2
{
    #region Aspects

    private string name;
    public string GetName() => name;
    public void SetName(string value) => name = value;

    private int arity;
    public int GetArity() => arity;
    public void SetArity(int value) => arity = value;

    private int index;
    public int GetIndex() => index;
    public void SetIndex(int value) => index = value;

    private CallConvFlags flags;
    public CallConvFlags GetFlags() => flags;
    public void SetFlags(CallConvFlags value) => flags = value;

    #endregion

    #region Construction

    public MemberReference2(string name, int arity, int index, CallConvFlags flags)
    {
        SetName(name);
        SetArity(arity);
        SetIndex(index);
        SetFlags(flags);
    }

    #endregion
}
