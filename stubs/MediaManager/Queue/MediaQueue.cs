// Stand-in for the MediaManager queue (not the real library): changed under the player's lock,
// since the app clears it on the UI thread while the player's clock reads it.
using System.Collections.ObjectModel;
using MediaManager.Library;

namespace MediaManager.Queue
{
    /// <summary>
    /// Derives from Collection, so it raises no CollectionChanged, unlike the library's queue,
    /// which is an ObservableCollection.
    /// </summary>
    internal sealed class MediaQueue : Collection<IMediaItem>, IMediaQueue
    {
        private readonly object gate;

        public MediaQueue(object gate)
        {
            this.gate = gate;
        }

        public int CurrentIndex { get; set; }

        public IMediaItem Current
        {
            get
            {
                lock (gate)
                {
                    return CurrentIndex >= 0 && CurrentIndex < Count ? this[CurrentIndex] : null;
                }
            }
        }

        public bool HasNext => CurrentIndex + 1 < Count;

        protected override void ClearItems()
        {
            lock (gate)
            {
                base.ClearItems();
                CurrentIndex = 0;
            }
        }

        protected override void InsertItem(int index, IMediaItem item)
        {
            lock (gate)
            {
                base.InsertItem(index, item);
                if (index <= CurrentIndex && Count > 1)
                {
                    CurrentIndex++;
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (gate)
            {
                base.RemoveItem(index);
                if (index < CurrentIndex)
                {
                    CurrentIndex--;
                }
            }
        }

        protected override void SetItem(int index, IMediaItem item)
        {
            lock (gate)
            {
                base.SetItem(index, item);
            }
        }
    }
}
