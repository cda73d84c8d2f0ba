namespace Dratavo.Overlay
{
    /// <summary>
    /// A component active in the overlay, loaded by OverlayComponentManager and disposed when unloaded.
    /// </summary>
    public interface IOverlayComponent : System.IDisposable
    {
    }
}
