using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension methods for <see cref="IEnumerable{T}"/> of <typeparamref name="T"/>
    /// </summary>
    public static class IEnumerableTagHolderObjectExtension
    {
        #region GetAll

        /// <summary>
        /// Returns all available <see cref="Tag" />s contained in the <paramref name="source" /> <see cref="IEnumerable{T}" />.
        /// </summary>
        /// <typeparam name="T">A <see cref="ITagHolderObject" />; can be a <see cref="Tag"/>, <see cref="Word" />, <see cref="Adjective" />, <see cref="Noun" /> or <see cref="Verb" /></typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}" /> to get all available tags from.</param>
        /// <returns> All available <see cref="Tag">Tags</see> contained in the <paramref name="source" /> <see cref="IEnumerable{T}" />.</returns>
        public static IEnumerable<Tag> GetAvailableTags<T>(this IEnumerable<T> source) where T : ITagHolderObject
        {
            // Holders without tags are skipped before Tags is read. Distinct relies on Tag
            // equality, so equal tags from different holders appear once.
            return source.Where(item => item.AnyTag).SelectMany(item => item.Tags).Distinct();
        }
        #endregion

        #region GetByTag

        /// <summary>
        /// Returns all tag holder objects from <paramref name="source" /> with a specific <paramref name="name" />.
        /// </summary>
        /// <typeparam name="T">A <see cref="ITagHolderObject" />; can be a <see cref="Tag"/>, <see cref="Word" />, <see cref="Adjective" />, <see cref="Noun" /> or <see cref="Verb" /></typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}" /> to get all available tags from.</param>
        /// <param name="name">The name of the <see cref="Tag" />.</param>
        /// <returns> all tag holder objects from <paramref name="source" /> with a specific <paramref name="name" />.</returns>
        public static IEnumerable<T> GetByTag<T>(this IEnumerable<T> source, string name) where T : ITagHolderObject
        {
            // Matching rules, such as case handling, are left to HasTag.
            return source.Where(item => item.HasTag(name));
        }

        /// <summary>
        /// Returns all tag holder objects from <paramref name="source" />, which contains <b>any</b> of the <paramref name="tags" />.
        /// </summary>
        /// <typeparam name="T">A <see cref="ITagHolderObject" />; can be a <see cref="Tag"/>, <see cref="Word" />, <see cref="Adjective" />, <see cref="Noun" /> or <see cref="Verb" /></typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}" />.</param>
        /// <param name="tags">An array with tags.</param>
        /// <returns>All tag holder objects from <paramref name="source" />, which contains <b>any</b> of the <paramref name="tags" />.</returns>
        public static IEnumerable<T> GetByTags<T>(this IEnumerable<T> source, Tag[] tags) where T : ITagHolderObject
        {
            // The array is read when the result is enumerated, not here. An empty array matches
            // nothing, and a holder matches if any one of its tags equals any entry.
            return source.Where(item => item.Tags.Any(t1 => tags.Any(t1.Equals)));
        }

        #endregion
    }
}
