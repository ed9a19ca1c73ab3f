using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension for <see cref="ICollection{T}"/>.
    /// </summary>
    public static class ICollectionExtension
    {
        #region Sync
        /// <summary>
        /// Sync both of the collections.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source">The current collection.</param>
        /// <param name="target">The collection you want to updated.</param>
        public static void Sync<T>(this ICollection<T> source, ICollection<T> target)
        {
            // ToList materialises the difference before target changes. Except is lazy and reads
            // target, so adding while enumerating it would fail. Except also collapses duplicates,
            // so each missing value is added once.
            foreach (var item in source.Except(target).ToList())
            {
                target.Add(item);
            }

            // Only target is changed. Remove drops one occurrence per distinct value, so
            // duplicates in target can remain.
            foreach (var item in target.Except(source).ToList())
            {
                target.Remove(item);
            }
        }
        #endregion
    }
}
