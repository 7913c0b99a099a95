using System;

namespace Orders
{
    /// <summary>
    /// Implemented by the platform: tells the height of the on-screen keyboard as it changes.
    /// </summary>
    public interface IKeyboardServices
    {
        event EventHandler<double> KeyboardHeightChanged;
    }
}
