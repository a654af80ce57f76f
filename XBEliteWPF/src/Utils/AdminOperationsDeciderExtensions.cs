/*
 * Wraps the admin operations in user-facing flows. Each entry point first asks for confirmation in
 * a message box, then runs stop, install or start steps through the container's decider, where 0
 * means success and any other int is an error code. A cancel becomes code 1223 and ends the
 * application. Every flow finishes in CheckForKnownInstallServiceOrDriverErrors, which turns the
 * code into a message, shuts down on failure and returns whether the caller may go on.
 */
using System;
using System.Text;

using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Windows;
using XBEliteWPF.Infrastructure;
using JalraLia.NET.Common.DSBaseApp;

namespace XBEliteWPF.Utils
{
    public static class AdminOperationsDeciderExtensions
    {
        /// <summary>
        /// Returns true only when every checked step reported 0. With serviceAlreadyInstalled set,
        /// the prompt and button switch to the update wording and services are stopped first; a
        /// non-zero stop result skips the install and becomes the result. The final start runs only
        /// if restartService is set and the install returned 0, and its own result is not part of
        /// the return value.
        /// </summary>
        public static bool TryInstallService(this IAdminOperationsDeciderContainer zis, bool serviceAlreadyInstalled = false, bool restartService = false)
        {
            int installRes = 0;
            int startRes = 0;
            if (DTMessageBox.Show(DTLocalization.GetString(serviceAlreadyInstalled ? 11782 : 11783), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, serviceAlreadyInstalled ? "Update" : "Install", true) == MessageBoxResult.OK)
            {
                // stop services, if was installed
                if (serviceAlreadyInstalled)
                    installRes = zis.AdminOperationsDecider.StopSystemServices();
                if (installRes == 0)
                {
                    // install services
                    startRes = zis.AdminOperationsDecider.InstallServices();

                    // restart services, if was installed and necessary to restart
                    if (startRes == 0 && restartService)
                        zis.AdminOperationsDecider.StartSystemServices();
                }
                else
                    startRes = installRes;
            }
            else
            {
                // After the shutdown request, 1223 still goes through the check below, which has
                // no branch for it and so shows the generic message with that code.
                startRes = 1223; // 1223 - canceled by user
                Application.Current.Shutdown(startRes);
            }

            return CheckForKnownInstallServiceOrDriverErrors(startRes);
        }

        /// <summary>
        /// Unlike the service flow, services are stopped before the driver install whatever
        /// driverAlreadyInstalled says; that flag only picks the prompt and button texts. A
        /// non-zero stop result is returned unchanged, and services are started again only after an
        /// install that returned 0.
        /// </summary>
        public static bool TryInstallDriver(this IAdminOperationsDeciderContainer zis, bool driverAlreadyInstalled = false)
        {
            int installRes = 0;
            if (DTMessageBox.Show(DTLocalization.GetString(driverAlreadyInstalled ? 11784 : 11785), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, DTLocalization.GetString(driverAlreadyInstalled ? 11146 : 11145), true) == MessageBoxResult.OK)
            {
                int stopRes = zis.AdminOperationsDecider.StopSystemServices();
                if (stopRes == 0)
                {
                    // install driver
                    installRes = zis.AdminOperationsDecider.InstallDriver();
                    // restart services, if driver was installed successfully
                    if (installRes == 0)
                        zis.AdminOperationsDecider.StartSystemServices();
                }
                else
                    installRes = stopRes;
            }
            else
            {
                installRes = 1223; // 1223 - canceled by user
                Application.Current.Shutdown(installRes);
            }

            return CheckForKnownInstallServiceOrDriverErrors(installRes);
        }

        /// <summary>
        /// Starts reWASD services if they are not started
        /// </summary>
        public static bool StartServices(this IAdminOperationsDeciderContainer zis)
        {
            int startRes = 0;
            if (DTMessageBox.Show(DTLocalization.GetString(11786), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, DTLocalization.GetString(11681), true) == MessageBoxResult.OK)
            {
                startRes = zis.AdminOperationsDecider.StartSystemServices();

            }
            else
            {
                startRes = 1223; // 1223 - canceled by user
                Application.Current.Shutdown(startRes);
            }

            return CheckForKnownInstallServiceOrDriverErrors(startRes);
        }

        /// <summary>
        /// Returns true for 0. Any other value shows one message, chosen by exact code with a
        /// formatted generic message as the fallback. It then asks the application to exit with
        /// that code as its exit code and returns false. For 0xBC2 the application-wide reboot flag
        /// is set before the message.
        /// </summary>
        private static bool CheckForKnownInstallServiceOrDriverErrors(int installResult)
        {
            if (installResult == 0)
                return true;

            if (installResult == 0x2E4)
            {
                DTMessageBox.Show(DTLocalization.GetString(11787), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (installResult == 0xBC2)
            {
                // reboot required after installing drivers
                DSBaseApplication.IsRebootRequired = true;
                DTMessageBox.Show(DTLocalization.GetString(11788), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (installResult == 0x5B4)
            {
                DTMessageBox.Show(DTLocalization.GetString(11789), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (installResult == -536870333)
            {
                DTMessageBox.Show(DTLocalization.GetString(11790), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                DTMessageBox.Show(String.Format(DTLocalization.GetString(11791), installResult), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            Application.Current.Shutdown(installResult);
            return false;
        }
    }
}
