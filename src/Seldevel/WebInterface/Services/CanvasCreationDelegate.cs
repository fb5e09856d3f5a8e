namespace Seldevel.WebInterface.Services
{
    /// <summary>
    /// The host's hook for making a drawing canvas, handed to the web back end at start.
    /// </summary>
    public delegate void CanvasCreationDelegate();
}
