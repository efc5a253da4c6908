/*
 * Resolves a version with the help of an event bus.
 */
using System;

interface IVersionResolver
{
    Version ResolveVersion(EventBus bus, Version version);
}
