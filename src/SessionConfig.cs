/*
 * Builds a session key object from a ConfigSource2 in three ordered steps. ReadConfig checks the
 * namespace, then loads three integers, three big numbers and a nonce. ValidateConfig picks the
 * scalar multiplier. Initialize wires up the channels, signer, verifier and responder from those
 * values. The order matters because Initialize reads the loaded keys and the multiplier, and each
 * channel factory reads channels set before it.
 */
using System;
using System.Security.Cryptography;

sealed class SessionConfig : KeyBase
{
    protected int IterationCount;
    protected int FormatMinorVersion;
    protected int ThisVersion;
    BigNumber _localKey;
    protected BigNumber peerKey;
    protected BigNumber sharedKey;
    public BigNumber activeKey;
    protected byte[] nonce;
    IContextSource<CipherContext> _sendChannel;
    IContextSource<IItemCollection> _receiveChannel;
    IContextSource<CipherContext> _ackChannel;

    public SessionConfig(RandomNumberGenerator rng, ConfigSource2 source)
        : base(rng)
    {
        ReadConfig(source);
        ValidateConfig(source);
        Initialize();
    }

    public BigNumber GetLocalKey()
    {
        var self = this;
        return self._localKey;
    }

    protected void SetLocalKey(BigNumber value)
    {
        _localKey = value;
    }

    public IContextSource<CipherContext> GetSendChannel()
    {
        var self = this;
        return self._sendChannel;
    }

    protected void SetSendChannel(IContextSource<CipherContext> value)
    {
        _sendChannel = value;
    }

    public IContextSource<IItemCollection> GetReceiveChannel()
    {
        var self = this;
        return self._receiveChannel;
    }

    protected void SetReceiveChannel(IContextSource<IItemCollection> value)
    {
        _receiveChannel = value;
    }

    public IContextSource<CipherContext> GetAckChannel()
    {
        var self = this;
        return self._ackChannel;
    }

    protected void SetAckChannel(IContextSource<CipherContext> value)
    {
        _ackChannel = value;
    }

    public override string DisplayName => StringTable4.Get(-662497377);

    protected void ReadConfig(ConfigSource2 source)
    {
        string? sNsName = source.ReadNamespace();
        // The namespace must equal DisplayName's string, ignoring case under the current culture;
        // a missing namespace also throws.
        if (sNsName == null || !StringTable4.Get(-662497377).Equals(sNsName, StringComparison.CurrentCultureIgnoreCase))
            throw new ArgumentException(string.Concat(StringTable4.Get(-661678341), sNsName, StringTable4.Get(-661678459)));

        IterationCount = source.ReadInt32(StringTable4.Get(-661678537));
        FormatMinorVersion = source.ReadInt32(StringTable4.Get(-661678534));
        ThisVersion = source.ReadInt32(StringTable4.Get(-661678376));

        SetLocalKey(source.ReadBigNumber(StringTable4.Get(-661678550)));
        peerKey = source.ReadBigNumber(StringTable4.Get(-662452294));
        sharedKey = source.ReadBigNumber(StringTable4.Get(-661678558));

        nonce = source.ReadBytes(StringTable4.Get(-661678380));
    }

    protected void Initialize()
    {
        // The same factory builds the signer from the local key and the send channel from the peer
        // key.
        SetSigner(CreateSendChannel(GetLocalKey()));
        SetSendChannel(CreateSendChannel(peerKey));
        // The ack and receive channels both read the send channel, so it must be set first.
        SetAckChannel(CreateAckChannel());
        SetReceiveChannel(CreateReceiveChannel());
        activeKey = sharedKey;
        // The ack channel also serves as the verifier. The responder comes last because it needs
        // the receive channel and the multiplier.
        SetVerifier(GetAckChannel());
        SetName(DisplayName);
        SetResponder(CreateResponseChannel());
    }

    protected IContextSource<CipherContext> CreateSendChannel(BigNumber key) =>
        new ByteSequence(RandomNumberGenerator, key);

    protected IContextSource<CipherContext> CreateAckChannel() =>
        new IEvaluationContext(
            RandomNumberGenerator,
            GetSendChannel().GetContext(),
            GetSendChannel().GetState(),
            GetLocalKey(),
            sharedKey,
            nonce);

    protected IContextSource<IItemCollection> CreateReceiveChannel() =>
        new NodeFactory2(RandomNumberGenerator, GetSendChannel());

    protected IContextSource<CipherContext> CreateResponseChannel() =>
        new ICurveSettings(RandomNumberGenerator, GetLocalKey(), GetMultiplier(), GetReceiveChannel());

    protected void ValidateConfig(ConfigSource2 source)
    {
        string mode = source.ReadString(StringTable4.Get(-662213399)) ?? StringTable4.Get(-661678418);
        // A mode passes when the default string ends with it, compared under the current culture,
        // so the default and any suffix of it are accepted. A missing mode uses the default.
        if (StringTable4.Get(-661678418).EndsWith(mode))
        {
            SetMultiplier(new NafScalarMultiplier(this));
            return;
        }

        // Any other mode throws and leaves the multiplier unset.
        throw new ArgumentException(string.Concat(StringTable4.Get(-661678262), mode));
    }
}
