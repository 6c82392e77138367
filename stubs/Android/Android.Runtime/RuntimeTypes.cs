// Stand-in for Mono.Android (not the real library): the Android.Runtime attributes and hooks the
// app's Android code uses.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>
        /// Hands an exception that reached the platform to the app's handlers, as Android's
        /// runtime does.
        /// </summary>
        public static void RaiseThrowable(Exception exception)
        {
            UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(exception));
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// The app's resource ids are its own generated constants; no library ids are remapped.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
