/*
 * Carries either one object or a sequence through the data chain's events, filling both Obj and
 * Enumerable so handlers can read either view whichever constructor was used.
 */
using System;
using System.Collections;
using System.Linq;
namespace LanvaVan.MelnoFen.Lib {
    public class DataChainEventArgs : EventArgs {
        private readonly IEnumerable _enumerable;
        private readonly object _obj;
        public DataChainEventArgs(object obj) {
            Condition.ArgumentIsNotNull<object>(obj, "obj");
            this._obj = obj;
            this._enumerable = new object[] { obj };
        }
        public DataChainEventArgs(IEnumerable enumerable) {
            Condition.ArgumentIsNotNull<IEnumerable>(enumerable, "enumerable");
            this._enumerable = enumerable;
            // Obj is the first element, or null for an empty sequence; the sequence itself is
            // stored as given.
            this._obj = enumerable.Cast<object>().FirstOrDefault<object>();
        }
        public IEnumerable Enumerable {
            get {
                return this._enumerable;
            }
        }
        public object Obj {
            get {
                return this._obj;
            }
        }
    }
}
