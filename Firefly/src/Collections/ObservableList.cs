/*
 * Keeps a List<T> and mirrors each change to it as a CollectionChanged event, followed by a
 * PropertyChanged for "Count" when the size can move. Both raisers check IsUpdating, so
 * BeginUpdate silences them until EndUpdate clears the flag and sends one Reset plus one "Count"
 * change. The public members are virtual for subclasses, while the explicit ICollection<T> members
 * repeat the same work and cannot be overridden. Reads, copies and enumeration go straight to the
 * inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Firefly.Collections
{
    /// <summary>
    /// List wrapper that raises CollectionChanged and a "Count" PropertyChanged after each change,
    /// unless a BeginUpdate batch is open. Added and removed items carry their position.
    /// </summary>
    public abstract class ObservableList<T> : IObservableList<T>
    {
        /// <summary>
        /// Sole storage for the items; every member here reads or writes it.
        /// </summary>
        private List<T> _innerList;
            
            
        protected ObservableList()
        {
            _innerList = new List<T>();
            _innerList.Sort();		
        }	
            
            
        /// <summary>
        /// Suppressed while IsUpdating; EndUpdate then sends a single Reset and a "Count" change in
        /// its place.
        /// </summary>
        protected void OnNotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!IsUpdating && CollectionChanged != null)
                CollectionChanged(this, e); 
        }
            
        protected void OnPropertyChanged(string property)
        {
            if (!IsUpdating && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
            
        /// <summary>
        /// Not gated by IsUpdating, so it raises the Reset whenever it is called; EndUpdate calls
        /// it after clearing the flag.
        /// </summary>
        protected void OnUpdateComplete()
        {
            NotifyCollectionChangedEventArgs msg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            
            if (CollectionChanged != null)
                CollectionChanged(this, msg);   
        }
            
            
            
            
            
            
            
            
        // IList<T>
        virtual public int IndexOf(T item)
        {
            return _innerList.IndexOf(item);	
        }
            
        virtual public void Insert(int index, T item)
        {
            _innerList.Insert(index, item);
                
            // The event is raised after the insert, so handlers see the new state; the index is
            // where the item now sits.
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));       
            OnPropertyChanged("Count");
        }
            
        virtual public void RemoveAt(int index)
        {
            // Read before removal so the Remove event can carry the item; an out-of-range index
            // throws here, before anything changes.
            T item = _innerList[index];
            _innerList.RemoveAt(index);
                
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));     
            OnPropertyChanged("Count");
        }
            
            
            
            
            
            
            
            
            
            
            
        // ICollection<T>
        virtual public T this[int index]
        {
            get { return (T)_innerList[index]; }
            set 
            {
                T oldItem = _innerList[index];
                _innerList[index] = value;
                    
                // Replace carries the new and old item at one index; Count is unchanged, so no
                // property change follows.
                OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
            }
        }
            
        virtual public void Clear()
        {
            _innerList.Clear();
                
            // A Reset, which every listener accepts; a Remove of several items is refused by
            // standard collection views.
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged("Count");
        }
            
        virtual public bool Contains(T item)
        {
            return _innerList.Contains(item);
        }
            
        virtual public void CopyTo(T[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);   
        }
            
        virtual public int Count
        {
            get { return _innerList.Count; }
        }
            
        virtual public bool IsReadOnly
        {
            get { return false; }
        }
            
        virtual public bool Remove(T item)
        {
            // With duplicates only the first equal item goes, and the index reported is that first
            // position: removing 5 from [5,7,5] reports index 0 and leaves [7,5]. When the item is
            // absent it returns false and raises nothing.
            if (_innerList.Contains(item))
            {
                int index = _innerList.IndexOf(item);
                    
                _innerList.Remove(item);
                
                if (index > -1)
                    OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                else
                    OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove));
                
                OnPropertyChanged("Count");
                    
                return true;
            }
            
            return false;
        }
            
        virtual public void Add(T item)
        {
            _innerList.Add(item);
                
            // Raised without an index, so the event's NewStartingIndex is -1 even though the item
            // lands at Count - 1.
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));     
            OnPropertyChanged("Count");
        }
            
            
            
            
            
            
        // ICollection<T> (explicit)
        void ICollection<T>.Add(T item)
        {
            // Calls made through an ICollection<T> reference land in these explicit members rather
            // than the virtual ones, so a subclass override of Add, Clear, Remove, Contains or
            // CopyTo is bypassed for such callers.
            _innerList.Add(item);
			
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));     
            OnPropertyChanged("Count");
        }
        
        void ICollection<T>.Clear()
        {
            _innerList.Clear();
			
            OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged("Count");
        }
        
        bool ICollection<T>.Contains(T item)
        {
            return _innerList.Contains(item);
        }
        
        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);   
        }
        
        int ICollection<T>.Count
        {
            get { return _innerList.Count; }
        }
        
        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }
        
        bool ICollection<T>.Remove(T item)
        {
            if (_innerList.Contains(item))
            {
                int index = _innerList.IndexOf(item);
                _innerList.Remove(item);
				
                OnNotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                OnPropertyChanged("Count");
				
                return true;
            }
			
            return false;
        }
            
        /// <summary>
        /// Hands out the inner list's enumerator, so changing the list while enumerating makes the
        /// enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }
            
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }
            
            
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
            
            
        // IUpdateableCollection	
        public bool IsUpdating
        {
            get;
            protected set;
        }
            
        /// <summary>
        /// Not counted: a second BeginUpdate adds nothing, and the first EndUpdate ends the batch.
        /// </summary>
        public void BeginUpdate()
        {
            IsUpdating = true;
        }
            
        public void EndUpdate()
        {
            // The flag must clear first, or OnPropertyChanged below would still be suppressed.
            // EndUpdate without a matching BeginUpdate still sends the Reset.
            IsUpdating = false;
                
            OnUpdateComplete();
            // Count changes were held back during the update.
            OnPropertyChanged("Count");
        }
    }
}
