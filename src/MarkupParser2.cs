/*
 * Reads XML from a TextReader character by character and sends events to an IMarkupHandler. Parse
 * calls ParseNode in a loop. ParseNode looks at the character after '<' to choose between a
 * processing instruction, CDATA, a comment, an end tag or a start tag, and otherwise gathers text.
 * Text, expanded entities and CDATA collect in one shared buffer, which Flush reports just before
 * the next markup event. Open element names are kept on a stack that is checked at every end tag
 * and at end of input. ReadChar tracks the line and column used in every error.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Globalization;

internal partial class MarkupParser2
{
    private IMarkupHandler sink;
    private TextReader input;
    /// <summary>
    /// Value of the most recent attribute named encoding. It is saved for each open element on
    /// elnsStk and restored from that stack when an element closes.
    /// </summary>
    private string lastKnownEncoding;
    /// <summary>
    /// True while the buffered text is only whitespace, which makes Flush report it as Whitespace
    /// instead of Characters.
    /// </summary>
    private bool parsedText;
    private int linePosition;
    private bool startNewLine;
    /// <summary>
    /// Names of open elements, innermost on top; a self-closing tag is never pushed.
    /// </summary>
    private Stack elemStk = new Stack();
    private Stack elnsStk = new Stack();
    /// <summary>
    /// Shared buffer for pending text, entity expansions, CDATA and quoted attribute values;
    /// ReadUntil and Flush empty it.
    /// </summary>
    private StringBuilder other = new StringBuilder(200);
    /// <summary>
    /// Reused by ReadName and doubled when full, e.g. a 31-character name grows it from 30 to 60.
    /// </summary>
    private char[] nameBuffer = new char[30];
    /// <summary>
    /// Attributes of the start tag being read; one instance is reused and cleared after each
    /// StartElement.
    /// </summary>
    private AttributeList sattrs = new AttributeList();
    private int lineNumber = 1;

    public MarkupParser2() { }

    private Exception CreateError(string message) => new MarkupException(message, lineNumber, linePosition);

    /// <summary>
    /// Stack.CopyTo copies in pop order, so for &lt;a&gt;&lt;b&gt; the message lists b before a.
    /// </summary>
    private Exception CreateError()
    {
        string[] el = new string[elemStk.Count];
        elemStk.CopyTo(el, 0);
        return CreateError($"XML syntax error. {string.Join(" ", el)}");
    }

    /// <summary>
    /// The first flag applies the stricter rule for a name's opening character, where '-', '.',
    /// digits and combining marks are refused.
    /// </summary>
    private bool IsNameChar(char ch, bool first)
    {
        // XML.XSD names can only contain characters of unicode 'letter' category 
        // plus few additional characters.

        switch (ch)
        {
            case ':':
            case '_':
                return true;
            case '-':
            case '.':
                return !first;
            default:
                // A few characters above 0x100 are accepted before the Unicode category test.
                if (ch > 0x100)
                {
                    switch (ch)
                    {
                        case (char)0x0559:
                        case (char)0x06E5:
                        case (char)0x06E6:
                            return true;
                    }

                    if (0x02BB <= ch && ch <= 0x02C1)
                    {
                        return true;
                    }
                }

                switch (Char.GetUnicodeCategory(ch))
                {
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.LowercaseLetter:
                    case UnicodeCategory.TitlecaseLetter:
                    case UnicodeCategory.OtherLetter:
                    case UnicodeCategory.LetterNumber:
                        return true;
                    case UnicodeCategory.ModifierLetter:
                    case UnicodeCategory.NonSpacingMark:
                    case UnicodeCategory.SpacingCombiningMark:
                    case UnicodeCategory.EnclosingMark:
                    case UnicodeCategory.DecimalDigitNumber:
                        return !first;
                    default:
                        return false;
                }
        }
    }

    private bool IsWhiteSpace(int ch)
    {
        switch (ch)
        {
            case '\x0009':
            case '\x000A':
            case '\x000D':
            case '\x0020':
                return true;
        }

        return false;
    }

    public void SkipWhitespace()
    {
        ConsumeWhitespace(false);
    }

    /// <summary>
    /// If something other than a tag or end of input follows, the whitespace is part of character
    /// data, so parsedText is cleared.
    /// </summary>
    private void ReadWhitespace()
    {
        while (IsWhiteSpace(PeekChar()))
        {
            other.Append((char)ReadChar());
        }

        if (PeekChar() != '<' && PeekChar() >= 0)
        {
            parsedText = false;
        }
    }

    /// <summary>
    /// With expected set, at least one whitespace character must be present or an error is thrown;
    /// otherwise any amount, including none, is skipped.
    /// </summary>
    public void ConsumeWhitespace(bool expected)
    {
        while (IsWhiteSpace(PeekChar()))
        {
            ReadChar();
            if (expected)
            {
                expected = false;
            }
        }

        if (expected)
        {
            throw CreateError("Whitespace is expected");
        }
    }

    private int PeekChar() => input.Peek();

    private int ReadChar()
    {
        int ch = input.Read();
        if (ch == 0xA)
        {
            startNewLine = true;
        }

        if (startNewLine)
        {
            lineNumber++;
            linePosition = 1;
            startNewLine = false;
        }
        else
        {
            linePosition++;
        }

        return ch;
    }

    /// <summary>
    /// End of input gives the generic error listing open elements; any other mismatch names both
    /// characters.
    /// </summary>
    public void ExpectChar(int expected)
    {
        int ch = ReadChar();
        if (ch < 0)
        {
            throw CreateError();
        }

        if (ch != expected)
        {
            throw CreateError(string.Format("'{0}' is expected instead of '{1}'", (char)expected, (char)ch));
        }
    }

    /// <summary>
    /// The end character is consumed but not returned. With returnEntities set, '&amp;' sequences
    /// are expanded. End of input before end is an error.
    /// </summary>
    private string ReadUntil(char end, bool returnEntities)
    {
        while (true)
        {
            if (PeekChar() < 0)
            {
                throw CreateError();
            }

            char ch = (char)ReadChar();
            if (ch == end)
            {
                break;
            }

            if (returnEntities && ch == '&')
            {
                Entity();
            }
            else
            {
                other.Append(ch);
            }
        }

        // The whole buffer is returned, which holds only this value because every caller flushes
        // pending text first.
        string chars = other.ToString();
        other.Length = 0;
        return chars;
    }

    public string ReadName()
    {
        int i = 0;
        // The first character is checked with the stricter rule. The loop then stops at the first
        // invalid character and leaves it unread.
        if (PeekChar() < 0 || !IsNameChar((char)PeekChar(), true))
        {
            throw CreateError("Invalid XML name");
        }

        int peeked;
        while ((peeked = PeekChar()) >= 0)
        {
            var ch = (char)peeked;
            if (!IsNameChar(ch, false))
            {
                break;
            }

            if (i == nameBuffer.Length)
            {
                var temp = new char[i * 2];
                Array.Copy(nameBuffer, 0, temp, 0, i);
                nameBuffer = temp;
            }

            nameBuffer[i++] = ch;
            ReadChar();
        }

        if (i == 0)
        {
            throw CreateError("Unable to read XML name");
        }

        return new string(nameBuffer, 0, i);
    }

    /// <summary>
    /// Runs BeginDocument, then ParseNode until input ends, then a final Flush of trailing text, a
    /// check that no element is still open, EndDocument and finally Reset.
    /// </summary>
    public void Parse(TextReader reader, IMarkupHandler sink)
    {
        input = reader;
        this.sink = sink;
        sink.BeginDocument(this);
        while (PeekChar() >= 0)
        {
            ParseNode();
        }

        Flush();
        if (elemStk.Count > 0)
        {
            throw CreateError($"Element {elemStk.Peek()} not closed");
        }

        sink.EndDocument(this);
        Reset();
    }

    private void Reset()
    {
        lineNumber = 1;
        linePosition = 0;

        sink = null;
        input = null;

        elemStk.Clear();
        elnsStk.Clear();

        sattrs.Clear();
        other.Length = 0;

        lastKnownEncoding = null;
        parsedText = false;
    }

    /// <summary>
    /// Leading whitespace counts as whitespace only when nothing was buffered before it, so text
    /// followed by spaces stays Characters.
    /// </summary>
    public void ParseNode()
    {
        if (IsWhiteSpace(PeekChar()))
        {
            if (other.Length == 0)
            {
                parsedText = true;
            }

            ReadWhitespace();
        }

        if (PeekChar() != '<')
        {
            CharData();
            return;
        }

        ExpectChar('<');
        switch (PeekChar())
        {
            // In the body of a processing instruction, a '?' not followed by '>' is kept: <?t
            // a?b?> gives target t and value a?b.
            case '?':
            {
                Flush();
                ExpectChar('?');
                string target = ReadName();
                SkipWhitespace();
                string val = string.Empty;
                if (PeekChar() != '?')
                {
                    while (true)
                    {
                        val += ReadUntil('?', false);
                        if (PeekChar() == '>')
                        {
                            break;
                        }

                        val += '?';
                    }
                }

                sink.ProcessingInstruction(target, val);
                ExpectChar('>');
                break;
            }
            // <![CDATA[ opens a CDATA section and <!- a comment; any other name, DOCTYPE included,
            // throws.
            case '!':
                ExpectChar('!');
                if (PeekChar() == '[')
                {
                    ExpectChar('[');
                    if (ReadName() != "CDATA")
                    {
                        throw CreateError("CDATA is expected");
                    }

                    ExpectChar('[');
                    // CDATA is reported as Characters even when it is only whitespace. It stays
                    // buffered, so it joins the text around it.
                    parsedText = false;
                    CData();
                    break;
                }

                if (PeekChar() == '-')
                {
                    Comment();
                    break;
                }

                if (ReadName() != "DOCTYPE")
                {
                    throw CreateError(StringTable4.Get(-661696020));
                }

                throw CreateError("Doctype is not supported");
            // The top element is popped before the names are compared. The encoding of the
            // enclosing element, or null at top level, becomes current again.
            case '/':
            {
                Flush();
                if (elemStk.Count == 0)
                {
                    throw CreateError();
                }

                ExpectChar('/');
                string gi = ReadName();
                SkipWhitespace();
                string popped = (string)elemStk.Pop();
                elnsStk.Pop();
                if (elnsStk.Count > 0)
                {
                    lastKnownEncoding = (string)elnsStk.Peek();
                }
                else
                {
                    lastKnownEncoding = null;
                }

                if (gi != popped)
                {
                    throw CreateError($"Element {popped} not matched by {gi}");
                }

                sink.EndElement(gi);
                ExpectChar('>');
                break;
            }
            // The handler receives the shared attribute list, which is cleared as soon as
            // StartElement returns. A trailing '/' ends the element at once without pushing it.
            default:
            {
                Flush();
                string gi = ReadName();
                while (PeekChar() != '>' && PeekChar() != '/')
                {
                    Attribute(sattrs);
                }

                sink.StartElement(gi, sattrs);
                sattrs.Clear();
                SkipWhitespace();
                if (PeekChar() == '/')
                {
                    ReadChar();
                    sink.EndElement(gi);
                }
                else
                {
                    elemStk.Push(gi);
                    elnsStk.Push(lastKnownEncoding);
                }

                ExpectChar('>');
                break;
            }
        }
    }

    /// <summary>
    /// Called before each tag or instruction but not around comments or CDATA, so text split by
    /// those arrives as one event.
    /// </summary>
    private void Flush()
    {
        if (other.Length == 0)
        {
            return;
        }

        if (parsedText)
        {
            sink.Whitespace(other.ToString());
        }
        else
        {
            sink.Characters(other.ToString());
        }

        other.Length = 0;
        parsedText = false;
    }

    /// <summary>
    /// Stops at '&lt;' or end of input and leaves the '&lt;' for ParseNode.
    /// </summary>
    private void CharData()
    {
        parsedText = false;
        while (true)
        {
            int ch = PeekChar();
            switch (ch)
            {
                case -1:
                    return;
                case '&':
                    ReadChar();
                    Entity();
                    break;
                case '<':
                    return;
                default:
                    other.Append((char)ReadChar());
                    break;
            }
        }
    }

    /// <summary>
    /// Called after '&amp;' is consumed. A numeric reference ends at the first non-digit, and its
    /// ';' is consumed only if present. A named reference needs ';', and only the five predefined
    /// names are known.
    /// </summary>
    private void Entity()
    {
        if (PeekChar() == '#')
        {
            ReadChar();
            other.Append((char)CharRef());
            if (PeekChar() == ';')
            {
                ReadChar();
            }

            return;
        }

        string entity = ReadName();
        ExpectChar(';');

        if (entity == "amp")
        {
            other.Append('&');
        }
        else if (entity == "quot")
        {
            other.Append('\"');
        }
        else if (entity == "apos")
        {
            other.Append('\'');
        }
        else if (entity == "lt")
        {
            other.Append('<');
        }
        else if (entity == "gt")
        {
            other.Append('>');
        }
        else
        {
            throw CreateError("Entity not (yet?) implemented");
        }
    }

    /// <summary>
    /// Stops at the first non-digit: &amp;#x41; gives 4*16+1 = 65 and &amp;#65; gives 65, both 'A'.
    /// No digits yield 0.
    /// </summary>
    private int CharRef()
    {
        int num = 0;
        if (PeekChar() == 'x')
        {
            ReadChar();
            int ch;
            while ((ch = PeekChar()) >= 0)
            {
                if (ch >= 0x30 && ch <= 0x39)
                {
                    num = (num << 4) + ch - 0x30;
                }
                else if (ch >= 0x0041 && ch <= 0x0046)
                {
                    num = (num << 4) + ch - 0x0041 + 0x0A;
                }
                else if (ch >= 0x0061 && ch <= 0x0066)
                {
                    num = (num << 4) + ch - 0x0061 + 0x0A;
                }
                else
                {
                    break;
                }

                ReadChar();
            }
        }
        else
        {
            int ch;
            while ((ch = PeekChar()) >= 0)
            {
                if (ch >= 0x30 && ch <= 0x39)
                {
                    num = num * 10 + ch - 0x30;
                }
                else
                {
                    break;
                }

                ReadChar();
            }
        }

        return num;
    }

    /// <summary>
    /// Whitespace must come before each attribute, so &lt;a b='1'c='2'&gt; is rejected; whitespace
    /// before '/' or '&gt;' just returns. Either quote style is accepted and entities are expanded.
    /// </summary>
    private void Attribute(AttributeList attrs)
    {
        ConsumeWhitespace(true);
        if (PeekChar() == '/' || PeekChar() == '>')
        {
            return;
        }

        string name = ReadName();
        SkipWhitespace();
        ExpectChar('=');
        SkipWhitespace();
        int quote = ReadChar();
        string val;
        if (quote == '\"')
        {
            val = ReadUntil('\"', true);
        }
        else if (quote == '\'')
        {
            val = ReadUntil('\'', true);
        }
        else
        {
            throw CreateError("Attribute has no quotes");
        }

        if (name == "encoding")
        {
            // The element is pushed only after its attributes are read, so it records its own
            // encoding value.
            lastKnownEncoding = val;
        }

        attrs.Add(name, val);
    }

    /// <summary>
    /// A run of ']' is held back until the next character shows whether it closes the section. For
    /// a]]]&gt; the count reaches 3, '&gt;' ends the section and 3 - 2 = 1 bracket is kept, giving
    /// a]; a single ']' before '&gt;' stays text.
    /// </summary>
    private void CData()
    {
        int braces = 0;
        while (true)
        {
            if (PeekChar() < 0)
            {
                throw CreateError();
            }

            var ch = (char)ReadChar();
            if (ch == ']')
            {
                ++braces;
                continue;
            }

            if (ch == '>' && braces > 1)
            {
                for (int i = braces; i > 2; --i)
                {
                    other.Append(']');
                }

                return;
            }

            for (int i = 0; i < braces; ++i)
            {
                other.Append(']');
            }

            braces = 0;

            other.Append(ch);
        }
    }

    /// <summary>
    /// The comment text is discarded. The first -- must be followed by '&gt;', so -- inside a
    /// comment is an error.
    /// </summary>
    private void Comment()
    {
        ExpectChar('-');
        ExpectChar('-');
        while (true)
        {
            if (PeekChar() < 0)
            {
                throw CreateError();
            }

            if (ReadChar() != '-')
            {
                continue;
            }

            if (ReadChar() == '-')
            {
                break;
            }
        }

        if (ReadChar() != '>')
        {
            throw CreateError("Comments can't contain '--'");
        }
    }

    /// <summary>
    /// Gives read access to a start tag's attributes by position or by name.
    /// </summary>
    public interface IAttributeSource
    {
        string GetValueAt(int index);

        string GetNameAt(int index);

        string GetValue(string name);

        string[] GetNames();
    }

    /// <summary>
    /// The parser passes itself to BeginDocument and EndDocument.
    /// </summary>
    public interface IMarkupHandler
    {
        void BeginDocument(MarkupParser2 parser);

        void EndDocument(MarkupParser2 parser);

        void StartElement(string name, IAttributeSource attributes);

        void EndElement(string name);

        void ProcessingInstruction(string name, string val);

        void Characters(string s);

        void Whitespace(string s);
    }

    private sealed partial class AttributeList : IAttributeSource
    {
        private ArrayList values = new ArrayList();
        private ArrayList names = new ArrayList();

        public AttributeList() { }
    }
}
