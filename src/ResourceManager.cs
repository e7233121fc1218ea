/// <summary>
/// Resource module; nothing asks it to load anything yet.
/// </summary>
public class ResourceManager : Zenlarel.Module
{
}
