/// <summary>
/// One binding held in an array holder.
/// </summary>
internal class BindingHolder
{
}
