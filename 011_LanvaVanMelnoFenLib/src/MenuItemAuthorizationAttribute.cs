namespace LanvaVan.MelnoFen.Lib
{
    using System;

    /// <summary>
    /// Beim setzen der Autorisierung alle Autorisierungen prüfen.<br/>
    /// Wenn die Autorisierung in Pfad <see cref="AuthorizationPath"/> nicht gesetzt ist, dann den entsprechender Menueintrag am Pfad <see cref="MenuPath"/> löschen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class MenuItemAuthorizationAttribute : Attribute
    {
        /// <exception cref="ArgumentNullException"><paramref name="menuPath"/> is <see langword="null"/></exception>
        /// <exception cref="ArgumentNullException"><paramref name="authorizationPath"/> is <see langword="null"/></exception>
        public MenuItemAuthorizationAttribute(string menuPath, string authorizationPath, bool intermediate)
        {
            // Both paths must be non-null, and they are checked against PathNode.IsValidPath.
            Condition.ArgumentIsNotNull(menuPath, nameof(menuPath));
            Condition.ArgumentIs(menuPath, PathNode.IsValidPath, nameof(menuPath), "Ungültiger Pfad");

            Condition.ArgumentIsNotNull(authorizationPath, nameof(authorizationPath));
            // This validation checks menuPath again, but any error is reported under the name of
            // authorizationPath.
            Condition.ArgumentIs(menuPath, PathNode.IsValidPath, nameof(authorizationPath), "Ungültiger Pfad");

            MenuPath = menuPath;
            AuthorizationPath = authorizationPath;
            Intermediate = intermediate;
        }

        /// <exception cref="ArgumentNullException"><paramref name="menuPath"/> is <see langword="null"/></exception>
        /// <exception cref="ArgumentNullException"><paramref name="authorizationPath"/> is <see langword="null"/></exception>
        public MenuItemAuthorizationAttribute(string menuPath, string authorizationPath)
            : this(menuPath, authorizationPath, false)
        {
        }

        public string AuthorizationPath { get; private set; }

        public bool Intermediate { get; private set; }

        public string MenuPath { get; private set; }
    }
}
