/*
 * Polls every 100 ms on a dispatcher timer and keeps the last pressed set, so each tick can
 * compare the new set with it and pass listeners only the changes. StartPolling and StopPolling
 * run the timer. SuspendPollingUntilStarted leaves the timer ticking but makes each tick return at
 * once until StartPolling is called again. A tick also does nothing while a poll is still awaited,
 * when the current gamepad is not a ControllerVM, and, if requested, while the main window is not
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// Asks the service, on a timer, for the pressed buttons of the current controller and tells
    /// its subscribers which buttons went down and which came up since the last poll.
    /// </summary>
    public class KeyPressedPollerService : IKeyPressedPollerService
    {
        private const int POLLING_INTERVAL_MS = 100;

        private readonly IXBServiceCommunicator _xbServiceCommunicator;
        private readonly IGamepadService _gamepadService;
        private readonly List<IKeyPressedEventHandler> _listeners = new List<IKeyPressedEventHandler>();
        private readonly DispatcherTimer _timer;
        private List<GamepadButtonDescription> _pressedButtons = new List<GamepadButtonDescription>();
        private bool _onlyInCurrentApp;
        private bool _isSuspended;
        /// <summary>
        /// Set while a poll is awaited. Because the tick handler is async, a slow reply could
        /// otherwise let the next tick start a second, overlapping request.
        /// </summary>
        private bool _isPollInProgress;

        public bool IsPollingAllowedViaSettings { get; set; } = true;

        public KeyPressedPollerService(IXBServiceCommunicator xbServiceCommunicator, IGamepadService gamepadService)
        {
            _xbServiceCommunicator = xbServiceCommunicator;
            _gamepadService = gamepadService;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(POLLING_INTERVAL_MS) };
            _timer.Tick += OnTimerTick;
        }

        public void Subscribe(IKeyPressedEventHandler listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void Unsubscribe(IKeyPressedEventHandler listener)
        {
            _listeners.Remove(listener);
        }

        public void StartPolling(bool onlyInCurrentApp = true)
        {
            _isSuspended = false;
            _onlyInCurrentApp = onlyInCurrentApp;
            // The setting is read only here. Turning it off later leaves a running timer going,
            // and turning it on does nothing until the next StartPolling.
            if (IsPollingAllowedViaSettings)
            {
                _timer.Start();
            }
        }

        public void StopPolling()
        {
            _timer.Stop();
            // Clearing the last set means that, after the next start, every button already held is
            // reported as down.
            _pressedButtons.Clear();
        }

        public void SuspendPollingUntilStarted()
        {
            _isSuspended = true;
        }

        private async void OnTimerTick(object sender, EventArgs e)
        {
            ControllerVM controller = _gamepadService.CurrentGamepad as ControllerVM;
            if (_isSuspended || _isPollInProgress || controller == null || (_onlyInCurrentApp && Application.Current?.MainWindow?.IsActive != true))
            {
                return;
            }

            _isPollInProgress = true;
            List<GamepadButtonDescription> pressedButtons = await _xbServiceCommunicator.GetControllerPressedButtons(controller.ControllerId,
                controller.ControllerType.ConvertEnumToPhysicalType(), controller.ControllerType);
            _isPollInProgress = false;

            // These are set differences by equality. With {A, B} held before and {B, C} now, C is
            // reported down and A up; B, still held, is not reported.
            List<GamepadButtonDescription> buttonsDown = pressedButtons.Except(_pressedButtons).ToList();
            List<GamepadButtonDescription> buttonsUp = _pressedButtons.Except(pressedButtons).ToList();
            _pressedButtons = pressedButtons;
            // A copy of the listener list is iterated, so a listener may subscribe or unsubscribe
            // from inside its handler. Each listener gets the down list before the up list, and an
            // empty list is not sent.
            foreach (IKeyPressedEventHandler listener in _listeners.ToList())
            {
                if (buttonsDown.Count > 0)
                {
                    listener.OnControllerKeyDown(buttonsDown);
                }
                if (buttonsUp.Count > 0)
                {
                    listener.OnControllerKeyUp(buttonsUp);
                }
            }
        }
    }
}
