/*
 * Keeps a changeable collection of deletable objects and drops each member by itself when that
 * member raises Deleted. Add subscribes to an item's Deleted event, and Remove, Clear and the
 * deletion handler unsubscribe, so handlers stay attached only to contained items. Add, a
 * successful Remove, Clear and an item's deletion raise Changed, while lookups, copying and
 * enumeration pass straight to the inner List.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    public class UserDeletableObjectList<T> : ICollection<T> where T : IUserDeletableObject
    {
        public event EventHandler Changed;

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        private void Item_Deleted(object sender, EventArgs e)
        {
            // The sender must be the item itself, because it is cast to T to find the entry to
            // remove.
            var item = (T)sender;
            StopObserveDeletion(item);
            _list.Remove(item);
            OnChanged();
        }

        #region ICollection Members

        public void Add(T item)
        {
            // Items already marked deleted are skipped, and no Changed is raised.
            if (!item.IsDeleted)
            {
                // Adding the same item twice stores two entries and subscribes twice, so its
                // deletion runs this handler twice and removes both entries.
                _list.Add(item);
                ObserveDeletion(item);
                OnChanged();
            }
        }

        public void Clear()
        {
            // Unsubscribing first stops later deletions from reaching this list, and Changed is
            // raised even when the list was already empty.
            _list.ForEach(StopObserveDeletion);
            _list.Clear();
            OnChanged();
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public bool Remove(T item)
        {
            var result = _list.Remove(item);
            // Only an entry that was actually removed is unsubscribed.
            if (result)
            {
                StopObserveDeletion(item);
                OnChanged();
            }
            return result;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Implementation

        private void ObserveDeletion(T item)
        {
            item.Deleted += Item_Deleted;
        }

        private void StopObserveDeletion(T item)
        {
            item.Deleted -= Item_Deleted;
        }

        private readonly List<T> _list = new List<T>();

        #endregion
    }
}
