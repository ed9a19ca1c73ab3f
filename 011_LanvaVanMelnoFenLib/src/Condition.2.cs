using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Weitere Prüfungen, die der Zahlungsverkehr (Teil 008) verwendet. </summary>
    public static partial class Condition
    {
        public static void ArgumentIs<T>(T arg, Predicate<T> predicate)
        {
            ArgumentIs(arg, predicate, null, null);
        }

        public static void ArgumentIsInRangeIf<T>(T arg, Predicate<T> predicate, string name, string message)
        {
            if (!predicate(arg))
            {
                throw new ArgumentOutOfRangeException(name, arg, string.IsNullOrEmpty(message) ? null : message);
            }
        }

        /// <summary> Wenn das zweite Argument die zweite Bedingung erfüllt, muss das erste die erste erfüllen. </summary>
        public static void ArgumentIsIf<T1, T2>(T1 arg, T2 other, Predicate<T1> predicate, Predicate<T2> condition, string name, string message)
        {
            if (condition(other) && !predicate(arg))
            {
                throw new ArgumentException(string.IsNullOrEmpty(message) ? null : message, name);
            }
        }

        /// <summary> Das Datum muss ein echtes Datum sein, weder DateTime.MinValue noch DateTime.MaxValue. </summary>
        public static void ArgumentIsDate(DateTime arg, string name)
        {
            if (arg == DateTime.MinValue || arg == DateTime.MaxValue)
            {
                throw new ArgumentOutOfRangeException(name, arg, "Das Datum fehlt.");
            }
        }

        /// <summary> Der Betrag darf höchstens so viele Nachkommastellen haben. </summary>
        public static void ArgumentIsRound(decimal arg, int decimals, string name, string message)
        {
            if (Math.Round(arg, decimals) != arg)
            {
                throw new ArgumentException(message, name);
            }
        }
    }
}
