using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Diese Klasse repräsentiert die gesamte Potenzmenge einer gegebenen Sammlung aus Elementen vom Typ
    /// <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">Typ der Elemente.</typeparam>
    public sealed class PowerSet<T> : IPowerSet<T>
    {
        /// <summary>
        /// Die aus den Elementen gebildete Menge.
        /// </summary>
        private readonly T[] _elements;

        /// <summary>
        /// Verwaltet den temporär indexierten Elemente bei der Aufzählung.
        /// </summary>
        private int[] _indexes;

        /// <summary>
        /// Erzeugt die die Potenzenmenge der übergebenen Elemente.
        /// </summary>
        public PowerSet(IEnumerable<T> elements)
        {
            Condition.ArgumentIsNotNull(elements, "elements");
            _elements = elements.ToArray();
        }

        /// <summary>
        /// Liefert eine Aufzählung aller möglichen Teilmengen für aus den Elementen, die der <see cref="PowerSet{T}"/> verwaltet.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "index")]
        public IEnumerator<IEnumerable<T>> GetEnumerator()
        {
            // Subsets are produced by size, from the empty set up to the full set; n elements give
            // 2^n subsets.
            for (int count = 0; count <= _elements.Length; count++)
            {
                // The first combination of each size is the lowest indexes, for example 0,1 for
                // size 2.
                CreateIndexes(count);

                do
                {
                    // The yielded sequence reads _indexes lazily, so it must be enumerated before
                    // the outer enumeration moves on.
                    yield return GetElement();
                } while (Increment());
            }
        }

        /// <summary>
        /// Generiert die temporär verwendeten Indexe in <see cref="_indexes"/>.
        /// </summary>
        private void CreateIndexes(int count)
        {
            // The index array is shared by the instance, so two concurrent enumerations of the
            // same power set disturb each other.
            _indexes = new int[count];

            for (int index = 0; index < count; index++)
            {
                _indexes[index] = index;
            }
        }

        /// <summary>
        /// Liefert anhand von <see cref="_indexes"/> die Elemente als Auswahl ausgehend von der gesamten
        /// Sammlung.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "index")]
        private IEnumerable<T> GetElement()
        {
            for (int i = 0; i < _indexes.Length; i++)
            {
                yield return _elements[_indexes[i]];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Modifiziert <see cref="_indexes"/>, indem die Indexwerte an der richtigen Stelle um einen
        /// bestimmten Wert erhöht werden. Ist es nicht möglich, wird false geliefert.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "index")]
        private bool Increment()
        {
            for (int index = _indexes.Length - 1; index >= 0; index--)
            {
                int v = _indexes[index];
                // The position index may go up to n - k + index at most. Example with n=4 and k=2:
                // position 0 may go up to 2 and position 1 up to 3.
                if (v < _elements.Length - _indexes.Length + index)
                {
                    _indexes[index] = ++v;

                    // Positions to the right are reset to consecutive values, giving the next
                    // combination in lexicographic order, for example 0,3 becomes 1,2.
                    for (int counter = 1; index + counter < _indexes.Length; counter++)
                    {
                        _indexes[index + counter] = v + counter;
                    }

                    return true;
                }
            }

            // Reached for the empty combination at once, so size 0 yields exactly one empty
            // subset.
            return false;
        }
    }
}
