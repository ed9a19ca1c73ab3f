using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension methods for <see cref="IIdObject"/>
    /// </summary>
    public static class IIdObjectExtension
    {
        #region Keys

        /// <summary>
        /// Creates a combined key of all elements of <paramref name="source"/>, separated by "-".
        /// </summary>
        /// <typeparam name="T">The <see cref="IEnumerable{T}"/> of <see cref="IIdObject"/> of <see cref="IIdObject"/></typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/>  to suit.</param>
        /// <returns>The key as string.</returns>
        public static string CreateKey<T>(this IEnumerable<T> source) where T : class, IIdObject
        {
            // The null check runs at the call, because this is not an iterator.
            Condition.ArgumentIsNotNull(source, "source");

            // Each element gives its own key, and null elements give NULL, so positions in the key
            // are kept.
            return StringExtension.Concat(source.Select(t => CreateKey(t)), "-");
        }

        /// <summary>
        /// Creates the key.
        /// </summary>
        /// <typeparam name="T">The item to use as a key </typeparam>
        /// <param name="t">The item <see cref="IIdObject"/> to suit.</param> 
        /// <returns>T suited as string key</returns>
        public static string CreateKey<T>(this T t) where T : class, IIdObject
        {
            // Invariant culture keeps the key independent of the user's locale.
            return t != null ? t.Id.ToString(CultureInfo.InvariantCulture) : "NULL";
        }

        #endregion

        #region Dynamic

        /// <summary>
        /// Returns all objects from the <paramref name="source"/> which are dynamic.
        /// </summary>
        /// <typeparam name="T">The <see cref="IEnumerable{T}"/> of <see cref="IIdObject"/> of <see cref="IIdObject"/></typeparam>
        /// <param name="source">The list to find the objects which are dynamic.</param>
        /// <returns>A <see cref="IEnumerable{T}"/> with all objects from the <paramref name="source"/> which are dynamic.</returns>
        public static IEnumerable<T> Dynamic<T>(this IEnumerable<T> source) where T : IIdObject
        {
            Condition.ArgumentIsNotNull(source, "source");

            // The IsDynamic filter runs on enumeration, not at the call.
            return source.Where(t => t.IsDynamic);
        }

        #endregion

        #region ById

        /// <summary>
        /// Sorts the elements of a sequence in ascending order by the <see cref="IIdObject"/>'s ID.       
        /// </summary>
        /// <typeparam name="T">A Type that implements the <see cref="IIdObject"/> interface.</typeparam>
        /// <param name="source">A sequence of values to order.</param>
        /// <returns>A <see cref="IOrderedEnumerable{T}"/> whose elements are sorted according to a key.</returns>
        /// <exception cref="ArgumentNullException">If source or keySelector is null.</exception>
        public static IOrderedEnumerable<T> OrderById<T>(this IEnumerable<T> source) where T : IIdObject
        {
            Condition.ArgumentIsNotNull(source, "source");

            // OrderBy is stable, so elements with equal Ids keep their input order.
            return source.OrderBy(t => t.Id);
        }

        /// <summary>
        /// Sorts the elements of a sequence in descending order by the <see cref="IIdObject"/>'s ID.          
        /// </summary>
        /// <typeparam name="T">A Type that implements the <see cref="IIdObject"/> interface.</typeparam>
        /// <param name="source">A sequence of values to order.</param>               
        /// <returns>A <see cref="IOrderedEnumerable{T}"/> whose elements are sorted in descending order according to a key.</returns>
        /// <exception cref="ArgumentNullException">If source or keySelector is null.</exception>
        public static IOrderedEnumerable<T> OrderByIdDescending<T>(this IEnumerable<T> source) where T : IIdObject
        {
            Condition.ArgumentIsNotNull(source, "source");

            return source.OrderByDescending(t => t.Id);
        }

        #endregion

        #region Persisted

        /// <summary>
        /// Returns all numbered elements of a <see cref="IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name="T">A Type that implements the <see cref="IIdObject"/> interface.</typeparam>
        /// <param name="source">A sequence of values to filter.</param>
        /// <returns>A <see cref="IEnumerable{T}"/> that contains all numbered elements from the input sequence.</returns>
        /// <exception cref="ArgumentNullException">If source is null.</exception>
        public static IEnumerable<T> Persisted<T>(this IEnumerable<T> source) where T : IIdObject
        {
            Condition.ArgumentIsNotNull(source, "source");

            // The IsPersisted filter runs on enumeration, not at the call.
            return source.Where(t => t.IsPersisted);
        }

        #endregion

        #region Recent

        /// <summary>
        /// Returns the element with the highest <see cref="IIdObject"/>'s ID in the <see cref="IEnumerable{T}"/> if the sequence contains any elements; otherwise default value.
        /// </summary>
        /// <typeparam name="T">A Type that implements the <see cref="IIdObject"/> interface.</typeparam>
        /// <param name="source">A sequence of values to get the element with the highest <see cref="IIdObject"/>'s ID from.</param>
        /// <returns>The element with the highest <see cref="IIdObject"/>'s ID in the <see cref="IEnumerable{T}"/> if the sequence contains any elements; otherwise default value.</returns>
        /// <exception cref="ArgumentNullException">If source is null.</exception>
        public static T Recent<T>(this IEnumerable<T> source) where T : IIdObject
        {
            Condition.ArgumentIsNotNull(source, "source");

            // Sorts the whole sequence to take the last element. With several elements sharing the
            // highest Id, the last of them in input order is returned. An empty source gives
            // default(T).
            return source.OrderById().LastOrDefault();
        }

        #endregion

    }
}
