/*
 * Lets the reader step its font size up or down by GlobalSetting.ReaderFontSizeIncrement. The new
 * size is stored in settingService.ReaderFontSize. Each step broadcasts the new size through
 * MessagingCenter under "UpdateFontSize" and then re-evaluates the command's CanExecute, so the
 * buttons disable themselves near the limits.
 */
using System.Windows.Input;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    public class ReaderSettingViewModel : ViewModelBase
    {
        private readonly ISettingService settingService;
        ICommand changeFontSizeCommand;

        public ReaderSettingViewModel(ICrashReportingService crashReportService, IAnalyticsService analyticsService, INavigationService navigationService, ISettingService settingService)
            : base(crashReportService, analyticsService, navigationService)
        {
            this.settingService = settingService;
        }

        public ICommand ChangeFontSizeCommand =>
            changeFontSizeCommand ?? (changeFontSizeCommand = new Command<bool>(inc => { ChangeFontSize(inc); }, inc => CanChangeFontSize(inc)));

        /// <summary>
        /// Keeps a full increment of room from each bound. With a minimum of 10 and an increment of
        /// 2, decreasing is allowed only while the size is above 12. So from 13 one step reaches
        /// 11, and then no further decrease is allowed.
        /// </summary>
        private bool CanChangeFontSize(bool inc)
        {
            int fontSize = settingService.ReaderFontSize;

            if (!inc)
            {
                return fontSize > GlobalSetting.ReaderFontSizeMinimum + GlobalSetting.ReaderFontSizeIncrement;
            }

            return fontSize < GlobalSetting.ReaderFontSizeMaximum - GlobalSetting.ReaderFontSizeIncrement;
        }

        void ChangeFontSize(bool increaseFont)
        {
            var currentFontSize = settingService.ReaderFontSize;
            // A stored size below the minimum, for example an unset 0, is replaced by the default
            // before stepping. The first step therefore starts from the default.
            if (!(currentFontSize >= GlobalSetting.ReaderFontSizeMinimum))
            {
                currentFontSize = GlobalSetting.ReaderFontSizeDefault;
            }

            int newSize = increaseFont ? currentFontSize + GlobalSetting.ReaderFontSizeIncrement : currentFontSize - GlobalSetting.ReaderFontSizeIncrement;
            settingService.ReaderFontSize = newSize;

            MessagingCenter.Send<ViewModelBase, int>(this, "UpdateFontSize", newSize);

            ((Command<bool>)ChangeFontSizeCommand)?.ChangeCanExecute();
        }
    }
}
