// Stand-in for Android.App.IntentFilterAttribute (Mono.Android; not the real library).
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public bool AutoVerify { get; set; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }
    }
}
