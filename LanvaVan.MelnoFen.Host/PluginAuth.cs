/*
 * Keeps the logged-in user and checks path-based permissions against the Authorization records
 * that the model facade currently has available. Other code registers path types and change
 * handlers through Define. TryLogin and Logout set the current user, which raises CurrentChanged
 * and then every registered handler. Created or deleted Authorization records also raise all
 * handlers once Init has subscribed. Permission checks query the available records on each call,
 * so they reflect whatever the facade has loaded at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Host.Properties;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Anmeldung und Berechtigungen. Eine Berechtigung auf einen Pfad gilt auch für alle Pfade
    /// darunter; mit intermediate genügt auch eine Berechtigung unterhalb des Pfades. Der
    /// Administrator und, mit der Einstellung bypassAuthorization, jeder Benutzer hat alle Rechte.
    /// </summary>
    public class PluginAuth : Plugin, IPluginAuth
    {
        /// <summary>
        /// Sorted by path, so GetAuthorizationTypes returns types in path order; defining the same
        /// path again replaces its entry.
        /// </summary>
        private readonly SortedDictionary<string, AuthorizationType> _types = new SortedDictionary<string, AuthorizationType>();
        /// <summary>
        /// One combined delegate per path: Define adds to it and UnRegister removes from it, so
        /// registering the same handler twice makes it run twice.
        /// </summary>
        private readonly Dictionary<string, EventHandler> _handlers = new Dictionary<string, EventHandler>();
        private User _current;

        public event EventHandler<TypedEventArgs<User>> CurrentChanged;

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public User Current => _current;

        public override void Init()
        {
            PluginModelFacade.ObserveCreated<Authorization>(Authorizations_Changed);
            PluginModelFacade.ObserveDeleted<Authorization>(Authorizations_Changed);
        }

        public bool Access(string path)
        {
            return Access(_current, path, false);
        }

        public bool Access(string path, bool intermediate)
        {
            return Access(_current, path, intermediate);
        }

        public bool Access(User user, string path, bool intermediate)
        {
            if (user == null)
            {
                return false;
            }
            if (user.IsAdmin || Settings.Default.bypassAuthorization)
            {
                return true;
            }
            // Example: a grant on "a/b" allows "a/b" and "a/b/c" but not "a/bc". With
            // intermediate, a check on "a" also succeeds because of the grant on "a/b" below it.
            return GetCurrentAuthorizations(user).Any(a => Covers(a.Path, path) || (intermediate && Covers(path, a.Path)));
        }

        public bool AccessAnyUserIgnoreAdmin(string path)
        {
            // Ignores the current user and the admin flag; a record of any user not marked deleted
            // counts.
            return PluginModelFacade.GetAvailable<Authorization>().Any(a => !a.User.IsDeleted && Covers(a.Path, path));
        }

        public void Define(string path, string name, string description)
        {
            _types[path] = new AuthorizationType(path, name, description);
        }

        public void Define(string path, string name, string description, EventHandler changed)
        {
            Define(path, name, description);
            Define(path, changed);
        }

        public void Define(string path, EventHandler changed)
        {
            _handlers.TryGetValue(path, out var handler);
            // A missing path leaves handler null, and adding to null gives the new handler alone.
            _handlers[path] = handler + changed;
        }

        public SortedDictionary<string, AuthorizationType> GetAuthorizationTypes()
        {
            // Returns a copy, so callers can change the result without touching the registered
            // types.
            return new SortedDictionary<string, AuthorizationType>(_types);
        }

        public IEnumerable<Authorization> GetCurrentAuthorizations(User user)
        {
            return PluginModelFacade.GetAvailable<Authorization>().Where(a => a.User.Id == user.Id);
        }

        public IEnumerable<Authorization> GetCurrentAuthorizationsEnforceLoad(User user)
        {
            PluginModelFacade.Load<Authorization>();
            return GetCurrentAuthorizations(user);
        }

        public bool Logout()
        {
            SetCurrent(null);
            return true;
        }

        /// <summary> Vergleicht das Passwort mit dem neuesten Datenstand des Benutzers. </summary>
        public bool TryLogin(string login, string password)
        {
            // Lädt die Datenstände, damit das Passwort des Benutzers bekannt ist.
            PluginModelFacade.Select<UserData>();
            var user = PluginModelFacade.GetAvailable<User>().FirstOrDefault(u => u.Login == login);
            // A null password is hashed as an empty one. An unknown login or a wrong hash leaves
            // the current user unchanged. Only the first user with that login is compared.
            if (user == null || user.Passhash != User.CalculateHash(login, password ?? string.Empty))
            {
                return false;
            }
            SetCurrent(user);
            return true;
        }

        public void UnRegister(string path, EventHandler changed)
        {
            if (_handlers.TryGetValue(path, out var handler))
            {
                _handlers[path] = handler - changed;
            }
        }

        /// <summary> Ob die Berechtigung auf granted den Pfad path (oder einen Pfad darunter) umfasst. </summary>
        private static bool Covers(string granted, string path)
        {
            // The appended slash keeps a grant on "a" from matching "ab"; trailing slashes are
            // trimmed first, so "a" and "a/" both cover "a/x".
            return path == granted || path.StartsWith(granted.TrimEnd('/') + "/");
        }

        private void SetCurrent(User user)
        {
            // The field is set before either notification, so handlers that call Access already
            // see the new user.
            _current = user;
            CurrentChanged?.Invoke(this, new TypedEventArgs<User>(user));
            RaiseAllChanged();
        }

        private void RaiseAllChanged()
        {
            // Iterates over a snapshot, so a handler may call Define or UnRegister without
            // breaking the loop.
            foreach (var handler in _handlers.Values.ToList())
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Authorizations_Changed(object sender, TypedEnumerableEventArgs<Authorization> e)
        {
            RaiseAllChanged();
        }
    }
}
