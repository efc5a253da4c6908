/// <summary>
/// Payload with a compression flag, a count and an array of blocks, each holding items, a key, a
/// validity flag and a signature.
/// </summary>
internal sealed class CompressedPayload : PayloadBase {
    public bool IsCompressed;
    public int Count;
    public CompressedPayload.PayloadBlock[] Blocks;
    public CompressedPayload() {
    }
    public CompressedPayload(uint size) : base(size) {
    }
    /// <summary>
    /// One block entry; all of its fields are public and start at their defaults.
    /// </summary>
    public struct PayloadBlock {
        public Slot2[] Items;
        public BlockKey Key;
        public bool IsValid;
        public TypeSignature Value;
    }
}
