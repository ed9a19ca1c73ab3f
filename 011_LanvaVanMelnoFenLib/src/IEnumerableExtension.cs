using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension for <see cref="IEnumerable{T}"/>
    /// </summary>
    public static class IEnumerableExtension
    {
        #region AreMultiple
        /// <summary>
        /// Method to determine if the <paramref name="source"/> has multiple elements.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source"><see cref="IEnumerable{T}"/> to check multiple elements on.</param>
        /// <returns><see cref="Boolean.True"/> if the <paramref name="source"/> has multiple elements; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool AreMultiple<T>(this IEnumerable<T> source)
        {
            // Stops after at most two elements instead of counting them all. The source is
            // enumerated from the start twice, so it must be re-enumerable.
            return source.Any() && source.Skip(1).Any();
        }

        #endregion
        #region HasAnyElementIsNull
        /// <summary>
        /// Method to determine if one element of the <paramref name="source"/> is null.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source"><see cref="IEnumerable{T}"/> to check null elements on.</param>
        /// <returns><see cref="Boolean.True"/> if one element of the <paramref name="source"/> is null; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool HasAnyElementIsNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Any(t => t == null);
        }
        #endregion
        #region IsSingle

        /// <summary>
        /// Method to determine if the <paramref name="source"/> has only one element.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source"><see cref="IEnumerable{T}"/> to check the only one element on.</param>
        /// <returns><see cref="Boolean.True"/> if the <paramref name="source"/> has only one element; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool IsSingle<T>(this IEnumerable<T> source)
        {
            // True only for exactly one element. Zero or two and more give false.
            return source.Any() && source.Skip(1).None();
        }

        #endregion

        #region None
        /// <summary>
        /// Method to determine if the <paramref name="source"/> is empty.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source"><see cref="IEnumerable{T}"/> to check if it's empty.</param>
        /// <returns><see cref="Boolean.True"/> if the <paramref name="source"/> is empty; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool None<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// Method to verify that no elements of the <paramref name="source"/> pass the test in the <paramref name="predicate"/> function.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="source"><see cref="IEnumerable{T}"/> to check the elements.</param>
        /// <param name="predicate">Function which determines if an element of <paramref name="source"/> matches the conditions.</param>
        /// <returns><see cref="Boolean.True"/> if <paramref name="predicate"/> function returns <see cref="Boolean.False"/> for all elements; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return !source.Any(predicate);
        }
        #endregion
        #region Packges
        /// <summary>
        /// Method to split an <see cref="IEnumerable{T}" /> into multiple packets with a maximum items count.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of T.</typeparam>
        /// <param name="enumerable">The <see cref="IEnumerable{T}" /> to split into packets.</param>
        /// <param name="size">The maximum count of items per packet.</param>
        /// <returns> <see cref="IEnumerable{T}" /> which contains all the packets.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the <paramref name="size"/> parameter is 0 or negative.</exception>
        public static IEnumerable<IEnumerable<T>> Packages<T>(this IEnumerable<T> enumerable, int size)
        {
            // This is an iterator method, so the check runs on the first MoveNext, not when
            // Packages is called.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }

            // Count enumerates the whole source. Each package below then re-enumerates it through
            // Skip and Take.
            var count = enumerable.Count();

            if (count <= size)
            {
                // The source itself is yielded, not a copy. An empty source gives one empty
                // package, because 0 <= size.
                yield return enumerable;
            }
            else
            {
                for (var skipped = 0; skipped < count; skipped += size)
                {
                    // The last package takes what is left. 10 items with size 4 give packages of
                    // 4, 4 and 2.
                    var current = Math.Min(size, count - skipped);

                    yield return enumerable.Skip(skipped).Take(current);
                }
            }
        }

        /// <summary>
        /// Method to split an <see cref="IEnumerable{T}" /> into multiple packets with a maximum number of packages.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of T.</typeparam>
        /// <param name="enumerable">The <see cref="IEnumerable{T}" /> to split into packets.</param>
        /// <param name="count">The maximum number of packages.</param>
        /// <returns> <see cref="IEnumerable{T}" /> which contains all the packets.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the <paramref name="count"/> parameter is 0 or negative.</exception>
        public static IEnumerable<IEnumerable<T>> PackagesTotal<T>(this IEnumerable<T> enumerable, int count)
        {
            // This is an iterator method, so this check runs on the first MoveNext, not at the
            // call.
            Condition.ArgumentIsInRangeIf(count, count > 0, "count");

            // A snapshot is taken so the source is enumerated only once.
            var toProcess = enumerable.ToArray();
            // The remainder all goes into the last package. 10 items in 3 packages give take 3 and
            // remainder 1, so the sizes are 3, 3 and 4.
            var remainder = toProcess.Length % count;
            var take = toProcess.Length / count;

            // With fewer items than packages, everything goes into a single package. An empty
            // source with count above 1 also gives one empty package.
            if (count == 1 || toProcess.Length < count)
            {
                yield return toProcess;
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    yield return toProcess.Skip(i * take).Take(take + (i == count - 1 ? remainder : 0));
                }
            }
        }
        #endregion

        #region ReadOnlyCopy
        /// <summary>
        /// Method to create a read only copy of this <paramref name="enumerable"/>.
        /// </summary>
        /// <typeparam name="T">The Type of the elements, which are in the <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">The <see cref="IEnumerable{T}" /> you want to create a copy of.</param>
        /// <returns>A read only copy of this <paramref name="enumerable"/>.</returns>
        public static IEnumerable<T> ReadOnlyCopy<T>(this IEnumerable<T> enumerable)
        {
            // Later changes to the source do not show in the copy. The elements themselves are
            // shared, not cloned.
            return new List<T>(enumerable).AsReadOnly();
        }
        #endregion
        #region SetEquals
        /// <summary>
        /// Method to determine if this two <see cref="IEnumerable{T}">sets</see> are equal.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type">Type</see> of the elements in <paramref name="set1"/> and <paramref name="set2"/>.</typeparam>
        /// <param name="set1">The first <see cref="IEnumerable{T}">set</see> to verify.</param>
        /// <param name="set2">The second <see cref="IEnumerable{T}">set</see> to verify.</param>
        /// <returns><see cref="Boolean.True"/> if this two <see cref="IEnumerable{T}">sets</see> are equal; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool SetEquals<T>(this IEnumerable<T> set1, IEnumerable<T> set2)
        {
            if (set2 == null)
            {
                throw new ArgumentNullException("set2");
            }

            // Order and duplicates are ignored, so {1, 1, 2} equals {2, 1}. Contains uses default
            // equality and scans the other sequence once for every element.
            if (set1.Any(t => !(set2.Contains(t))))
            {
                return false;
            }

            if (set2.Any(t => !(set1.Contains(t))))
            {
                return false;
            }

            return true;
        }
        #endregion
        #region Skip
        /// <summary>
        /// Method to create a <see cref="IEnumerable{T}"/> from <paramref name="source"/> which contains all elements of <paramref name="source"/> except <paramref name="element"/>.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the elements of <paramref name="source"/>.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{T}"/> from which the <paramref name="element"/> should be removed.</param>
        /// <param name="element">The element to remove from <paramref name="source"/>.</param>
        /// <returns>A <see cref="IEnumerable{T}"/> which contains all the elements of <paramref name="source"/> except <paramref name="element"/>.</returns>
        public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, T element) where T : class
        {
            // With the class constraint, != is a reference comparison, so overloaded equality is
            // ignored. Every occurrence of that reference is dropped.
            return source.Where(t => t != element);
        }
        #endregion

        #region TakeUntil
        /// <summary>
        /// Method to return elements from the <paramref name="enumerable"/> until a specified condition is true in the <paramref name="predicate"/> function.
        /// </summary>
        /// <typeparam name="T">The type of elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">A sequence to return elements from.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>A <see cref="IEnumerable{T}"/> that contains the elements from the input sequence until <paramref name="predicate"/> returns true.</returns>
        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            // Stops at the first match and excludes it. Later elements are not returned even when
            // they do not match.
            return enumerable.TakeWhile(t => !(predicate(t)));
        }
        #endregion

        #region UniqueOrDefault
        /// <summary>
        /// Method to return the only per <see cref="Object.Equals(object)"/> distinct element of <paramref name="enumerable"/>, or a default value if <paramref name="enumerable"/> is empty.
        /// </summary>
        /// <typeparam name="T"> The <see cref="Type"/> of the elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">An <see cref="IEnumerable{T}"/> to return a unique per <see cref="Object.Equals(object)"/> element from.</param>
        /// <returns>The unique per <see cref="Object.Equals(object)"/> element of <paramref name="enumerable"/> if it has only one element left after calling <see cref="Enumerable.Distinct{TSource}(System.Collections.Generic.IEnumerable{TSource})"/>; otherwise default value of <see cref="Type"/> T.</returns>
        /// <seealso cref="Enumerable.Distinct{T}(IEnumerable{T})"/>
        public static T UniqueOrDefault<T>(this IEnumerable<T> enumerable)
        {
            // Distinct uses default equality. {5, 5} gives 5, while {5, 6} and an empty source
            // give default(T). For value types that default cannot be told apart from a real zero.
            var enumDistinct = enumerable.Distinct();
            // The distinct sequence is enumerated up to three times: twice in IsSingle and once in
            // Single.
            return enumDistinct.IsSingle() ? enumDistinct.Single() : default(T);
        }

        /// <summary>
        /// Method to return the only per <see cref="Object.Equals(object)"/> distinct element of <paramref name="enumerable"/> which matches with the predicate function <paramref name="predicate"/>, or a default value if <paramref name="enumerable"/> is empty.
        /// </summary>
        /// <typeparam name="T"> The <see cref="Type"/> of the elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">An <see cref="IEnumerable{T}"/> to return a unique per <see cref="Object.Equals(object)"/> element from.</param>
        /// <param name="predicate"> A function to test each element for a condition.</param>
        /// <returns>The unique per<see cref="Object.Equals(object)"> element of <paramref name="enumerable"/> if it has only one element left after calling <see cref="Enumerable.Distinct{T}(IEnumerable{T})"/>; otherwise default value of <see cref="Type"/> T.</see></returns>
        /// <seealso cref="Enumerable.Distinct{T}(IEnumerable{T})"/>
        public static T UniqueOrDefault<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            // The predicate filters first, and uniqueness is judged only among the matches.
            return enumerable.Where(predicate).UniqueOrDefault();
        }
        #endregion

        #region WhereNot
        /// <summary>
        /// Filters a sequence of values to the elements for which the specified condition is <see cref="Boolean.False"/>.
        /// </summary>
        /// <typeparam name="T">The Type of elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">An <see cref="IEnumerable{T}"/> to return elements from.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains the elements from the input
        /// sequence that do not pass the test specified by <paramref name="predicate"/>.</returns>
        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            return enumerable.Where(t => !(predicate(t)));
        }
        #endregion
        #region WhereNotNull

        /// <summary>
        /// Filters a sequence of values based on not beeing null.
        /// </summary>
        /// <typeparam name="T">The Type of elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">An <see cref="IEnumerable{T}"/> to filter.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains the elements from the input
        /// sequence for all elemenst that are not null</returns>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> enumerable) where T : class
        {
            return enumerable.Where(t => t != null);
        }
        #endregion
    }
}
