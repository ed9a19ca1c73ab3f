using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanvaVan.MelnoFen.Lib
{
    public static class ObservableCollectionExtension
    {
        #region Methods

        /// <summary>
        /// Adds the range of elements to the ObservableCollection
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source">The current ObservableCollection</param>
        /// <param name="ts">The list of new elements</param>
        public static void AddRange<T>(this ObservableCollection<T> source, IEnumerable<T> ts)
        {
            // Raises one change notification per element. Passing the collection itself as ts
            // modifies it while it is enumerated, which throws.
            foreach (var t in ts)
            {
                source.Add(t);
            }
        }

        #endregion
    }
}
