using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Helpers for sequences whose elements may be marked as the default.
    /// </summary>
    public static class IEnumerableIDefaultObjectExtension
    {
        #region Methods

        /// <summary>
        /// Method to verify if one element of this <paramref name="source"/> is not default.
        /// </summary>
        /// <typeparam name="T">the type to check for <see cref="IDefaultObject"/></typeparam>
        /// <param name="source">The source to check.</param>
        /// <returns>True if one element is not default otherwise false</returns>
        public static bool AnyOtherThanDefault<T>(this IEnumerable<T> source)
            where T : IDefaultObject
        {
            // An empty source gives false.
            return source.Any(t => !t.IsDefault);
        }

        /// <summary>
        /// Method to Defaults the specified source.
        /// </summary>
        /// <typeparam name="T">the type to check for <see cref="IDefaultObject"/></typeparam>
        /// <param name="source">The source to check.</param>
        /// <returns>Default <see cref="IDefaultObject"/> if defined</returns>
        public static T Default<T>(this IEnumerable<T> source)
            where T : IDefaultObject
        {
            // SingleOrDefault throws when more than one element is marked default. It returns
            // default(T) when none is marked, so at most one default is expected.
            return source.SingleOrDefault(t => t.IsDefault);
        }

        /// <summary>
        /// Method to verify if one element of this <paramref name="source"/> is default.
        /// </summary>
        /// <typeparam name="T">the type to check for <see cref="IDefaultObject"/></typeparam>
        /// <param name="source">The source to check.</param>
        /// <returns>True if one element is default otherwise false</returns>
        public static bool HasDefault<T>(this IEnumerable<T> source)
            where T : IDefaultObject
        {
            return source.Any(t => t.IsDefault);
        }

        /// <summary>
        /// Return all items default first 
        /// </summary>
        /// <typeparam name="T">the type to check for <see cref="IDefaultObject"/></typeparam>
        /// <param name="source">The source to check.</param>
        /// <returns>
        /// items ordered by defaults
        /// </returns>
        public static IOrderedEnumerable<T> OrderByDefault<T>(this IEnumerable<T> source)
             where T : IDefaultObject
        {
            // Descending on a bool puts true first. The ordering is stable, so the other elements
            // keep their input order.
            return source.OrderByDescending(t => t.IsDefault);
        }

        #endregion
    }
}
