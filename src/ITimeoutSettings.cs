/*
 * Sets a TimeSpan timeout and reads back a boolean timeout state.
 */
using System;

interface ITimeoutSettings
{
    bool GetTimeout();
    void SetTimeout(TimeSpan timeout);
}
