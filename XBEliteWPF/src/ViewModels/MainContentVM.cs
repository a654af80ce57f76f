using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Commands;
using Unity;
using XBEliteWPF.Controls.XBBindingControls.BindingAnnotation;
using XBEliteWPF.DataModels;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.ViewModels
{
    /// <summary>
    /// The main window's content: the screens of the program, and the key poller that follows the
    /// current controller's buttons while they are shown.
    /// </summary>
    public class MainContentVM : BaseServicesVM, IKeyPressedEventHandler
    {
        private readonly IKeyPressedPollerService _keyPressedPollerService;
        private XBBinding _currentXBBinding;
        private ObservableCollection<BaseMacroAnnotation> _macroAnnotationsList;

        public MainContentVM(IUnityContainer uc, IKeyPressedPollerService keyPressedPollerService, IGameProfilesService gameProfilesService)
            : base(uc)
        {
            InitializeElite2VM = uc.Resolve<InitializeElite2VM>();
            GameProfilesService = gameProfilesService;
            _keyPressedPollerService = keyPressedPollerService;
            _keyPressedPollerService.Subscribe(this);
            _keyPressedPollerService.StartPolling();
        }

        public InitializeElite2VM InitializeElite2VM { get; }

        private DelegateCommand _apply;

        /// <summary>
        /// Applies the current game's current profile (its file) to the current controller's first
        /// slot. It can run while there are both: their changes are followed.
        /// </summary>
        public DelegateCommand ApplyCommand
        {
            get
            {
                if (_apply == null)
                {
                    _apply = new DelegateCommand(Apply, () => GameProfilesService.CurrentGame?.CurrentProfile != null && GamepadService.CurrentGamepad is ControllerVM);
                    ((INotifyPropertyChanged)GamepadService).PropertyChanged += (s, e) => _apply.RaiseCanExecuteChanged();
                    if (GameProfilesService.CurrentGame != null)
                    {
                        GameProfilesService.CurrentGame.PropertyChanged += (s, e) => _apply.RaiseCanExecuteChanged();
                    }
                }
                return _apply;
            }
        }

        private async void Apply()
        {
            ControllerVM controller = (ControllerVM)GamepadService.CurrentGamepad;
            ControllerProfileInfoCollection controllerInfo = new ControllerProfileInfoCollection { ControllerFamily = controller.ControllerFamily };
            controllerInfo.ControllerProfileInfos[0].ControllerType = controller.ControllerType;
            controllerInfo.ControllerProfileInfos[0].Id = controller.ControllerId;
            controllerInfo.ControllerProfileInfos[0].VendorId = controller.VendorId;
            controllerInfo.ControllerProfileInfos[0].ProductId = controller.ProductId;
            await GamepadService.ApplyConfigToSlot(UnityContainer.Resolve<IConfigFileService>(), GameProfilesService.CurrentGame.CurrentProfile.ProfilePath,
                Slot.Slot1, new[] { controllerInfo });
        }

        /// <summary>
        /// The games and their profiles; the profile selector shows the current game's.
        /// </summary>
        public IGameProfilesService GameProfilesService { get; }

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
                    MacroAnnotationsList = MacroAnnotationsListBuilder.Build(value?.SingleActivator.MacroSequence, (GamepadService.CurrentGamepad as ControllerVM)?.ControllerType ?? ControllerTypeEnum.Unknown);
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

        /// <summary>
        /// While a shift modifier of the current profile is edited, the first pressed button becomes
        /// its button and the edit ends; otherwise that button's binding in the current profile is
        /// shown in the binding frame.
        /// </summary>
        public void OnControllerKeyDown(List<GamepadButtonDescription> buttons)
        {
            ProfileVM profile = GameProfilesService.CurrentGame?.CurrentProfile;
            if (profile != null)
            {
                ShiftModificator editedShift = profile.BindingCollection.ShiftModificators.CurrentEditItem;
                if (editedShift != null)
                {
                    editedShift.GamepadButton = buttons[0].Button;
                    profile.BindingCollection.ShiftModificators.CurrentEditItem = null;
                    return;
                }
                CurrentXBBinding = profile.BindingCollection[buttons[0].Button];
            }
        }

        public void OnControllerKeyUp(List<GamepadButtonDescription> buttons)
        {
        }
    }
}
