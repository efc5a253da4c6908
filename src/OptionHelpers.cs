/*
 * Declares stack-only parsing types over character spans and an immutable Descriptor tree.
 * OptionParser wraps a SpanCursor together with switches for case and for the last-character
 * check. Each Descriptor holds a head part, a name, a list of parts, child descriptors, items and
 * an identity.
 */
using System;
using System.Collections.Generic;

internal static class OptionHelpers
{
  private ref struct OptionParser
  {
    private OptionHelpers.SpanCursor cursor;
    private readonly bool omitLastCharacterCheck;
    private readonly bool ignoreCase;

    private OptionParser(ReadOnlySpan<char> source, bool ignoreCase, bool omitLastCharacterCheck)
    {
      this.cursor = new OptionHelpers.SpanCursor(source);
      this.omitLastCharacterCheck = omitLastCharacterCheck;
      this.ignoreCase = ignoreCase;
    }
  }

  /// <summary>
  /// Must be a ref struct because it holds a ReadOnlySpan; the cursor starts at position 0.
  /// </summary>
  private ref struct SpanCursor
  {
    private readonly ReadOnlySpan<char> source;
    private int position;

    public SpanCursor(ReadOnlySpan<char> source)
    {
      this.position = 0;
      this.source = source;
    }
  }

  public readonly struct Descriptor
  {
    private readonly OptionHelpers.Descriptor.Part head;
    private readonly string name;
    private readonly IReadOnlyList<OptionHelpers.Descriptor.Part> parts;
    private readonly IReadOnlyList<OptionHelpers.Descriptor> children;
    private readonly IReadOnlyList<bup> items;
    private readonly AssemblyIdentity2 identity;

    public readonly struct Part
    {
      private readonly string text;
      /// <summary>
      /// Nullable, so a part may carry no index.
      /// </summary>
      private readonly int? index;
      private readonly bool isOptional;
    }
  }
}
