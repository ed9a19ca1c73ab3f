using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Login and access-rights service; access paths are separated with dots.
    /// </summary>
    public interface IPluginAuth : IPlugin
    {
        /// <summary>
        ///     Interface which is used for access rights handling. it is pretty extendable an generic.
        ///     To use it, first it's required to add an entry into Settings.Settings: Control, bypassAuthorization, bool, whether or not to
        ///     bypass access rights and give everybody access.
        ///     To grant access to a function it is required to register an new type of authorization using
        ///     Auth.Define("Name", "Description").
        ///     This method accepts several different parameters to significantly extend the uses.
        ///     Finally you can use on of the several Access methods in order to query a given user or the current user for access
        ///     rights.
        /// </summary>
        User Current { get; }

        /// <summary>
        /// Raised when the logged-in user changes, carrying the new user.
        /// </summary>
        event EventHandler<TypedEventArgs<User>> CurrentChanged;
        /// <summary>
        /// Returns all defined authorization types keyed by name, in sorted key order.
        /// </summary>
        SortedDictionary<string, AuthorizationType> GetAuthorizationTypes();

        /// <summary>
        ///     Handles logging procedure
        /// </summary>
        /// <param name="login">User's login name</param>
        /// <param name="password">User's password</param>
        /// <returns>Returns true if login succeeded</returns>
        bool TryLogin(string login, string password);

        /// <summary>
        ///     Logs out current user
        /// </summary>
        /// <returns>Returns true if logout was successful</returns>
        bool Logout();

        /// <summary>
        ///     Checks whether current user has access to _path_
        /// </summary>
        /// <remarks>
        ///     Is the same as Access(Current, path, false)
        /// </remarks>
        /// <param name="path">Path to item, separated with dots</param>
        /// <returns>True, if current user has access; false otherwise</returns>
        bool Access(string path);

        /// <summary>
        /// Checks the current user; intermediate selects whether partial access along the dotted
        /// path is enough.
        /// </summary>
        bool Access(string path, bool intermediate);

        /// <summary>
        ///     Is the same as Access(path, false)
        /// </summary>
        /// <param name="user"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        bool Access(User user, string path, bool intermediate);

        /// <summary>
        /// Checks whether any user has access to the path, without counting administrators.
        /// </summary>
        bool AccessAnyUserIgnoreAdmin(string path);

        /// <summary>
        /// Registers an authorization path with a display name and description so it can be
        /// granted.
        /// </summary>
        void Define(string path, string name, string description);

        /// <summary>
        /// Same as Define, and also subscribes a handler that is called when this right changes.
        /// </summary>
        void Define(string path, string name, string description, EventHandler changed);

        /// <summary>
        /// Subscribes a handler to changes of an already defined path.
        /// </summary>
        void Define(string path, EventHandler changed);

        /// <summary>
        /// Returns the user's authorizations after forcing them to be loaded again.
        /// </summary>
        IEnumerable<Authorization> GetCurrentAuthorizationsEnforceLoad(User user);
        /// <summary>
        /// Returns the user's authorizations as currently held.
        /// </summary>
        IEnumerable<Authorization> GetCurrentAuthorizations(User user);

        /// <summary>
        /// Removes a handler added by Define for the same path.
        /// </summary>
        void UnRegister(string path, EventHandler changed);
    }
}
