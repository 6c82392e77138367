// Stand-in for the Android main looper's synchronization context (not the real library):
// installed on the UI thread so that await inside UI work resumes there.
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class UiSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => UiThread.Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }
}
