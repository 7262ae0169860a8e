using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Collections;

namespace Firefly.Collections
{
    /// <summary>Represents an ObservableList that reacts to Add and Remove operations</summary>
    /// <typeparam name="T">The data type of the collection elements.</typeparam>
    /// <remarks>
    /// <para>FireflyObservableLists are based on <see cref="System.Collections.Generic.List"/></para>
    /// <para>This class implements INotifyCollectionChanged and INotifyPropertyChanged</para>
    /// <para>When using a FireflyObservableList, you can register for the two events that can be raised from the object
    /// System.Collections.Specialized.INotifyCollectionChanged notifies its subscribers when a major update to the whole collection is occurring, or
    /// when a single item in the collection changes. System.ComponentModel.INotifyPropertyChanged is raised when a single element is added or removed from the collection.
    /// If you are using this class to update a WPF element, you can register for the appropriate event(s), and receive updates when the collection changes.
    /// By supporting both of these events, you control how much information is conveyed to the collection observers. Some elements (e.g. tables), find it easier
    /// to refresh the entire data source when a new item is added or removed. However, on larger lists, this will cause a performance hit. When the item count changes,
    /// you can use the PropertyChanged event system to receive notifications. For example, if you would like to update a text element with the total number of items in the
    /// collection, you can register for the event, and use the Count() method to determine the count. This gives you control over what collection observers are
    /// updated when operations complete.</para>
    /// </remarks>
    public abstract class FireflyObservableList<T> : IFireflyObservableList<T>, IList<T>, INotifyCollectionChanged, INotifyPropertyChanged, IFireflyUpdatableCollection
    {
        /// <summary>
        /// The private list that this class is wrapping. All calls get forwarded to this list after the event code is performed.
        /// </summary>
        List<T> _innerList;
        /// <summary>
        /// A malleable event system that supports multiple event signatures.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Notifies Firefly when properties change. Added for compatability with WPF and other libraries
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new, empty instance of the System.Collections.Generic.List`1 class
        /// that is empty and has the default initial capacity.
        /// </summary>
        protected FireflyObservableList()
        {
            _innerList = new List<T>();
            _innerList.Sort();
        }
        /// <summary>
        /// Determines the index of a specific item in the <see cref="System.Collections.Generic.IList`1"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="System.Collections.Generic.IList`1"/>.</param>
        /// <returns>The index of item if found in the list; otherwise, -1.</returns>
        public virtual int IndexOf(T item) { return _innerList.IndexOf(item); }
        /// <summary>
        /// Raised when the list is updated. Calls several events, depending on the type of update
        /// </summary>
        protected void OnNotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Every per-item notification goes through here, so while BeginUpdate is in effect
            // nothing is raised. Listeners get only the single Reset that EndUpdate sends.
            if(!IsUpdating) { if (CollectionChanged != null) { CollectionChanged(this, e); } }
        }
        /// <summary>
        /// Adds a new item to the collection and raises
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="System.Collections.Generic.IList`1"/>.</param>
        public virtual void Insert(int index, T item)
        {
            // The list is changed before the event is raised, so handlers already see the new item
            // and the new Count. The event carries no index, only the item.
            _innerList.Insert(index, item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            OnPropertyChanged("Count");
        }
        /// <summary>
        /// Removes the <see cref="System.Collections.Generic.IList`1"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public virtual void RemoveAt(int index)
        {
            // The item must be read before RemoveAt. Afterwards the index points at the next
            // element, or is out of range if this was the last one.
            T item = _innerList[index];
            _innerList.RemoveAt(index);
            // Like Insert, this Remove event carries the item but not the index it was taken from.
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
            OnPropertyChanged("Count");
        }
        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public virtual T this[int index]
        {
            get { return _innerList[index]; }
            // The old value is captured first so the Replace event can report both values. Count
            // is unchanged, so no PropertyChanged is raised here.
            set { T oldItem = _innerList[index]; _innerList[index] = value; OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem)); }
        }
        /// <summary>
        /// Removes all items from the <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        public virtual void Clear()
        {
            // An empty list still raises the event and a Count change.
            _innerList.Clear();
            // A Reset, which every listener accepts; a Remove of several items is refused by
            // standard collection views.
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged("Count");
        }
        /// <summary>
        /// Determines whether the <see cref="System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="System.Collections.Generic.ICollection`1"/>.</param>
        /// <returns>true if item is found in the <see cref="System.Collections.Generic.ICollection`1"/>; otherwise, false.</returns>
        public virtual bool Contains(T item) { return _innerList.Contains(item); }
        /// <summary>
        /// Copies the elements of the <see cref="System.Collections.Generic.ICollection`1"/> to an System.Array,
        /// starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied
        /// from <see cref="System.Collections.Generic.ICollection`1"/>. The System.Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public virtual void CopyTo(T[] array, int arrayIndex) { _innerList.CopyTo(array, arrayIndex); }
        /// <summary>
        /// Gets the number of elements contained in the <see cref="System.Collections.Generic.ICollection<T>"/>.
        /// </summary>
        public virtual int Count { get { return _innerList.Count; } }
        /// <summary>
        /// Gets a value indicating whether the <see cref="System.Collections.Generic.ICollection<T>"/> is read-only.
        /// </summary>
        public virtual bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="System.Collections.Generic.ICollection<T>"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="System.Collections.Generic.ICollection<T>"/>.</param>
        /// <returns>true if item was successfully removed from the <see cref="System.Collections.Generic.ICollection<T>"/>; otherwise, false. This method also returns false if item is not found in the original <see cref="System.Collections.Generic.ICollection<T>"/>.</returns>
        public virtual bool Remove(T item)
        {
            // If the item is absent, nothing is raised and false is returned. With duplicates,
            // only the first occurrence is affected.
            if (_innerList.Contains(item))
            {
                // The index is taken before removal because it can no longer be found afterwards.
                // It is the position of the first match, which is the one List.Remove takes out.
                int index = _innerList.IndexOf(item);
                _innerList.Remove(item);
                if (index > -1)
                {
                    // This overload reports both the item and its former index, unlike RemoveAt
                    // and the explicit ICollection Remove.
                    OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                }
                else
                {
                    OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove));
                }
                // Count is raised only after the collection event, so observers of Count see the
                // list already changed.
                OnPropertyChanged("Count");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator() { return _innerList.GetEnumerator(); }
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() { return _innerList.GetEnumerator(); }
        /// <summary>
        /// Adds an object to the end of the <see cref="System.Collections.Generic.ICollection<T>"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="System.Collections.Generic.ICollection<T>"/>.</param>
        public virtual void Add(T item)
        {
            _innerList.Add(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            OnPropertyChanged("Count");
        }
        // explicit interface declarations
        void ICollection<T>.Add(T item)
        {
            // This mirrors the public Add so that callers going through ICollection of T raise the
            // same events.
            _innerList.Add(item);
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            OnPropertyChanged("Count");
        }
        void ICollection<T>.Clear()
        {
            // This is the same as the public Clear: the items are snapshotted, then cleared, then
            // one Remove event with the snapshot is raised.
            List<T> removed = new List<T>();
            for (int x = 0; x < _innerList.Count; x++)
            {
                removed.Add(_innerList[x]);
            }
            _innerList.Clear();
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
            OnPropertyChanged("Count");
        }
        bool ICollection<T>.Contains(T item) { return _innerList.Contains(item); }
        void ICollection<T>.CopyTo(T[] array, int arrayIndex) { _innerList.CopyTo(array, arrayIndex); }
        int ICollection<T>.Count { get { return _innerList.Count; } }
        bool ICollection<T>.IsReadOnly { get { return false; } }
        /// <summary>
        /// Unlike the public Remove, the event raised here carries the item without its index.
        /// </summary>
        bool ICollection<T>.Remove(T item)
        {
            if (_innerList.Contains(item))
            {
                _innerList.Remove(item);
                OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
                OnPropertyChanged("Count");
                return true;
            }
            return false;
        }
        // end explicit interface implementations
        // impl IFireflyUpdatableCollection properties
        /// <summary>
        /// Whether the list is updating. If this is the case, then events will not be raised until this property is set back to false
        /// </summary>
        public bool IsUpdating { get; protected set; }

        /// <summary>
        /// Turn off event raising until EndUpdate is called.
        /// </summary>
        public void BeginUpdate() { IsUpdating = true; }
        /// <summary>
        /// Turn on event raising, and send a Reset event to lists that are listening for collection changes.
        /// </summary>
        public void EndUpdate() { IsUpdating = false; OnUpdateComplete(); }
        /// <summary>
        /// Performs a blanket update, notifying registered event receivers that this object has changed.
        /// </summary>
        protected void OnUpdateComplete()
        {
            // This Reset is raised even though IsUpdating has just been cleared, so listeners must
            // rebuild from the whole list. Count is announced too, since its changes were held
            // back during the update.
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            if (CollectionChanged != null)
                CollectionChanged(this, e);
            OnPropertyChanged("Count");
        }
        /// <summary>
        /// Notify the framework that a property has changed. This method is used to update values in GUI elements that are listeninig.
        /// This method will trigger an event called PropertyChanged.
        /// </summary>
        /// <param name="property">The property name that is changing (e.g. "Count").</param>
        protected void OnPropertyChanged(string property)
        {
            // This is suppressed during an update the same way collection events are. Count
            // changes made inside BeginUpdate and EndUpdate are never reported individually.
            if(!IsUpdating && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
