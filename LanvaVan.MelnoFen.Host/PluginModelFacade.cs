/*
 * ModelsOf finds, for a requested type, every plugin that implements IPluginModel<T> with T
 * assignable to that type. It wraps each such plugin in Model<T> behind the untyped IModel and
 * caches the list per requested type. Select, Load and Lookup span all these models. Save, Delete
 * and ExecuteAllowDeletePredicate group objects by runtime type and send each group to the first
 * model for that type, and ModelOf throws InvalidOperationException when there is none. The
 * Observe methods subscribe on every matching model and keep the detach actions per handler for
 * RemoveObserver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Reicht jeden Aufruf an die Modell-Plugins weiter, deren Objekttyp zum verlangten Typ passt
    /// (auch über Schnittstellen). Ohne passendes Modell sind die Listen leer.
    /// </summary>
    public class PluginModelFacade : Plugin, IPluginModelFacade, IPluginModelFacadeUnsafe
    {
        /// <summary>
        /// Keyed by requested type; a list, even an empty one, is built on first request and then
        /// reused without being rebuilt.
        /// </summary>
        private readonly Dictionary<Type, List<IModel>> _models = new Dictionary<Type, List<IModel>>();
        /// <summary>
        /// For each handler delegate, the actions that detach it again from each model it was
        /// attached to.
        /// </summary>
        private readonly Dictionary<Delegate, List<Action>> _observers = new Dictionary<Delegate, List<Action>>();

        public TObject Default<TObject>() where TObject : class, IDefaultObject, IUserDeletableObject
        {
            // Returns the first non-deleted object with IsDefault, or null if there is none.
            return GetAvailable<TObject>().FirstOrDefault(o => o.IsDefault);
        }

        public bool Delete(params IUserDeletableObject[] objects)
        {
            // All stops at the first group whose Delete returns false, so later type groups are
            // then not deleted.
            return objects.GroupBy(o => o.GetType()).All(g => ModelOf(g.Key).Delete(g));
        }

        public bool Delete<TObject>(params TObject[] objects) where TObject : class, IIdObject
        {
            return objects.GroupBy(o => o.GetType()).All(g => ModelOf(g.Key).Delete(g));
        }

        [Obsolete]
        public void DeleteAndSave<TObject>(List<TObject> toDelete, List<TObject> toSave) where TObject : class, IUserDeletableObject
        {
            // Note the swapped order: saving comes first, deleting second.
            SaveAndDelete(toSave, toDelete);
        }

        public bool ExecuteAllowDeletePredicate<TObject>(params TObject[] objects) where TObject : class, IUserDeletableObject
        {
            // As in Delete, the first false result ends the check, and later groups are not asked.
            return objects.GroupBy(o => o.GetType()).All(g => ModelOf(g.Key).ExecuteAllowDeletePredicate(g));
        }

        public List<TObject> GetAvailable<TObject>() where TObject : class, IUserDeletableObject
        {
            return Select<TObject>(o => !o.IsDeleted);
        }

        public void Load<TObject>() where TObject : class, IIdObject
        {
            // Each model matching TObject loads, for an interface type possibly several.
            ModelsOf(typeof(TObject)).ForEach(m => m.Load());
        }

        /// <summary> Fragt die passenden Modelle nacheinander; ein Modell ohne die Id meldet KeyNotFoundException. </summary>
        public TObject Lookup<TObject>(int id) where TObject : class, IIdObject
        {
            // A result that is not a TObject is passed over, and the next model is asked.
            foreach (var model in ModelsOf(typeof(TObject)))
            {
                try
                {
                    if (model.Lookup(id) is TObject result)
                    {
                        return result;
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }
            return null;
        }

        public void ObserveCreated<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler) where TObject : class, IIdObject
        {
            // The handler delegate itself is the key under which RemoveObserver later finds the
            // detach actions.
            Observe(typeof(TObject), handler, m => m.ObserveCreated(handler));
        }

        public void ObserveDeleted<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler) where TObject : class, IUserDeletableObject
        {
            Observe(typeof(TObject), handler, m => m.ObserveDeleted(handler));
        }

        public void ObserveInitialLoadComplete<TObject>(EventHandler handler) where TObject : class, IIdObject
        {
            Observe(typeof(TObject), handler, m => m.ObserveInitialLoadComplete(handler));
        }

        public void RemoveObserver<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler) where TObject : class, IIdObject
        {
            lock (_observers)
            {
                if (_observers.TryGetValue(handler, out var removers))
                {
                    // Every stored detach action runs and the entry is removed; an unknown handler
                    // is ignored.
                    removers.ForEach(r => r());
                    _observers.Remove(handler);
                }
            }
        }

        /// <summary> Speichert die noch nicht gespeicherten Objekte; gespeicherte bleiben unverändert. </summary>
        public void Save<TObject>(params TObject[] objects) where TObject : class, IIdObject
        {
            // Grouping by runtime type sends each object to ModelOf of its own class, not of
            // TObject.
            foreach (var group in objects.Where(o => !o.IsPersisted).GroupBy(o => o.GetType()))
            {
                ModelOf(group.Key).Insert(group);
            }
        }

        public void Save(params IIdObject[] objects)
        {
            // With TObject as IIdObject, the grouping by runtime type still picks the right model
            // per object.
            Save<IIdObject>(objects);
        }

        public void SaveAndDelete<TObject>(List<TObject> toSave, List<TObject> toDelete) where TObject : class, IUserDeletableObject
        {
            // Deleting only follows saving, and only when there is something to delete.
            Save(toSave.ToArray());
            if (toDelete.Count > 0)
            {
                Delete(toDelete.ToArray());
            }
        }

        public List<TObject> Select<TObject>(Predicate<TObject> p) where TObject : class, IIdObject
        {
            // The whole list is built first, then filtered with FindAll.
            return Select<TObject>().FindAll(p);
        }

        public List<TObject> Select<TObject>() where TObject : class, IIdObject
        {
            // For an interface type, for example IIdObject, this concatenates the objects of every
            // matching model in plugin order.
            return ModelsOf(typeof(TObject)).SelectMany(m => m.Select()).Cast<TObject>().ToList();
        }

        void IPluginModelFacadeUnsafe.Load<T>()
        {
            Load<T>();
        }

        T IPluginModelFacadeUnsafe.Lookup<T>(int id)
        {
            return Lookup<T>(id);
        }

        private void Observe(Type type, Delegate handler, Func<IModel, Action> subscribe)
        {
            // Subscribing happens outside the lock; observing again with the same handler appends
            // more detach actions to its entry.
            var removers = ModelsOf(type).Select(subscribe).ToList();
            lock (_observers)
            {
                if (_observers.TryGetValue(handler, out var existing))
                {
                    existing.AddRange(removers);
                }
                else
                {
                    _observers.Add(handler, removers);
                }
            }
        }

        private IModel ModelOf(Type type)
        {
            // With several matching models, writes go to the first one only.
            return ModelsOf(type).FirstOrDefault() ?? throw new InvalidOperationException("Kein Modell für " + type.FullName);
        }

        private List<IModel> ModelsOf(Type type)
        {
            lock (_models)
            {
                if (!_models.TryGetValue(type, out var models))
                {
                    // The interfaces of each plugin are checked; a plugin implementing
                    // IPluginModel<User> matches a request for User or for any type that User is
                    // assignable to, and it is passed to the Model<User> constructor.
                    models = Kernel.GetPlugins<IPlugin>()
                                   .SelectMany(p => p.GetType().GetInterfaces()
                                                     .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPluginModel<>) && type.IsAssignableFrom(i.GetGenericArguments()[0]))
                                                     .Select(i => (IModel)Activator.CreateInstance(typeof(Model<>).MakeGenericType(i.GetGenericArguments()[0]), p)))
                                   .ToList();
                    _models.Add(type, models);
                }
                return models;
            }
        }

        /// <summary> Zugriff auf ein Modell-Plugin ohne seinen Objekttyp. </summary>
        private interface IModel
        {
            bool Delete(IEnumerable<object> objects);
            bool ExecuteAllowDeletePredicate(IEnumerable<object> objects);
            void Insert(IEnumerable<object> objects);
            void Load();
            object Lookup(int id);
            Action ObserveCreated<T>(EventHandler<TypedEnumerableEventArgs<T>> handler);
            Action ObserveDeleted<T>(EventHandler<TypedEnumerableEventArgs<T>> handler);
            Action ObserveInitialLoadComplete(EventHandler handler);
            IEnumerable<object> Select();
        }

        /// <summary>
        /// Adapts a typed IPluginModel&lt;TModel&gt; to IModel by casting objects in both
        /// directions.
        /// </summary>
        private class Model<TModel> : IModel where TModel : IIdObject
        {
            private readonly IPluginModel<TModel> _model;

            public Model(IPluginModel<TModel> model)
            {
                _model = model;
            }

            public bool Delete(IEnumerable<object> objects) => _model.Delete(objects.Cast<TModel>().ToArray());

            public bool ExecuteAllowDeletePredicate(IEnumerable<object> objects) => _model.ExecuteAllowDeletePredicate(objects.Cast<TModel>().ToArray());

            public void Insert(IEnumerable<object> objects) => _model.Insert(objects.Cast<TModel>().ToArray());

            public void Load() => _model.Load();

            public object Lookup(int id) => _model.Lookup(id);

            public Action ObserveCreated<T>(EventHandler<TypedEnumerableEventArgs<T>> handler)
            {
                // The adapter casts each object to T; the returned action removes this same
                // adapter instance, which is why it is kept in a local variable.
                EventHandler<TypedEnumerableEventArgs<TModel>> adapter = (sender, e) => handler(sender, new TypedEnumerableEventArgs<T>(e.Enumerable.Cast<T>()));
                _model.Created += adapter;
                return () => _model.Created -= adapter;
            }

            public Action ObserveDeleted<T>(EventHandler<TypedEnumerableEventArgs<T>> handler)
            {
                EventHandler<TypedEnumerableEventArgs<TModel>> adapter = (sender, e) => handler(sender, new TypedEnumerableEventArgs<T>(e.Enumerable.Cast<T>()));
                _model.Deleted += adapter;
                return () => _model.Deleted -= adapter;
            }

            public Action ObserveInitialLoadComplete(EventHandler handler)
            {
                _model.InitialLoadComplete += handler;
                return () => _model.InitialLoadComplete -= handler;
            }

            /// <summary>
            /// Objects are handed out as object; the facade casts them back to the requested type.
            /// </summary>
            public IEnumerable<object> Select() => _model.Select().Cast<object>();
        }
    }
}
