/*
 * Turns a Version into its display string.
 */
using System;

internal interface IVersionFormatter
{
	string FormatVersion(Version version);
}
