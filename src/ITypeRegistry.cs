/*
 * Registers types, either directly or through a TypeRegistration descriptor.
 */
using System;

interface ITypeRegistry
{
    void Register(TypeRegistration registration);
    void RegisterType(Type type);
}
