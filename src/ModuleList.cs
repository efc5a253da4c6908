/// <summary>
/// Collection of AssemblyInfo entries tied to a StateContext.
/// </summary>
internal sealed class ModuleList : System.Collections.ObjectModel.Collection<AssemblyInfo>, IAcceptor {
    private StateContext state;
    public ModuleList(StateContext state) {
        this.state = state;
    }
}
