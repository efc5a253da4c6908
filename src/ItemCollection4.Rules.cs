/// <summary>
/// Collection of Rule items tied to the ObjectReference given at construction.
/// </summary>
internal sealed class ItemCollection4 : System.Collections.ObjectModel.Collection<Rule> {
    private readonly ObjectReference owner;
    public ItemCollection4(ObjectReference owner) {
        this.owner = owner;
    }
}
