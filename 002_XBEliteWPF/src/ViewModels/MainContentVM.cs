using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalraLia.NET.Common.ViewModel.BindableBase;
using XBEliteWPF.Controls.XBBindingControls.BindingAnnotation;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.ViewModels
{
    /// <summary>
    /// The main window's content: the screens of the program, and the key poller that follows the
    /// current controller's buttons while they are shown.
    /// </summary>
    public class MainContentVM : ZBindableBase, IKeyPressedEventHandler
    {
        private readonly IKeyPressedPollerService _keyPressedPollerService;
        private XBBinding _currentXBBinding;
        private ObservableCollection<BaseMacroAnnotation> _macroAnnotationsList;

        public MainContentVM(IKeyPressedPollerService keyPressedPollerService)
        {
            _keyPressedPollerService = keyPressedPollerService;
            _keyPressedPollerService.Subscribe(this);
            _keyPressedPollerService.StartPolling();
        }

        /// <summary>
        /// The binding shown in the binding frame; its macro is shown as combo annotations.
        /// </summary>
        public XBBinding CurrentXBBinding
        {
            get { return _currentXBBinding; }
            set
            {
                if (SetProperty(ref _currentXBBinding, value))
                {
                    MacroAnnotationsList = MacroAnnotationsListBuilder.Build(value?.SingleActivator.MacroSequence, ControllerTypeEnum.Unknown);
                }
            }
        }

        public ObservableCollection<BaseMacroAnnotation> MacroAnnotationsList
        {
            get { return _macroAnnotationsList; }
            set { SetProperty(ref _macroAnnotationsList, value); }
        }

        /// <summary>
        /// Polling pauses until StartKeyPoller is called (while a screen that reads the sticks
        /// itself is shown).
        /// </summary>
        public void SuspendKeyPoller()
        {
            _keyPressedPollerService.SuspendPollingUntilStarted();
        }

        public void StartKeyPoller()
        {
            _keyPressedPollerService.StartPolling();
        }

        public void OnControllerKeyDown(List<GamepadButtonDescription> buttons)
        {
        }

        public void OnControllerKeyUp(List<GamepadButtonDescription> buttons)
        {
        }
    }
}
