using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;

interface IVersionRange
{
    /// <summary>
    /// A ValueInterval from Talrono.FX over Version values.
    /// </summary>
    ValueInterval<Version> Bounds { get; }

    /// <summary>
    /// Returns the sources whose range overlaps the given interval.
    /// </summary>
    IEnumerable<IVersionSource> GetIntersections(ValueInterval<Version> interval);
}
