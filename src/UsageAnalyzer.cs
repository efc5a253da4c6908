/// <summary>
/// Decides whether a target symbol touches anything that sits inside certain parent scopes, and
/// stores the result as a flag. SetTarget must be called before Refresh, because ComputeEnabled
/// dereferences the target. Refresh first checks the target's symbol entries, and only when
/// IsTrivial holds does it go on to scan the locals and the instruction nodes. On the first
/// conversion-opcode check a writer is built from the ConfigBuilder, attached to the target current
/// at that time, and then cached for reuse.
/// </summary>
internal sealed class UsageAnalyzer {
    private ConfigBuilder _configBuilder;
    private SymbolNode3 _target;
    private bool _enabled;
    private ICesWriter _writer;
    public UsageAnalyzer(ConfigBuilder a) {
        _configBuilder = a;
    }
    /// <summary>
    /// Walks parent links upward and returns true at the first ScopeNode2, CloneableNode or
    /// GenericInstanceSignature. When the item is not a ChainLink, including null, the as-cast
    /// yields null and the walk ends with false.
    /// </summary>
    private static bool IsInRestrictedScope(ScopedItem a) {
        while (true) {
            ChainLink link = (object)a as ChainLink;
            if (link == null) {
                break;
            }
            if ((object)link is ScopeNode2) {
                return true;
            }
            if ((object)link is CloneableNode) {
                return true;
            }
            if ((object)link is GenericInstanceSignature) {
                return true;
            }
            a = link.GetParent();
        }
        return false;
    }
    /// <summary>
    /// A null entry list counts as having no entries, so the result is false.
    /// </summary>
    private static bool HasRestrictedEntry(AttributeProvider a) {
        if (a.GetSymbolEntries() != null) {
            foreach (SymbolEntry entry in a.GetSymbolEntries()) {
                if (IsInRestrictedScope(entry.GetOwner())) {
                    return true;
                }
            }
        }
        return false;
    }
    public SymbolNode3 GetTarget() {
        return _target;
    }
    public void SetTarget(SymbolNode3 a) {
        _target = a;
    }
    public bool IsEnabled() {
        return _enabled;
    }
    private void SetEnabled(bool a) {
        _enabled = a;
    }
    public void Refresh() {
        this.SetEnabled(ComputeEnabled());
    }
    private bool ComputeEnabled() {
        // Symbol entries are checked for every target, while locals and instructions are scanned
        // only for targets whose IsTrivial is true.
        if (HasRestrictedEntry((AttributeProvider)this.GetTarget())) {
            return true;
        }
        if (this.GetTarget().IsTrivial()) {
            EntryInfo2 a = this.GetTarget().GetProxy();
            if (a.HasLocals()) {
                foreach (ObjectNode2 local in a.GetLocals()) {
                    if (IsInRestrictedScope(local.GetItem())) {
                        return true;
                    }
                }
            }
            // Checked only when no local matched.
            if (this.UsesUnsafeCode(a)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Scans the nodes in order and returns true on the first match. A match is a Localloc, a
    /// Newobj whose constructor label differs from one string-table entry, an operand in a
    /// restricted scope, a call to a method with restricted entries, or a native-int conversion fed
    /// by a ReferenceNode2 or CloneableNode.
    /// </summary>
    private bool UsesUnsafeCode(EntryInfo2 a) {
        foreach (Node2 node in a.GetNodes()) {
            OpCode2 opCode = node.GetOpCode();
            if (opCode == OpCode2.Localloc) {
                return true;
            }
            if (opCode == OpCode2.Newobj) {
                AttributeProvider constructor = node.GetOperand() as AttributeProvider;
                // A Newobj whose operand is not an AttributeProvider is not matched by this test.
                if (constructor != null && ((NamedElement)constructor).ReadLabel() != StringTable4.GetString(-662455662)) {
                    return true;
                }
            }
            // This operand test runs for every opcode, including Newobj and calls.
            ScopedItem scoped = node.GetOperand() as ScopedItem;
            if (scoped != null && IsInRestrictedScope(scoped)) {
                return true;
            }
            switch (opCode) {
                case OpCode2.Call:
                case OpCode2.Callvirt:
                    AttributeProvider method = node.GetOperand() as AttributeProvider;
                    if (method != null && HasRestrictedEntry(method)) {
                        return true;
                    }
                    break;
                case OpCode2.Conv_I:
                case OpCode2.Conv_Ovf_I:
                case OpCode2.Conv_Ovf_I_Un:
                case OpCode2.Conv_U:
                    // This is the only path that builds the writer, so nodes without these
                    // conversions never create one.
                    FlagSet4 flags = CreateFlags();
                    foreach (ScopedItem item in GetWriter().GetResolver().FindSources(node, 0, flags)) {
                        if ((object)item is ReferenceNode2 || (object)item is CloneableNode) {
                            return true;
                        }
                    }
                    break;
            }
        }
        return false;
    }
    /// <summary>
    /// Later calls return the cached step even after SetTarget changes the target, so the step
    /// stays attached to the first target.
    /// </summary>
    private ICesWriter GetWriter() {
        if (_writer == null) {
            SettingsHolder settings = new SettingsHolder();
            settings.SetEnabled(true);
            IResettable resettable = _configBuilder.Build(settings);
            ItemProcessorStep step = new ItemProcessorStep(null, resettable);
            step.Attach(this.GetTarget());
            this._writer = step;
        }
        return _writer;
    }
    /// <summary>
    /// Builds a new FlagSet4 on each call, with only these two primary flags set.
    /// </summary>
    private static FlagSet4 CreateFlags() {
        FlagSet4 a = new FlagSet4();
        a.SetPrimaryFlag2(true);
        a.SetPrimaryFlag13(true);
        return a;
    }
}
