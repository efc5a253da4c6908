/*
 * Bit flags that combine with |; None (0) selects no source.
 */
using System;

[Flags]
enum SearchSources :
    int
{
    None = 0,
    Environment = 1,
    Process = 2,
    Host = 4,
    Path = 8
}
