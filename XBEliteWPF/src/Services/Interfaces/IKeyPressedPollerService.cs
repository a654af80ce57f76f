/*
 * Declares a poller contract that takes IKeyPressedEventHandler subscribers and can be started,
 * stopped or suspended, with a settings flag controlling whether polling is allowed.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IKeyPressedPollerService
    {
        bool IsPollingAllowedViaSettings { get; set; }

        void Subscribe(IKeyPressedEventHandler listener);
        void Unsubscribe(IKeyPressedEventHandler listener);
        /// <summary>
        /// onlyInCurrentApp defaults to true, so a call with no argument passes true.
        /// </summary>
        void StartPolling(bool onlyInCurrentApp = true);
        void StopPolling();

        void SuspendPollingUntilStarted();
    }
}
