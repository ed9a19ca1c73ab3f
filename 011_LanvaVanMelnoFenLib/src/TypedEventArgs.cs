/*
 * Event arguments that carry one typed value. Empty is a shared instance holding default(T), which
 * is null for reference types.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    public class TypedEventArgs<T> : EventArgs
    {
        private readonly T _arg;

        public static readonly TypedEventArgs<T> Empty = new TypedEventArgs<T>(default(T));

        public TypedEventArgs(T arg)
        {
            _arg = arg;
        }

        public T Argument
        {
            get { return _arg; }
        }
    }
}
