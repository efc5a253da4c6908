/// <summary>
/// Record stream with Begin and End around node and byte writes and node reads.
/// </summary>
interface IStreamRecord
{
    void Begin();
    void Write(ServiceContext2 context, SymbolNode3? node);
    void WriteBytes(byte[] data);
    bool TryRead(out bool value);
    bool Read(SymbolNode3 node);
    void End();
}
