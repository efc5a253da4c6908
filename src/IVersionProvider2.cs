/*
 * Supplies a System.Version value to callers.
 */
using System;

internal interface IVersionProvider2
{
	Version GetVersion();
}
