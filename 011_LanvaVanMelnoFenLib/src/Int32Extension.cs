using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Reine stilistische Erweiterungen.
    /// </summary>
    public static class Int32Extension
    {
        /// <summary>
        /// <paramref name="attempts"/>-mal wird <paramref name="action"/> probiert.
        /// Schlägt der letzte Versuch fehl, wird die Exception geworfen.
        /// </summary>
        public static void Attempts(this int attempts, Action action)
        {
            // With zero or a negative count the action is never invoked and nothing is thrown.
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                try
                {
                    action.Invoke();
                    break;
                }
                catch (Exception)
                {
                    // Failures before the last attempt are swallowed, so only the exception of the
                    // final attempt reaches the caller.
                    if (attempt == attempts - 1)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// <paramref name="attempts"/>-mal wird <paramref name="func"/> probiert.
        /// Schlägt der letzte Versuch fehl, wird die Exception geworfen.
        /// </summary>
        public static T Attempts<T>(this int attempts, Func<T> func)
        {
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                try
                {
                    return func.Invoke();
                }
                catch (Exception)
                {
                    if (attempt == attempts - 1)
                    {
                        throw;
                    }
                }
            }

            // Reached only when attempts is zero or negative, because every other path returns or
            // rethrows inside the loop.
            return default(T);
        }

        /// <summary>
        /// Führt <paramref name="action"/> <paramref name="times"/>-mal aus.
        /// </summary>
        public static void Times(this int times, Action action)
        {
            // Zero or a negative count runs the action not at all.
            for (int time = 0; time < times; time++)
            {
                action.Invoke();
            }
        }
    }
}
