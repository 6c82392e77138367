/*
 * Tests the settings page through the shared app fixture. One test taps each link and checks, in
 * order, the URIs the launcher was asked to open. The other writes a fake download into the local
 * cache, clears the cache through the confirmed delete command, and checks both the reported size
 * and the file.
 */
using System;
using System.IO;
using System.Linq;
using TalveVio.Mobile;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using Xamarin.Essentials;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The settings page: its links and clearing what the app keeps on the device.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class SettingsJobsTests
    {
        private readonly AppFixture app;

        public SettingsJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void SettingsLinksOpenTheirPages()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            app.OpenSettings();
            var settings = app.Resolve<ISettingService>();
            // The launcher's list of opened URIs is shared by the whole collection, so the count
            // taken before tapping marks where this test's URIs begin, and Skip(opened) compares
            // only those.
            var opened = Launcher.OpenedUris.Count;

            // The taps must follow the order of the links array below, because Assert.Equal
            // compares the two sequences element by element.
            foreach (var item in new[] { "Help", "About us", "Contact us", "Terms of service", "Privacy policy", "•" })
            {
                app.Tap(item);
            }

            var links = new[]
            {
                settings.HelpPageUrl, GlobalSetting.AppAboutUsUri, "mailto:" + settings.GeneralContactUsEmail, settings.TermsOfServiceUrl, GlobalSetting.AppPolicyUri,
                GlobalSetting.SocialLinkFacebok, GlobalSetting.SocialLinkInstagram, GlobalSetting.SocialLinkLinkedIn, GlobalSetting.SocialLinkTelegram, GlobalSetting.SocialLinkTwitter, GlobalSetting.SocialLinkYouTube
            };
            Assert.Equal(links.Select(x => new Uri(x)), Launcher.OpenedUris.Skip(opened));
        }

        [Fact]
        public void ClearingLocalStorageDeletesTheDownloads()
        {
            var download = app.Resolve<ILocalCacheService>().GetLocalFilePathById(Seed.Beekeeping, BookType.Ebook);
            // A one-megabyte file (1024 * 1024 bytes) is enough to move the reported size off "0
            // MB" before the cache is cleared.
            File.WriteAllBytes(download, new byte[1024 * 1024]);
            var settings = app.OpenSettings();
            Assert.NotEqual("0 MB", app.OnUi(() => settings.LocalCacheSize));

            app.Execute(settings.DeleteLocalCahceCommand);
            // The delete runs only after the confirmation dialog is answered with its yes text;
            // without this answer the cache would stay as it is.
            app.Answer(AppResources.setting_cache_delete_confirm_yes);

            // The size reading updates asynchronously, so the test polls for "0 MB" before
            // checking that the file is gone.
            app.WaitUntil(() => settings.LocalCacheSize == "0 MB", "the cache size after clearing");
            Assert.False(File.Exists(download));
        }
    }
}
