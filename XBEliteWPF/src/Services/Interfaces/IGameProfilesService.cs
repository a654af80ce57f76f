using XBEliteWPF.Enums;
using XBEliteWPF.ViewModels;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IGameProfilesService
    {
        GameVM CurrentGame { get; set; }

        /// <summary>
        /// Before the current profile is left: unsaved changes are saved or dropped as the user
        /// answers; Cancel stays.
        /// </summary>
        GameChangedResult CheckCanCloseApplication();
    }
}
