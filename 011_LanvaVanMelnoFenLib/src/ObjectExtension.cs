/*
 * Extension methods for reference types that test for null and apply a selector only when the
 * object is non-null, otherwise returning a fallback.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    public static class ObjectExtension
    {
        public static TResult GetIfNotNull<T, TResult>(this T obj, Func<T, TResult> func) where T : class
        {
            // The fallback is default(TResult), which is 0 for int or null for a reference result.
            return obj.GetIfNotNull(func, default(TResult));
        }

        public static TResult GetIfNotNull<T, TResult>(this T obj, Func<T, TResult> func, TResult @default) where T : class
        {
            // This check guarantees func is never called with null.
            if (!obj.IsNotNull())
            {
                return @default;
            }
            return func(obj);
        }

        public static Boolean IsNotNull<T>(this T obj) where T : class
        {
            return !obj.IsNull();
        }

        public static Boolean IsNull<T>(this T obj) where T : class
        {
            return obj == null;
        }
    }
}
