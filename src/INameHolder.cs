/// <summary>
/// Gets a name and sets one, with the setter also returning a string.
/// </summary>
interface INameHolder
{
    string GetName();
    string SetName(string name);
}
