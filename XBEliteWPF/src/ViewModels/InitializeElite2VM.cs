/*
 * View model whose submit command records the current controller as initialized and saves the
 * collection, but only when that controller is an Xbox Elite 2.
 */
using System.Windows;
using Unity;
using Prism.Commands;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.ViewModels
{
	public class InitializeElite2VM : BaseServicesVM
	{
		private DelegateCommand _submit;

		public DelegateCommand SubmitCommand
		{
			get
			{
				// Created on first access and reused afterwards.
				return _submit ?? (_submit = new DelegateCommand(Submit, SubmitCanExecute));
			}
		}

		private bool SubmitCanExecute()
		{
			return true;
		}

		public InitializeElite2VM(IUnityContainer uc)
			: base(uc)
		{
		}

		private void Submit()
		{
			// Any other controller, or none, is ignored and nothing is saved.
			if (GamepadService.CurrentGamepad is ControllerVM controllerVM && controllerVM.IsXboxElite2)
			{
				GamepadService.InitializedDevices.Add(new InitializedDevice(controllerVM.ID));
				GamepadService.SaveInitializedDevicesCollection();
			}
		}
	}
}
