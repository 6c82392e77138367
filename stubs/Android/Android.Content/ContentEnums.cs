// Stand-in for Mono.Android (not the real library): the Android.Content enums and event args the
// app uses.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}
