/*
 * Reads a stream byte by byte through a buffer window holding bytes from absolute offset _buftop
 * onward. Seekable streams are read in chunks of up to 64 KiB, and the window reloads whenever a
 * position falls outside it. Non-seekable streams are kept whole from offset 0, and the buffer
 * doubles as more is read. Positions are absolute, so PeekByte and ReadString save the position
 * and restore it through SeekTo.
 */
using System;
using System.IO;

class StreamReaderEx
{
    public StreamReaderEx(Stream stream, bool leaveOpen)
    {
        _stream = stream;
        _leaveOpen = leaveOpen;

        if (_stream.CanSeek)
        {
            _length = (int)_stream.Length;
            _buflen = Math.Min(_length, 65536);
            // A top of Int32.MaxValue puts offset 0 outside the window, so the SeekTo(0) below
            // loads the first chunk.
            _buftop = Int32.MaxValue;
        }
        else
        {
            _length = _buflen = _buftop = 0;
        }

        _buffer = new byte[_buflen > 0 ? _buflen : 1024];

        if (_length > 0)
            SeekTo(0);
        else
            _bufpos = _buftop = 0;

        // If the first chunk already holds the whole seekable stream, the stream is closed.
        if (_buflen == _length)
        {
            if (_stream.CanSeek)
                CloseStream();
        }
    }

    protected StreamReaderEx(StreamReaderEx r)
    {
        _buffer = r._buffer;
        _buftop = r._buftop;
        _buflen = r._buflen;
        _length = r._length;
        _bufpos = r._bufpos;
        // Ownership of the stream moves to the new reader, and clearing the source's field keeps
        // the source from closing it.
        _stream = r._stream; r._stream = null;
        _leaveOpen = r._leaveOpen;
    }

    protected void CloseStream()
    {
        if (!_leaveOpen && _stream != null)
        {
            _stream.Close();
            _stream = null;
        }
    }

    public virtual int ReadByte()
    {
        if (_bufpos < _buflen)
            return _buffer[_bufpos++];

        // Past the window but inside the data, e.g. top 65536 with 65536 bytes buffered and length
        // 200000 reloads from offset 131072.
        if ((_bufpos + _buftop) < _length)
        {
            SeekTo(_bufpos + _buftop);
            return _buffer[_bufpos++];
        }

        if (_stream != null && !_stream.CanSeek)
        {
            if (Fill() > 0)
                return _buffer[_bufpos++];
        }

        // 65536 lies outside 0–255, which marks that no byte is left.
        return 65536;
    }

    public int PeekByte()
    {
        int pos = GetPosition();
        int ch = ReadByte();
        SeekTo(pos);
        return ch;
    }

    public string ReadString(int begin, int end)
    {
        int pos = 0;

        var buffer = new char[end - begin];

        int save_curpos = GetPosition();

        SeekTo(begin);

        while (GetPosition() < end)
        {
            // Each byte becomes one char, with no text decoding.
            buffer[pos++] = (char)ReadByte();
        }

        SeekTo(save_curpos);
        return new string(buffer, 0, pos);
    }

    public int GetPosition()
    {
        return _buftop + _bufpos;
    }

    public void SeekTo(int value)
    {
        // A non-seekable stream is read ahead until the target is buffered or the stream ends.
        if (value >= _length && _stream != null && !_stream.CanSeek)
        {
            while (value >= _length && Fill() > 0)
                ;
        }

        if (value < 0 || value > _length)
            throw new StreamRangeException("Invalid position: " + value);

        if (value >= _buftop && value < (_buftop + _buflen))
        {
            _bufpos = value - _buftop;
        }
        else if (_stream != null)
        {
            _stream.Seek((long)value, SeekOrigin.Begin);
            _buflen = _stream.Read(_buffer, 0, _buffer.Length);
            _buftop = value;
            _bufpos = 0;
        }
        else
        {
            // The stream is closed and all data is buffered, so this sets the position to the end.
            _bufpos = _length - _buftop;
        }
    }

    int Fill()
    {
        // grow buffer
        int rlen = _buffer.Length - _buflen;
        if (rlen == 0)
        {
            var newBuffer = new byte[_buflen * 2];
            Array.Copy(_buffer, newBuffer, _buflen);
            _buffer = newBuffer;
            rlen = _buflen;
        }

        // fill buffer
        int nc = _stream.Read(_buffer, _buflen, rlen);
        if (nc > 0)
        {
            _buflen += nc;
            // Non-seekable data starts at offset 0, so the known length equals the bytes buffered.
            _length = _buflen;
            return nc;
        }
        else
            return 0;
    }

    byte[] _buffer;
    int _buflen;  // buffer length
    int _bufpos;  // buffer position
    int _buftop;  // buffer data base position in whole file
    int _length;  // basically, file length
    Stream _stream;
    bool _leaveOpen;
}
