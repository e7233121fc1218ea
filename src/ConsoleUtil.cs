/// <summary>
/// Console module; nothing calls it beyond registering it.
/// </summary>
public class ConsoleUtil : Zenlarel.Module
{
}
