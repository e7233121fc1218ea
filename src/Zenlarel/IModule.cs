namespace Zenlarel
{
    /// <summary>
    /// Marker of the modules the facade registers.
    /// </summary>
    public interface IModule
    {
    }
}
