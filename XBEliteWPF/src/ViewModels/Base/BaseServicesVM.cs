using JalraLia.NET.Common.ViewModel.BindableBase;
using Unity;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// Base of the view models that work with the program's services: it takes them from the
    /// Unity container the start made.
    /// </summary>
    public abstract class BaseServicesVM : ZBindableBase
    {
        protected IUnityContainer UnityContainer { get; }

        public IGamepadService GamepadService { get; }

        protected BaseServicesVM(IUnityContainer uc)
        {
            UnityContainer = uc;
            GamepadService = uc.Resolve<IGamepadService>();
        }
    }
}
