/*
 * Creates property sinks for named registrations and reports a registration id.
 */
using System;

interface IRegistrationFactory
{
    IPropertySink CreateRegistration(string name, string product, string company, string category, Version version);
    string GetRegistrationId();
}
