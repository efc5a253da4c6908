/*
 * Validates a path against a base directory, optional patterns, and include and exclude strings.
 */
using System.Collections.Generic;

interface IPathValidator
{
    bool Validate(string path, string baseDirectory, IEnumerable<string>? patterns, string? include, string? exclude);
}
