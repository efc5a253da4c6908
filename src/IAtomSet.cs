/*
 * Derives HashAlgorithmKind atoms from text, picks one from a set, and configures atom names.
 */
using System.Collections.Generic;

interface IAtomSet
{
    IEnumerable<HashAlgorithmKind> GetAtoms(string text);
    HashAlgorithmKind GetAtom(IEnumerable<HashAlgorithmKind> atoms);
    bool HasAtoms();
    void SetAtoms(IEnumerable<string> names);
}
