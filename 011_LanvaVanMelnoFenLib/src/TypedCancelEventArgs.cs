/*
 * Cancelable event arguments that carry one typed value. The one-argument constructor leaves
 * Cancel false, and the other sets its initial value.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    public class TypedCancelEventArgs<T> : System.ComponentModel.CancelEventArgs
    {
        private readonly T _arg;

        public TypedCancelEventArgs(T arg)
        {
            _arg = arg;
        }

        public TypedCancelEventArgs(T arg, Boolean cancel)
            : base(cancel)
        {
            _arg = arg;
        }

        public T Argument
        {
            get { return _arg; }
        }
    }
}
