/*
 * Holds app-wide configuration: compile-time constants for keys, links and file names, static
 * reader font limits, and a singleton Instance that exposes API endpoints and local storage paths.
 * The static constructor creates Instance once. Every local folder is combined under the
 * LocalApplicationData path captured by the private constructor. App reads these folder paths to
 * create them at startup.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace TalveVio.Mobile
{
    public class GlobalSetting
    {
        public const string APIAccessKey = "<API_ACCESS_KEY>";
        public const string AppAboutUsUri = "https://bookapp.example";
        public const string AppCenterAndroidKey = "android=<APPCENTER_ANDROID_KEY>;";
        public const string AppCenteriOsKey = "ios=<APPCENTER_IOS_KEY>;";
        public const string AppHelpUri = "https://bookapp.example/Faq";
        public const string ApplicationCacheId = "{4B24F12D-A175-40C2-8E86-7CEF47B49C14}";
        public const string AppPolicyUri = "https://bookapp.example/Privacy";
        public const string AppToSUri = "https://bookapp.example/Terms";
        public const string DefaultEndPoint = "https://api.bookapp.example/";
        public const string LocalBookShelfFileName = "bookShelfDb.sqlite";
        public const string SocialLinkFacebok = "https://www.facebook.com/ExampleBooks";
        public const string SocialLinkInstagram = "https://www.instagram.com/ExampleBooks/";
        public const string SocialLinkLinkedIn = "https://www.linkedin.com/company/examplebooks/";
        public const string SocialLinkTelegram = "https://t.me/ExampleBooksApp";
        public const string SocialLinkTwitter = "https://twitter.com/Example_Books";
        public const string SocialLinkYouTube = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
        public const string SyncFusionLicenseKey = "<SYNCFUSION_LICENSE_KEY>";

        // Fonts
        public static readonly int ReaderFontSizeDefault = Device.Idiom switch
        {
            TargetIdiom.Tablet => 20,
            TargetIdiom.Phone => Device.RuntimePlatform switch
            {
                Device.Android => 18,
                Device.iOS => 14,
                _ => 18
            },
            _ => 18
        };
        /// <summary>
        /// The default reader font size is 20 on tablets, 18 on Android phones, 14 on iOS phones
        /// and 18 elsewhere. Sizes move in steps of 2 between 12 and 60, so reaching 60 from the
        /// iOS phone default of 14 takes 23 increases.
        /// </summary>
        public static readonly int ReaderFontSizeIncrement = 2;
        public static readonly int ReaderFontSizeMaximum = 60;
        public static readonly int ReaderFontSizeMinimum = 12;

        // local storage

        public static long DefaultEBookAutoDownloadSizeLimit = 60_000;
        private const string AppID_Android = "APP-Example-Books-Android";
        private const string AppID_iOS = "APP-Example-Books-iOS";
        private const string AppID_Other = "APP-Example-Books-Other";

        /// <summary>
        /// Exposed read-only through AudioBookProgressSaveIntervalInSec, so every read returns 5
        /// seconds.
        /// </summary>
        private const uint DefaultAudioBookProgressSaveIntervalInSec = 5;
        
        private readonly string _localDataFolder;

        /// <summary>
        /// Runs once before the type is first used, so Instance is set before any member reads it.
        /// The private constructor is called only here.
        /// </summary>
        static GlobalSetting()
        {
            Instance = new GlobalSetting();
        }

        /// <summary>
        /// All four base endpoints start at DefaultEndPoint. BaseApiEndPoint and
        /// BaseIdentityEndPoint can be replaced later through public setters, but the shelf and
        /// store bases cannot. BookShelfEndPoint and BookStoreEndPoint are not set here and stay
        /// null until assigned.
        /// </summary>
        private GlobalSetting()
        {
            BaseIdentityEndPoint = DefaultEndPoint;

            BaseBookShelfEndPoint = DefaultEndPoint;

            BaseBookStoreEndPoint = DefaultEndPoint;

            BaseApiEndPoint = DefaultEndPoint;

            _localDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }


        public static GlobalSetting Instance { get; private set; }

        public uint AudioBookProgressSaveIntervalInSec => DefaultAudioBookProgressSaveIntervalInSec;

        public string BaseApiEndPoint { get; set; }

        public string BaseBookShelfEndPoint { get; private set; }

        public string BaseBookStoreEndPoint { get; private set; }

        public string BaseIdentityEndPoint { get; set; }

        public string BookShelfEndPoint { get; set; }

        /// <summary>
        /// Resolves to LocalApplicationData/localdb/bookShelfDb.sqlite; App creates the localdb
        /// folder at startup.
        /// </summary>
        public string BookShelfLocalDbPath => Path.Combine(LocalDbsFolder, LocalBookShelfFileName);

        public string BookStoreEndPoint { get; set; }

        public string LocalDataFolder => _localDataFolder;

        public string LocalDbsFolder => Path.Combine(LocalDataFolder, "localdb");
        /// <summary>
        /// Chooses the app identifier from the runtime platform; any platform other than Android or
        /// iOS gets the Other identifier.
        /// </summary>
        public static string AppID
        {
            get
            {
                return Device.RuntimePlatform switch
                {
                    Device.Android => AppID_Android,
                    Device.iOS => AppID_iOS,
                    _ => AppID_Other
                };
            }
        }

        public string LocalDownloadsFolder => Path.Combine(_localDataFolder, "downloads");

        public string LocalGenericCacheFolder => Path.Combine(_localDataFolder, "cache");

        public string LocalImagesCacheFolder => Path.Combine(_localDataFolder, "images");

        public string LocalStreamCacheFolder => Path.Combine(_localDataFolder, "stream");

        public string LocalTempFilesFolder => Path.Combine(_localDataFolder, "temp");
    }
}
