using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// Handler of the Error events of the controls.
    /// </summary>
    public delegate void ControlsErrorEventHandler(object sender, ControlsErrorEventArgs e);
}
