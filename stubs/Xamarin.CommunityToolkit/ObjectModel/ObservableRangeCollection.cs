// Stand-in for Xamarin.CommunityToolkit.ObjectModel.ObservableRangeCollection<T> (not the real
// library): an ObservableCollection whose ReplaceRange swaps the whole content with one Reset.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            CheckReentrancy();
            Items.Clear();
            foreach (var item in collection)
            {
                Items.Add(item);
            }
            // These events are raised even when the collection was empty and stays empty; the
            // toolkit's ReplaceRange raises none in that case.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
