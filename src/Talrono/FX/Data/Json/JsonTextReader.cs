/*
 * Tokenizes JSON text one character at a time, with a single character of pushback, into braces,
 * brackets, separators, comments, whitespace, quoted strings and bare primitives. The TextReader
 * is taken from the JsonInput lazily on the first Read. A stack of scopes tracks nesting for
 * Depth, and tracks whether a quoted string in the current container is a property name or a
 * value. Each token records the line and position where it started, for IJsonLineInfo. Any
 * exception during Read moves the reader into the Error state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Talrono.FX.Data.Json
{
    /// <summary>
    /// Represents a reader that provides fast, non-cached, forward-only access to serialized Json data.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class JsonTextReader : JsonReader, IJsonLineInfo, ISourceLocated
    {
        private sealed partial class Scope
        {
            private JsonTokenType currentState;
            private bool isObjectKey;
        }

        private JsonInput inputInfo;
        private bool closeInput;
        private string sourceUri;
        private TextReader reader;
        /// <summary>
        /// The constructor pushes a root scope, so Depth starts at 0; '{' and '[' push a scope and
        /// '}' and ']' pop one.
        /// </summary>
        private readonly Stack<Scope> stack = new Stack<Scope>();
        private int maxCharactersInDocument;
        /// <summary>
        /// Counted only when maxCharactersInDocument is nonzero, since zero disables the limit.
        /// </summary>
        private int charactersRead;
        private bool allowComments;
        private bool ignoreComments;
        private bool ignoreWhitespace;
        /// <summary>
        /// Lines are 1-based; position is the count of characters read on the current line, so it
        /// is 0 before any character.
        /// </summary>
        private int lineNumber;
        private int position;
        private bool isEOF;
        private JsonReadState readstate;
        private JsonTokenType currentState;
        private string currentValue;
        private int tokenLineNumber;
        private int tokenPosition;
        /// <summary>
        /// Holds at most one pushed-back character, which the next character read returns before
        /// touching the underlying reader.
        /// </summary>
        private char? peekChar = null;

        internal JsonTextReader(JsonInput inputInfo, JsonReaderSettings settings)
        {
            this.inputInfo = inputInfo;

            if (settings == null)
            {
                settings = new JsonReaderSettings();
                settings.CloseInput = true;
            }

            // The input is closed either when the settings ask for it or when the input reports
            // owning its file; a null settings object means CloseInput is true.
            this.closeInput = (settings.CloseInput || this.inputInfo.OwnsFile());
            this.maxCharactersInDocument = settings.MaxCharactersInDocument;
            this.allowComments = settings.AllowComments;
            this.ignoreComments = settings.IgnoreComments;
            this.ignoreWhitespace = settings.IgnoreWhitespace;
            this.sourceUri = this.inputInfo.GetPath();
            this.lineNumber = 1;
            ResetPosition();
            // Pushes the root scope, whose container type is whatever currentState holds at
            // construction.
            PushContext();
        }

        private void ResetPosition()
        {
            this.position = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The base Dispose calls Close first when the reader is not already Closed, so the
            // streams may be closed before being disposed here.
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.closeInput)
                {
                    // After the first read, inputInfo is null because SetStartOfToken hands it
                    // off, which is why both members use null-conditional calls.
                    this.inputInfo?.Dispose();
                    this.reader?.Dispose();
                }
            }
        }

        public override void Close()
        {
            if (this.ReadState == JsonReadState.Closed)
            {
                return;
            }

            if (this.closeInput)
            {
                this.inputInfo?.CloseStreams();
                this.reader?.Close();
            }
            // Resets the token type and value so nothing stale is reported once the reader is
            // closed.
            ClearArtifacts();
            this.readstate = JsonReadState.Closed;
        }

        #region Current State

        /// <summary>
        /// Gets the depth of the current token.
        /// </summary>
        public override int Depth => this.stack.Count - 1;

        /// <summary>
        /// Gets a value indicating whether the reader has reached the end of input.
        /// </summary>
        public override bool Eof => this.isEOF;

        /// <summary>
        /// Gets the read state of the reader.
        /// </summary>
        public override JsonReadState ReadState => this.readstate;

        /// <summary>
        /// Gets the type of the current token.
        /// </summary>
        public override JsonTokenType TokenType => this.currentState;

        /// <summary>
        /// Gets the value of the current token.
        /// </summary>
        public override string Value => this.currentValue;

        #endregion Current State

        #region IJsonLineInfo members

        /// <summary>
        /// Gets a value indicating whether the class can return line information.
        /// </summary>
        /// <returns>
        /// true if Json can provide line information; otherwise false.
        /// </returns>
        public bool HasLineInfo => true;

        /// <summary>
        /// Gets the current line number.
        /// </summary>
        /// <returns>
        /// The current line number or 0 if no line information is available (for example, HasLineInfo returns false).
        /// </returns>
        public int LineNumber => this.tokenLineNumber;

        /// <summary>
        /// Gets the current line position.
        /// </summary>
        /// <returns>
        /// The current line position or 0 if no line information is available (for example, HasLineInfo returns false).
        /// </returns>
        public int LinePosition => this.tokenPosition;

        /// <summary>
        /// Gets the source URI where the Json error occurred.
        /// </summary>
        public string SourceUri => this.sourceUri;

        #endregion IJsonLineInfo members

        private void SaveErrorLocation()
        {
            this.tokenLineNumber = this.lineNumber;
            this.tokenPosition = this.position;
        }

        private void SetStartOfToken()
        {
            if (this.readstate == JsonReadState.Initial)
            {
                if (this.reader == null)
                {
                    this.reader = this.inputInfo.GetReader();
                    // The input is dropped once its reader is obtained, so this happens only on
                    // the first call; later states never return to Initial.
                    this.inputInfo = null;
                }
                this.readstate = JsonReadState.Interactive;
            }
        }

        #region Character Reads

        private bool Read(out char ch)
        {
            // A pushed-back character was already counted toward the limit and toward position, so
            // it is returned without counting it again.
            if (this.peekChar.HasValue)
            {
                ch = this.peekChar.Value;
                this.peekChar = null;
            }
            else
            {
                int i = this.reader.Read();
                if (i == -1)
                {
                    // End of input is reported through the false return; ch is set only so the out
                    // parameter is assigned.
                    this.isEOF = true;
                    ch = '\0';
                    return false;
                }
                if (this.maxCharactersInDocument != 0)
                {
                    this.charactersRead++;
                    // With a limit of 10, the 11th character read from the input throws.
                    if (this.charactersRead > this.maxCharactersInDocument)
                    {
                        throw CreateException("ExceededMaxCharactersInDocument");
                    }
                }
                ch = (char)i;
                this.position++;
            }
            return true;
        }

        private void Unread(char ch)
        {
            // Pushback is only one character deep; two Unread calls with no Read in between throw.
            if (this.peekChar != null)
            {
                // this would mean we've read backwards more than once
                throw new InvalidOperationException();
            }

            this.peekChar = new char?(ch);
        }

        #endregion Character Reads

        #region Context

        private Scope PeekContext()
        {
            return this.stack.Peek();
        }

        private Scope PushContext()
        {
            Scope context = new Scope();
            // Records currentState at push time; callers set currentState to BeginObject or
            // BeginArray first, so the scope knows its container kind.
            context.ContainerType = this.currentState;
            this.stack.Push(context);
            return context;
        }

        private void PopContext()
        {
            this.stack.Pop();
        }

        private void ClearArtifacts()
        {
            this.currentState = JsonTokenType.None;
            this.currentValue = null;
        }

        #endregion Context

        /// <summary>
        /// Reads the next token and advances the reader one token.
        /// </summary>
        /// <returns>true if the next token was read successfully; false if there are no more tokens to read.</returns>
        public override bool Read()
        {
            // Any failure marks the reader as Error and rethrows; after that, ReadNextOperand
            // returns false immediately because the state is no longer Interactive.
            try
            {
                if (this.ReadNextOperand())
                {
                    return true;
                }
            }
            catch
            {
                this.readstate = JsonReadState.Error;
                throw;
            }

            // End of input while interactive becomes EndOfFile, so later Read calls return false
            // without touching the input.
            if (this.isEOF && this.readstate == JsonReadState.Interactive)
            {
                this.readstate = JsonReadState.EndOfFile;
            }

            ClearArtifacts();
            return false;
        }

        private bool ReadNextOperand()
        {
            SetStartOfToken();
            // EndOfFile, Error and Closed states all stop reading here.
            if (this.readstate != JsonReadState.Interactive)
            {
                return false;
            }

            char ch;

            for (; ; )
            {
                if (!Read(out ch))
                {
                    return false;
                }
                switch (ch)
                {
                    case '{':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.BeginObject;
                        // Quoted strings in a new object are names until a ':' is seen.
                        PushContext().IsObjectKey = true;
                        return true;
                    case '}':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.EndObject;
                        PopContext();
                        return true;
                    case ':':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.NameSeparator;
                        // The next quoted string in this scope is a value rather than a name.
                        PeekContext().IsObjectKey = false;
                        return true;
                    case ',':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.ValueSeparator;
                        Scope scope = PeekContext();
                        // In an object a comma starts the next name; in an array the flag is left
                        // unchanged.
                        if (scope.ContainerType == JsonTokenType.BeginObject)
                        {
                            scope.IsObjectKey = true;
                        }
                        return true;
                    case '[':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.BeginArray;
                        PushContext();
                        return true;
                    case ']':
                        SaveErrorLocation();
                        this.currentState = JsonTokenType.EndArray;
                        PopContext();
                        return true;
                    case '/':
                        // When '/' does not start a comment, or input ends right after it, control
                        // falls through to ReadUnquoted, which returns false for '/' so the
                        // InvalidToken exception is raised.
                        if (ReadComment(ch))
                        {
                            if (this.ignoreComments)
                            {
                                continue;
                            }
                            return true;
                        }
                        break;
                    default:
                        if (JsonConvert.IsWhitespaceChar(ch))
                        {
                            SaveWhitespace(ch);
                            // When whitespace is ignored SaveWhitespace produces no token, so the
                            // loop moves on to the next character.
                            if (this.ignoreWhitespace)
                            {
                                continue;
                            }
                            return true;
                        }
                        break;
                } // switch

                if (ReadUnquoted(ch))
                {
                    return true;
                }

                throw CreateException("InvalidToken", ch);
            }
        }

        private bool ReadComment(char ch)
        {
            // The comment's recorded location is that of the '/' already read, before the second
            // character is read.
            SaveErrorLocation();

            char nextChar;
            if (!this.Read(out nextChar))
            {
                return false;
            }

            switch (nextChar)
            {
                case '*':
                    this.ReadMultilineComment();
                    return true;
                case '/':
                    this.ReadLineComment();
                    return true;
            }

            // not a comment
            this.Unread(nextChar);
            return false;
        }

        private void CheckAllowComments()
        {
            if (!this.allowComments)
            {
                throw CreateException("UnexpectedCharacter");
            }
        }

        private void ReadLineComment()
        {
            CheckAllowComments();
            StringBuilder sb = new StringBuilder();

            char c;
            while (this.Read(out c))
            {
                // The line break is pushed back instead of being consumed, so the following
                // whitespace token holds it and counts the line there; the value excludes the
                // leading "//".
                if (c == '\n' || c == '\r')
                {
                    this.Unread(c);
                    break;
                }
                WriteTextPosition(c);
                sb.Append(c);
            }

            this.currentState = JsonTokenType.LineComment;
            this.currentValue = sb.ToString();
        }

        private void ReadMultilineComment()
        {
            CheckAllowComments();
            StringBuilder sb = new StringBuilder();

            bool preStar = false;
            for (; ; )
            {
                char c;
                if (!this.Read(out c))
                {
                    throw CreateException("UnterminatedComment");
                }
                WriteTextPosition(c);
                if (preStar)
                {
                    if (c == '/')
                    {
                        // done
                        break;
                    }

                    // not done
                    sb.Append('*');
                    preStar = false;
                }

                if (c == '*')
                {
                    preStar = true;
                }
                else
                {
                    sb.Append(c);
                }
            }

            this.currentState = JsonTokenType.InlineComment;
            this.currentValue = sb.ToString();
        }

        private bool ReadUnquoted(char ch)
        {
            switch (ch)
            {
                case '\"':
                case '\'':
                    {
                        // the beginning of a string
                        ReadString(ch);
                        return true;
                    }
                case '/':
                    {
                        // this could be a comment
                        return false;
                    }
                default:
                    {
                        // A bare primitive such as a number or literal starts with the character
                        // already read and runs until a terminator or end of input. For example,
                        // "true}" yields "true" and pushes back '}' for the next Read.
                        SaveErrorLocation();
                        StringBuilder sb = new StringBuilder();

                        sb.Append(ch);

                        while (this.Read(out ch))
                        {
                            // Each character after the first is checked as a terminator here; any
                            // other character must pass CheckValidCharacter or reading throws.
                            if (IsPrimitiveTerminator(ch))
                            {
                                // done
                                Unread(ch);
                                break;
                            }
                            sb.Append(ch);
                        }

                        this.currentState = JsonTokenType.Primitive;
                        this.currentValue = sb.ToString();

                        return true;
                    }
            }
        }

        private bool IsPrimitiveTerminator(char ch)
        {
            switch (ch)
            {
                // The terminator is pushed back by the caller, so it becomes or begins the next
                // token.
                case ',':
                case '/':
                case ']':
                case '}':
                    return true;

                default:
                    if (JsonConvert.IsWhitespaceChar(ch))
                    {
                        return true;
                    }

                    CheckValidCharacter(ch);
                    return false;
            }
        }

        private void CheckValidCharacter(char ch)
        {
            if (IsValidPrimitiveChar(ch))
            {
                return;
            }

            throw CreateException("UnexpectedCharacter", ch);
        }

        private static bool IsValidPrimitiveChar(char ch)
        {
            switch (ch)
            {
                case '+':
                case '-':
                case '.':
                case '_':
                    return true;
                default:
                    // Letters and digits are tested with char.IsLetterOrDigit, so non-ASCII
                    // letters and digits are accepted too.
                    return char.IsLetterOrDigit(ch);
            }
        }

        private void WriteTextPosition(char ch)
        {
            // Only '\n' advances the line, so a lone '\r' does not start a new line. The position
            // is reset after Read has already counted the '\n', so the next character on the new
            // line is position 1.
            if (ch == '\n')
            {
                this.lineNumber++;
                // next line starts at char 0
                ResetPosition();
            }
        }

        private void SaveWhitespace(char ch)
        {
            SaveErrorLocation();

            // No text is collected when whitespace is ignored, but line counting still runs for
            // every character.
            StringBuilder sb = (this.ignoreWhitespace ? null : new StringBuilder());

            // first char has already been read
            WriteTextPosition(ch);
            if (sb != null)
            {
                sb.Append(ch);
            }

            while (true)
            {
                char c;
                if (!this.Read(out c))
                {
                    break;
                }

                if (!JsonConvert.IsWhitespaceChar(c))
                {
                    this.Unread(c);
                    break;
                }

                // keep going
                WriteTextPosition(c);
                if (sb != null)
                {
                    sb.Append(c);
                }
            }

            // Whitespace produces a token only when it is not ignored; otherwise currentState and
            // currentValue are left unchanged.
            if (sb != null)
            {
                this.currentValue = sb.ToString();
                this.currentState = JsonTokenType.Whitespace;
            }
        }

        private void ReadString(char quotechar)
        {
            SaveErrorLocation();

            // The value keeps the quotes and escape sequences exactly as written. For example,
            // 'a\'b' quoted with single quotes yields the seven characters ' a \ ' b ' unchanged.
            StringBuilder sb = new StringBuilder();

            // first quote has already been read
            sb.Append(quotechar);

            bool nextCharMustBeEscaped = false;

            // now read the text and look for escaped as we go
            while (true)
            {
                char ch;
                if (!Read(out ch))
                {
                    // Input ending before the closing quote throws.
                    throw CreateException("UnterminatedString");
                }

                sb.Append(ch);

                // The character after a backslash is kept without being tested, so an escaped
                // quote does not end the string.
                if (nextCharMustBeEscaped)
                {
                    nextCharMustBeEscaped = false;
                    continue;
                }

                if (ch == '\\')
                {
                    nextCharMustBeEscaped = true;
                    continue;
                }

                if (ch == quotechar)
                {
                    break;
                }
            }

            // The top scope decides the token kind: in {"k":"v"}, "k" is a Name because '{' set
            // the key flag, and "v" is a Primitive because ':' cleared it.
            this.currentState = (PeekContext().IsObjectKey
                ? JsonTokenType.Name
                : JsonTokenType.Primitive);
            this.currentValue = sb.ToString();
        }

        private JsonException CreateException(string message)
        {
            // Reports the reader's current line and position, where reading stopped, rather than
            // the saved token start.
            return new JsonException(message, this.lineNumber, this.position, this.sourceUri);
        }
        private JsonException CreateException(string format, params object[] args)
        {
            return CreateException(string.Format(format, args));
        }
    }
}
