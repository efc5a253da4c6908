/// <summary>
/// The product of a setup instance: its kind is the id of the instance's product package.
/// </summary>
internal sealed partial class SetupPackageInfo
{
    public override string ProductKind => packageReference.GetId();
}
