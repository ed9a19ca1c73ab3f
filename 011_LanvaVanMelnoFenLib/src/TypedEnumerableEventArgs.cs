/*
 * Event arguments that carry a sequence. The constructor copies the items into a private list, so
 * later changes to the source are not seen, and a null source throws. Empty is a shared instance
 * with no items.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public class TypedEnumerableEventArgs<T> : System.EventArgs
    {
        private readonly List<T> _list = new List<T>();

        public static readonly TypedEnumerableEventArgs<T> Empty = new TypedEnumerableEventArgs<T>();

        public TypedEnumerableEventArgs()
        {
        }

        public TypedEnumerableEventArgs(IEnumerable<T> enumerable)
        {
            _list.AddRange(enumerable);
        }

        public IEnumerable<T> Enumerable
        {
            get { return _list.AsEnumerable(); }
        }
    }
}
