/*
 * Returns nullable license and trial results from a provider and a lazily created checker.
 */
using System;

interface ILicenseCheck
{
    bool? CheckLicense(AttributeProvider provider, Lazy<IPredicateChecker> checker);
    bool? CheckTrial(AttributeProvider provider, Lazy<IPredicateChecker> checker);
}
