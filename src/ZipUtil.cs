/// <summary>
/// Zip module; nothing calls it beyond registering it.
/// </summary>
public class ZipUtil : Zenlarel.Module
{
}
