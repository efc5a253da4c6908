/// <summary>
/// The owner that a <see cref="RopeLocator"/> points into; the locator only stores and compares it,
/// and no file calls a member of it, so it has none.
/// </summary>
sealed class OwnerRef
{
}
