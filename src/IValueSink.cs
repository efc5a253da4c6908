/*
 * Receives a text value and a timestamp.
 */
using System;

interface IValueSink
{
    void SetText(string text);
    void SetTimestamp(DateTime timestamp);
}
