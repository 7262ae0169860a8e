using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Firefly.Collections
{
    /// <summary>
    /// A list that reports its changes through CollectionChanged and PropertyChanged.
    /// </summary>
    public interface IObservableList<T> : IList<T>, IUpdateableCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
