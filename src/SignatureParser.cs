/*
 * Reads a run of keyword tokens from a TokenReader2 and folds each recognized word into an
 * ElementStatus bit set. Inside a StateScope on the reader, parentheses are configured as skip and
 * stop characters. Each word is lowercased and compared against fourteen table strings, and each
 * match ORs in one bit. The first unrecognized word ends the run and is pushed back for the next
 * consumer. The reader's character settings are changed only within the StateScope using block.
 */
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms.Layout;

internal sealed class SignatureParser
{
    public SignatureParser(TokenReader2 reader)
    {
        this.reader = reader;
    }

    /// <summary>
    /// Creates a one-shot parser. Each parse consumes tokens from the shared reader, so repeated
    /// calls continue where the last one stopped.
    /// </summary>
    public static ElementStatus Parse(TokenReader2 reader)
    {
        return new SignatureParser(reader).ParseFlags();
    }

    public ElementStatus ParseFlags()
    {
        ElementStatus result;
        using (new TokenReader2.StateScope(this.reader))
        {
            // These character settings are made after the StateScope opens, so they are part of
            // the state it manages.
            this.reader.SetSkipChars(new char[] { '(' });
            this.reader.SetStopChars(new char[] { ')' });
            // Starts with no bits set, so input with no recognized word yields the default value.
            result = default(ElementStatus);
            string word;
            for (; ; )
            {
                word = this.reader.ReadWord();
                // At end of input the accumulated flags are returned directly, and nothing is
                // pushed back.
                if (word == null)
                {
                    return result;
                }
                // Lowercasing makes the comparison case-insensitive for table strings that are
                // themselves lowercase.
                string text = word.ToLowerInvariant();
                if (text == StringTable4.airm(-661962436))
                {
                    // OR-ing makes repeats harmless. For example, words matching Bit0, Bit3 and
                    // Bit0 again give Bit0 | Bit3.
                    result |= ElementStatus.Bit0;
                }
                else if (text == StringTable4.airm(-661962294))
                {
                    result |= ElementStatus.Bit1;
                }
                else if (text == StringTable4.airm(-661962264))
                {
                    result |= ElementStatus.Bit2;
                }
                else if (text == StringTable4.airm(-661962366))
                {
                    result |= ElementStatus.Bit3;
                }
                else if (text == StringTable4.airm(-662220818))
                {
                    result |= ElementStatus.Bit4;
                }
                else if (text == StringTable4.airm(-661962279))
                {
                    result |= ElementStatus.Bit5;
                }
                else if (text == StringTable4.airm(-661962340))
                {
                    result |= ElementStatus.Bit6;
                }
                else if (text == StringTable4.airm(-662489712))
                {
                    result |= ElementStatus.Bit7;
                }
                else if (text == StringTable4.airm(-661962243))
                {
                    result |= ElementStatus.Bit8;
                }
                else if (text == StringTable4.airm(-662222051))
                {
                    result |= ElementStatus.Bit9;
                }
                else if (text == StringTable4.airm(-661962329))
                {
                    result |= ElementStatus.Bit10;
                }
                else if (text == StringTable4.airm(-661962315))
                {
                    result |= ElementStatus.Bit11;
                }
                else if (text == StringTable4.airm(-661962175))
                {
                    result |= ElementStatus.Bit12;
                }
                else if (text == StringTable4.airm(-661962136))
                {
                    result |= ElementStatus.Bit13;
                }
                else
                {
                    // An unrecognized word stops the scan, and the loop exits with that word still
                    // held.
                    break;
                }
            }
            // The word is pushed back in its original case, so the next consumer sees exactly what
            // was read.
            this.reader.PushBackToken(word);
        }
        return result;
    }

    private TokenReader2 reader;
}
