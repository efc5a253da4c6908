/*
 * Disposable sink that receives a named dictionary of string properties.
 */
using System;
using System.Collections.Generic;

interface IPropertySink : IDisposable
{
    void SetProperties(string name, Dictionary<string, string> properties);
}
