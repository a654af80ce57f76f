/*
 * Declares a listener that gets lists of GamepadButtonDescription on key-down and key-up, and is
 * registered through IKeyPressedPollerService.Subscribe.
 */
using System.Collections.Generic;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IKeyPressedEventHandler
    {
        void OnControllerKeyDown(List<GamepadButtonDescription> buttons);
        void OnControllerKeyUp(List<GamepadButtonDescription> buttons);
    }
}
