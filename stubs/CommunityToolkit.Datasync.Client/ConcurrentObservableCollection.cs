// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// an observable collection whose contents can be swapped in one step.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CommunityToolkit.Datasync.Client
{
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object _lock = new();

        /// <summary>
        /// Replaces the whole contents and raises a single reset.
        /// </summary>
        public void ReplaceAll(IEnumerable<T> items)
        {
            lock (_lock)
            {
                Items.Clear();
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
