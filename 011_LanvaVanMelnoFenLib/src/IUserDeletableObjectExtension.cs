namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extension methods for <see cref="IUserDeletableObject" />
    /// </summary>
    public static class IUserDeletableObjectExtension
    {

        /// <summary>
        /// Returns the <paramref name="t"/> if it's not deleted; otherwise null.
        /// </summary>
        /// <typeparam name="T">A <see cref="IUserDeletableObject" />; can be a <see cref="Zone" />.</typeparam>
        /// <param name="t">The <see cref="IUserDeletableObject" /> which should be checked, if it's deleted.</param>
        /// <returns> the <paramref name="t"/> if it's not deleted; otherwise null.</returns>
        public static T IfAvailable<T>(this T t) where T : class, IUserDeletableObject
        {
            // A null input returns null. A deleted object also gives null, so callers need only
            // one null check.
            return t != null && !t.IsDeleted ? t : default(T);
        }
    }
}
