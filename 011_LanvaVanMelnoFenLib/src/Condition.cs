/*
 * Guard methods that throw when a check fails: ArgumentNullException for nulls, ArgumentException
 * or ArgumentOutOfRangeException for failed predicates and collection checks, and
 * InvalidOperationException for object state. Overloads without a message pass null, and a null
 * message leaves the exception's default text. The class is partial, so further checks live under
 * the same name elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Prüfungen von Argumenten und Zuständen, die bei Verletzung eine Ausnahme auslösen. </summary>
    public static partial class Condition
    {
        /// <summary>
        /// Declared as an extension, so it can also be called as value.ArgumentIsNotNull("name").
        /// For an unconstrained T, a non-nullable value type never counts as null.
        /// </summary>
        public static void ArgumentIsNotNull<T>(this T arg, string name)
        {
            ArgumentIsNotNull(arg, name, null);
        }

        public static void ArgumentIsNotNull<T>(T arg, string name, string message)
        {
            if (arg == null)
            {
                // The one-argument constructor keeps the framework's default message when none is
                // given.
                throw message == null ? new ArgumentNullException(name) : new ArgumentNullException(name, message);
            }
        }

        public static void ArgumentIs<T>(T arg, Predicate<T> predicate, string name)
        {
            ArgumentIs(arg, predicate, name, null);
        }

        public static void ArgumentIs<T>(T arg, Predicate<T> predicate, string name, string message)
        {
            if (!predicate(arg))
            {
                throw new ArgumentException(message, name);
            }
        }

        public static void ArgumentIsInRangeIf<T>(T arg, bool condition, string name)
        {
            if (!condition)
            {
                throw new ArgumentOutOfRangeException(name, arg, null);
            }
        }

        public static void ArgumentsAre<T>(IEnumerable<T> args, Predicate<T> predicate, string name)
        {
            ArgumentsAre(args, predicate, name, null);
        }

        public static void ArgumentsAre<T>(IEnumerable<T> args, Predicate<T> predicate, string name, string message)
        {
            ArgumentIsNotNull(args, name);
            // An empty sequence passes, since All is true for no elements; evaluation stops at the
            // first failing element.
            if (!args.All(a => predicate(a)))
            {
                throw new ArgumentException(message, name);
            }
        }

        public static void ArgumentsAreNotEmpty<T>(IEnumerable<T> args, string name)
        {
            ArgumentsAreNotEmpty(args, name, null);
        }

        public static void ArgumentsAreNotEmpty<T>(IEnumerable<T> args, string name, string message)
        {
            ArgumentIsNotNull(args, name);
            if (!args.Any())
            {
                // An empty or null message falls back to the built-in text.
                throw new ArgumentException(string.IsNullOrEmpty(message) ? "Die Aufzählung ist leer." : message, name);
            }
        }

        public static void ArgumentsAreNotNull<T>(IEnumerable<T> args, string name)
        {
            ArgumentIsNotNull(args, name);
            if (args.Any(a => a == null))
            {
                throw new ArgumentNullException(name, "Die Aufzählung enthält null.");
            }
        }

        public static void ArgumentsAreDistinct<T>(IEnumerable<T> args, string name)
        {
            ArgumentsAreDistinct(args, name, null);
        }

        public static void ArgumentsAreDistinct<T>(IEnumerable<T> args, string name, string message)
        {
            ArgumentIsNotNull(args, name);
            // Materialized once so the sequence is enumerated a single time for both counts; with
            // default equality, [1, 2, 2] gives 2 distinct against 3 items and throws.
            var list = args.ToList();
            if (list.Distinct().Count() != list.Count)
            {
                // Unlike ArgumentsAreNotEmpty, only null selects the default text; an empty
                // message is used as is.
                throw new ArgumentException(message ?? "Die Aufzählung enthält doppelte Elemente.", name);
            }
        }

        public static void IsValidOperationIf(bool condition)
        {
            IsValidOperationIf(condition, null);
        }

        public static void IsValidOperationIf(bool condition, string message)
        {
            if (!condition)
            {
                throw message == null ? new InvalidOperationException() : new InvalidOperationException(message);
            }
        }
    }
}
