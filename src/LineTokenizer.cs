/*
 * Reads text from a TextReader, keeping a queue of pending lines, a linked list of lines with a
 * current-node cursor, an end-of-input flag and two chunk buffers. A compiled regex is shared by
 * all instances. Dispose disposes the reader passed in, so the tokenizer owns it once constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

sealed partial class LineTokenizer : IDisposable
{
    readonly TextReader m_Reader;
    readonly Queue<string> m_PendingLines = new Queue<string>();
    bool m_EndOfInput;
    ChunkBuffer m_OpenBuffer = new ChunkBuffer(StringTable4.airm(-662222779));
    ChunkBuffer m_CloseBuffer = new ChunkBuffer(StringTable4.airm(-662222762));
    readonly LinkedList<string> m_Lines = new LinkedList<string>();
    LinkedListNode<string> m_CurrentLine;
    Func<string, string> m_Transform;

    static readonly Regex s_Pattern = new Regex(
        StringTable4.airm(-662222734),
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public LineTokenizer(TextReader reader)
    {
        m_Reader = reader;
    }

    int LineNumber { get; set; }

    int Depth { get; set; }

    public void Dispose()
    {
        m_Reader.Dispose();
    }

    partial struct ChunkBuffer
    {
        int m_Position;
        readonly string m_Text;
        readonly int m_Capacity;
        int m_Count;

        public ChunkBuffer(string text)
        {
            // Clearing the whole struct first assigns every field, which C# requires before the
            // constructor can call instance methods such as bejd and lgd.
            this = default(ChunkBuffer);
            m_Text = text;
            m_Capacity = 10000;
            // This overwrites the 10000 set just above, so the capacity is always four times what
            // bejd returns.
            m_Capacity = bejd() * 4;
            lgd();
        }
    }
}
