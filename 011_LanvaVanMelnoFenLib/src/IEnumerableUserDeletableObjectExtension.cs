using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension methods for <see cref="IEnumerable{T}" /> of <see cref="IUserDeletableObject" />
    /// </summary>
    public static class IEnumerableUserDeletableObjectExtension
    {
        #region Available

        /// <summary>
        /// Returns all <see cref="IUserDeletableObject" />s in the <paramref name="source" /> which are not deleted.
        /// </summary>
        /// <typeparam name="T">A <see cref="IUserDeletableObject" />; can be a <see cref="Zone" />.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}" /> to get the <see cref="IUserDeletableObject" />s available from.</param>
        /// <returns> all <see cref="IUserDeletableObject" />s in the <paramref name="source" /> which are not deleted.</returns>
        public static IEnumerable<T> Available<T>(this IEnumerable<T> source) where T : IUserDeletableObject
        {
            // IsDeleted is read on enumeration, so an item deleted after this call but before
            // enumeration is excluded.
            return source.Where(o => !o.IsDeleted);
        }
        #endregion
    }
}
