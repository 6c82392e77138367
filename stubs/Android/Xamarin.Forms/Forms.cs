// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android (not the real library):
// Init starts the UI thread and sets Device.PlatformServices, Device.Info, the phone idiom, the
// services Application needs (system resources, the properties store) and the log listener.
// A second call only updates Context.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object gate = new object();
        private static bool initialized;

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            lock (gate)
            {
                Context = activity;
                if (initialized)
                {
                    return;
                }
                UiThread.Start();
                var store = new AppIsolatedStorageFile();
                Device.PlatformServices = new AndroidPlatformServices(store);
                Device.Info = new AndroidDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer(store));
                Log.Listeners.Add(new DelegateLogListener((category, message) => Console.Error.WriteLine($"[Xamarin.Forms] {category}: {message}")));
                initialized = true;
            }
        }
    }
}
