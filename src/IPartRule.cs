/// <summary>
/// A rule that an IArtifactSource gives for its parts.
/// </summary>
internal interface IPartRule
{
}
