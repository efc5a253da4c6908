/*
 * Holds Changed and Changing handlers; HasNoListeners is true only when both are null.
 */
using System;
using Talrono.FX.Data.Json.Dom;

sealed class NodeChangeEvents
{
    public EventHandler<JsonNodeChangeEventArgs> Changed;
    public EventHandler<JsonNodeChangeEventArgs> Changing;

    public bool HasNoListeners()
    {
        return Changed == null && Changing == null;
    }
}
